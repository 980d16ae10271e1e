/*
 * Lists one role group's members split by discipline, with dialogs to add and delete them. After
 * the first render it loads every member of Group from TeamsSrv using the cascaded Team's codes.
 * It then renders a section for each entry in DisciplineClientService.Disciplines, matching
 * members whose SubKey equals the discipline's Abbreviation. An "add associates" button stores its
 * discipline in m_Discipline and opens a multi-select picker; the picker's callback adds each
 * selection through TeamsSrv and appends the successful results to Members. A trash button stores
 * the member and discipline, and then a yes/no dialog decides whether DeleteRole runs and the
 * member is dropped locally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renrenex.Components.Associates;
using Renrenex.Components.Icons;
using Renrenex.Shared;
using Renrenex.Components.Projects.Services;

namespace Renrenex.Components.Projects.Shared.Team;

/// <summary>
/// displays team users grouped by disciplines
/// </summary>
[Authorize("authenticated")]
public class TeamDisciplines : ComponentBase
{
    /// <summary>
    /// Confirmation dialog for removal, captured by reference so that the trash button can open it.
    /// </summary>
    private DialogBox m_DeleteAssociateDialogBox;
    /// <summary>
    /// Member chosen for deletion, held between the trash click and the dialog's answer.
    /// </summary>
    private ClientSetting m_DeletingMember;
    /// <summary>
    /// Discipline of the button pressed last; the add and delete paths both read it, so it must be
    /// set before either dialog opens.
    /// </summary>
    private Discipline m_Discipline;
    private void SetDeleteAssociateDialogBox(object __value) => m_DeleteAssociateDialogBox =
        (DialogBox)__value;

    /// <summary>
    /// Progress dialog with a spinner, shown while the selected associates are being added; its
    /// cancel button is disabled.
    /// </summary>
    private DialogBox m_AddingAssociatesDialogBox;
    /// <summary>
    /// Multi-select picker; its SelectedAssociates list drives the add loop.
    /// </summary>
    private AssociateSelectDialog m_AddAssociate;
    private ElementReference m_MeasureElement;
    private void SetAddingAssociatesDialogBox(object __value) => m_AddingAssociatesDialogBox =
        (DialogBox)__value;

    private double m_LockedColumnsWidth = 144;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AssociateSelectDialog>(0);
        __builder.AddComponentParameter(1, "Title", "add associate");
        __builder.AddComponentParameter(2, "MultiSelect", true);
        __builder.AddComponentParameter(3, "AssociateSelected", EventCallback.Factory.Create<Renrenex.Shared.Associate>(this, new System.Func<Renrenex.Shared.Associate, System.Threading.Tasks.Task>(AddSelectedAssociates)));
        __builder.AddComponentReferenceCapture(4, fs =>
        {
            m_AddAssociate = (Renrenex.Components.Associates.AssociateSelectDialog)fs;
        });
        __builder.CloseComponent();
        __builder.AddMarkupContent(5, "\r\n    \r\n");
        __builder.OpenComponent<DialogBox>(6);
        __builder.AddComponentParameter(7, "Title", "adding associates");
        __builder.AddComponentParameter(8, "ButtonYesOkTitle", "adding");
        __builder.AddComponentParameter(9, "CancelButtonDisabled", true);
        __builder.AddComponentParameter(10, "DialogType", Renrenex.Components.DialogTypes.YesNoCancel);
        __builder.AddAttribute(11, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Spinner>(12);
            __builder2.AddComponentParameter(13, "Title", "adding selected associates ...");
            __builder2.CloseComponent();
        }));
        __builder.AddComponentReferenceCapture(14, SetAddingAssociatesDialogBox);
        __builder.CloseComponent();
        __builder.AddMarkupContent(15, "\r\n\r\n");
        __builder.OpenComponent<DialogBox>(16);
        __builder.AddComponentParameter(17, "Title", "delete associate");
        __builder.AddComponentParameter(18, "ButtonYesOkTitle", "yes/delete");
        __builder.AddComponentParameter(19, "ButtonCancelTitle", "cancel");
        __builder.AddComponentParameter(20, "CancelButtonDisabled", false);
        __builder.AddComponentParameter(21, "YesOkButtonDisabled", false);
        __builder.AddComponentParameter(22, "FocusCancelButtonOnLoad", true);
        __builder.AddComponentParameter(23, "DialogResponce", EventCallback.Factory.Create<Renrenex.Components.DialogResults>(this, new System.Func<Renrenex.Components.DialogResults, System.Threading.Tasks.Task>(DeleteAssociateResponce)));
        __builder.AddComponentParameter(24, "DialogType", Renrenex.Components.DialogTypes.YesNo);
        __builder.AddAttribute(25, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(26, "<h4>are you sure you want to delete this associate?</h4>");
        }
        ));
        __builder.AddComponentReferenceCapture(27, SetDeleteAssociateDialogBox);
        __builder.CloseComponent();
        __builder.AddMarkupContent(28, "\r\n");
        __builder.OpenElement(29, "div");
        __builder.AddAttribute(30, "class", "role-group");
        __builder.OpenComponent<StickyHeader>(31);
        __builder.AddComponentParameter(32, "Title", Name);
        __builder.CloseComponent();
        __builder.AddMarkupContent(33, "\r\n    ");
        __builder.OpenElement(34, "div");
        __builder.AddAttribute(35, "class", "d-flex flex-column w-100");
        // Members stays null until the first-render fetch finishes, so the spinner shows in place
        // of the lists.
        if (Members == null)
        {
            __builder.OpenComponent<Spinner>(36);
            __builder.AddComponentParameter(37, "Title", "loading group ...");
            __builder.CloseComponent();
        }
        else
        {
            foreach (var l_Discipline in Renrenex.Shared.DisciplineClientService.Disciplines)//NOTE: the 'disciplines' are the group bodies
            {
                __builder.OpenElement(38, "div");
                __builder.AddAttribute(39, "class", "d-flex flex-column w-100 px-2 mb-4");
                __builder.OpenElement(40, "div");
                __builder.AddAttribute(41, "class", "d-flex flex-row align-items-center border-bottom ps-1");
                // With Required set, a discipline with zero matching members gets a highlighted
                // heading with a warning icon and tooltip; otherwise it gets a plain secondary
                // heading. For example, in the leads group, a discipline whose Abbreviation no
                // member's SubKey equals shows the warning.
                if (Required && Members.Where(fun => fun.SubKey == l_Discipline.Abbreviation).Count() == 0)
                {
                    __builder.OpenElement(42, "div");
                    __builder.AddAttribute(43, "class", "d-flex flex-row align-items-center text-primary");
                    __builder.AddAttribute(44, "title", "team members need assigned");
                    __builder.OpenElement(45, "div");
                    __builder.AddAttribute(46, "class", "me-2 mb-2");
                    __builder.OpenComponent<ExclamationOctagon>(47);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(48, "\r\n                                ");
                    __builder.OpenElement(49, "h4");
                    __builder.AddContent(50, l_Discipline.Name);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(51, "h4");
                    __builder.AddAttribute(52, "class", "text-secondary");
                    __builder.AddContent(53, l_Discipline.Name);
                    __builder.CloseElement();
                }
                __builder.OpenElement(54, "button");
                __builder.AddAttribute(55, "class", "btn btn-outline-info py-0 my-1 ms-auto text-nowrap");
                // The lambda captures this iteration's l_Discipline, so each button records its
                // own discipline before opening the shared picker.
                __builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
                {
                    m_Discipline = l_Discipline;
                    await m_AddAssociate.ShowDialog();
                }));
                __builder.AddContent(57, "add associates");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(58, "\r\n                    ");
                __builder.OpenElement(59, "ul");
                __builder.AddAttribute(60, "class", "list-group");
                // Members whose SubKey matches no discipline's Abbreviation are never listed.
                foreach (var l_Member in Members.Where(fun => fun.SubKey == l_Discipline.Abbreviation))
                {
                    __builder.OpenElement(61, "li");
                    __builder.AddAttribute(62, "class", "list-group-item ");
                    __builder.OpenElement(63, "div");
                    __builder.AddAttribute(64, "class", "d-flex flex-row w-100 align-items-center");
                    __builder.OpenComponent<AssociateNamePlate>(65);
                    __builder.AddComponentParameter(66, "Standalone", true);
                    // Value holds the associate user name; it is shown in the name plate and later
                    // passed to DeleteRole.
                    __builder.AddComponentParameter(67, "AssociateUserName", l_Member.Value);
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(68, "\r\n                                    ");
                    __builder.OpenElement(69, "div");
                    __builder.AddAttribute(70, "class", "ms-auto me-4");
                    __builder.OpenElement(71, "button");
                    __builder.AddAttribute(72, "class", "btn btn-outline-dark delete-associate-btn");
                    __builder.AddAttribute(73, "title", "delete associate");
                    __builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
                    {
                        m_DeletingMember = l_Member;
                        m_Discipline = l_Discipline;
                        // Only opens the dialog; the deletion waits for DeleteAssociateResponce.
                        m_DeleteAssociateDialogBox.ShowDialog();
                    }));
                    __builder.OpenComponent<Trashcan>(75);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
        __builder.CloseElement();

        // Picker callback: it walks m_AddAssociate.SelectedAssociates rather than the single
        // argument, adding each associate under the discipline stored in m_Discipline.
        async Task AddSelectedAssociates(Renrenex.Shared.Associate associate)
        {
            await m_AddingAssociatesDialogBox.ShowDialogAsync();

            foreach (var l_Associate in m_AddAssociate.SelectedAssociates)
            {
                // Each add is awaited in turn, so three selections make three sequential AddRole
                // calls.
                var l_NewMember = await TeamsSrv.AddRole(l_Associate.WDNumber, Parent.ClientCode, Parent.ConceptCode,
                    Parent.ProjectCode, Group, m_Discipline);

                // A null result is skipped, leaving Members unchanged; each success builds a new
                // sequence with the member appended.
                if (l_NewMember != null)
                    Members = Members.ToList().Concat(new ClientSetting[] { l_NewMember });
            }

            m_AddingAssociatesDialogBox.CloseDialog();

            // Re-renders so that the appended members appear under their discipline.
            StateHasChanged();
        }
        async Task DeleteAssociateResponce(DialogResults responce)
        {
            // Any answer other than YesOk just closes the dialog.
            if (responce == DialogResults.YesOk)
            {
                await TeamsSrv.DeleteRole(m_DeletingMember.Value, Parent.ClientCode, Parent.ConceptCode,
                    Parent.ProjectCode, Group, m_Discipline);

                // The filter compares by reference, so only the exact instance that was clicked is
                // removed.
                Members = Members.Where(fun => fun != m_DeletingMember).ToList();
            }

            m_DeleteAssociateDialogBox.CloseDialog();
        }
    }

    /// <summary>
    /// Null until loaded; add and delete replace the sequence rather than mutating it.
    /// </summary>
    private IEnumerable<ClientSetting> Members { get; set; }

    [CascadingParameter]
    public Team Parent { get; set; }

    [Parameter]
    public string Group { get; set; }

    [Parameter]
    public string Name { get; set; }

    /// <summary>
    /// if true, each discipline sub group required a member.
    /// </summary>
    [Parameter]
    public bool Required { get; set; }

    /// <summary>
    /// Loads only once, on the first render; new codes on Parent take effect when Team's keyed divs
    /// recreate this component.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            Members = await TeamsSrv.GetRoles(Parent.ClientCode, Parent.ConceptCode, Parent.ProjectCode, Group, null);
            StateHasChanged();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    [Inject]
    private TeamsClientService TeamsSrv { get; set; }
}
