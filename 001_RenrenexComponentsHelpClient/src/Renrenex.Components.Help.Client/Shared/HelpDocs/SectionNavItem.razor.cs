/*
 * Renders the help document's section navigation tree, with an edit menu for each section line.
 * When Document is set, the component lists its top-level sections as child instances of itself,
 * passing only Section, so each child and deeper level takes the section branch and recurses with
 * ChildDepth one higher. In edit mode, each line offers a gear drop-down whose actions call
 * HelpDocumentClientService to create, move or delete sections, or open the rename and delete
 * dialogs. After each render, the component tracks which section it is bound to and re-renders
 * when that section raises PropertyChanged or when the service reports that section updated;
 * Dispose removes both subscriptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Renrenex.Components.Help.Shared;
using Renrenex.Components.Help.Client.Services;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;

namespace Renrenex.Components.Help.Client.Shared.HelpDocs
{
    [Authorize("authenticated")]
    public class SectionNavItem : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime jsRuntime { get; set; } = null;
        [Inject] private HelpDocumentClientService HelpSrv { get; set; } = null;
        [Parameter] public HelpDocument Document { get; set; }
        [Parameter] public HelpDocumentSection Section { get; set; }
        [Parameter] public int ChildDepth { get; set; }
        [Parameter] public bool IsEditing { get; set; }


        /// <summary>
        /// The section whose PropertyChanged event this instance is currently subscribed to;
        /// OnAfterRender compares it with Section to move the subscription when the parameter
        /// changes.
        /// </summary>
        private HelpDocumentSection m_LastSection;
        /// <summary>
        /// The dialog and drop-down references are filled by reference capture during rendering, so
        /// the menu and dialog handlers that use them work only after the section branch has
        /// rendered once.
        /// </summary>
        private DialogBox m_RenameDialog;
        private DialogBox m_DeleteDialog;
        private DropDown m_DropDown;
        private string m_NewTitle;

        /// <summary>
        /// Number of siblings at this section's level: the parent's child sections, or the
        /// document's top-level sections when there is no parent. Valid Sort values run from 0 to
        /// MaxSort - 1.
        /// </summary>
        private int MaxSort
        {
            get
            {
                if (Section.ParentSection != null)
                    return Section.ParentSection.Sections.Count();

                return Section.Document.Sections.Count();
            }
        }

        [Required(ErrorMessage = "you must supply a title")]
        private string NewTitle
        {
            get => m_NewTitle;
            // Re-renders only when the value actually changes, so the rename button's disabled
            // flag, computed during render, follows each edit of the title.
            set
            {
                if (m_NewTitle != value)
                {
                    m_NewTitle = value;
                    StateHasChanged();
                }
            }
        }

        // ---------------------------------------------------------------------------
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Document is checked first, so a root instance given both parameters renders only the
            // top-level list.
            if (Document != null)
            {
                // Top-level items start at depth 0 and inherit the editing flag; they are not
                // given Document, so they render as section lines.
                foreach (var doc in Document.Sections.OrderBy(fun => fun.Sort))
                {
                    __builder.OpenComponent<SectionNavItem>(0);
                    __builder.AddComponentParameter(1, nameof(Section), doc);
                    __builder.AddComponentParameter(2, nameof(ChildDepth), 0);
                    __builder.AddComponentParameter(3, nameof(IsEditing), IsEditing);
                    __builder.CloseComponent();
                }

                // Only in edit mode does the list end with a line for creating a new section in
                // this document.
                if (IsEditing)
                {
                    __builder.OpenComponent<NewSectionLine>(4);
                    __builder.AddComponentParameter(5, "Document", Document);
                    __builder.CloseComponent();
                }
            }
            else if (Section != null)
            {
                // delete confirmation
                __builder.OpenComponent<DialogBox>(10);
                __builder.AddComponentParameter(11, "Title", "delete section");
                __builder.AddComponentParameter(12, "ButtonYesOkTitle", "yes / delete");
                __builder.AddComponentParameter(13, "ButtonCancelTitle", "no / cancel");
                __builder.AddComponentParameter(14, "DialogType", DialogTypes.YesNoCancel);
                __builder.AddComponentParameter(15, "PushToEndOfDOM", true);
                // Deletes only on YesOk, awaiting the service call first; the dialog is closed
                // whatever the answer was.
                __builder.AddComponentParameter(16, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, async (DialogResults responce) =>
                {
                    if (responce == DialogResults.YesOk)
                        await HelpSrv.DeleteSection(Section.Id);
                    m_DeleteDialog.CloseDialog();
                }));
                __builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "h5");
                    content.AddContent(1, "are you sure you want to delete the section (");
                    content.OpenElement(2, "strong");
                    content.AddContent(3, Section.Title);
                    content.CloseElement();
                    content.AddContent(4, ") and all of its sub sections?");
                    content.CloseElement();
                }));
                __builder.AddComponentReferenceCapture(18, value => m_DeleteDialog = (DialogBox)value);
                __builder.CloseComponent();

                // rename
                __builder.OpenComponent<DialogBox>(20);
                __builder.AddComponentParameter(21, "Title", "rename section");
                __builder.AddComponentParameter(22, "ButtonYesOkTitle", "rename");
                // The rename button stays disabled while the new title is empty or still equals
                // the current one. Because the menu's rename action first copies the current title
                // into NewTitle, the button starts disabled until the user edits the title.
                __builder.AddComponentParameter(23, "YesOkButtonDisabled", string.IsNullOrEmpty(NewTitle) || NewTitle == Section.Title);
                __builder.AddComponentParameter(24, "DialogType", DialogTypes.YesNoCancel);
                __builder.AddComponentParameter(25, "PushToEndOfDOM", true);
                __builder.AddComponentParameter(26, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, (DialogResults responce) =>
                {
                    if (responce == DialogResults.YesOk)
                    {
                        // Assigns the new title directly on the bound section object inside this
                        // callback.
                        Section.Title = NewTitle;
                    }

                    m_RenameDialog.CloseDialog();
                }));
                __builder.AddComponentParameter(27, "ChildContent", (RenderFragment)(content =>
                {
                    // The input edits this component's NewTitle through Model plus PropertyName,
                    // so typing goes through the NewTitle setter.
                    content.OpenComponent<InputDelayed>(0);
                    content.AddComponentParameter(1, "SetFocusOnLoad", true);
                    content.AddComponentParameter(2, "Model", this);
                    content.AddComponentParameter(3, "PropertyName", nameof(NewTitle));
                    content.AddComponentParameter(4, "HasValidation", true);
                    content.AddComponentParameter(5, "PlaceHolder", "<section title>");
                    content.AddComponentParameter(6, "Title", "section title");
                    content.CloseComponent();
                }));
                __builder.AddComponentReferenceCapture(28, value => m_RenameDialog = (DialogBox)value);
                __builder.CloseComponent();

                // nav line
                __builder.OpenElement(30, "li");
                __builder.AddAttribute(31, "class", "nav-item d-flex flex-row align-items-center text-nowrap py-0 px-2 rounded");
                // Indents by 1.5rem per nesting level on top of a .5rem base, e.g. ChildDepth 2
                // gives calc(.5rem + 3rem). The invariant format keeps the decimal point a dot in
                // every culture.
                __builder.AddAttribute(32, "style", FormattableString.Invariant($"padding-left: calc(.5rem + {ChildDepth * 1.5}rem)!important;"));
                __builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    // Scrolls the page to the element for this section; a section with Id 42
                    // targets the id help-document-section-42.
                    await jsRuntime.InvokeVoidAsync("scrollElementIdIntoView", $"help-document-section-{Section.Id}");
                }));

                // While the section is saving, a spinner takes the place of the action menu.
                if (Section.IsSaving)
                {
                    __builder.OpenComponent<Spinner>(34);
                    __builder.AddComponentParameter(35, "Title", "");
                    __builder.AddComponentParameter(36, "AdditionalAttributes", "text-info");
                    __builder.CloseComponent();
                }
                else
                {
                    // The menu is offered only to users who meet the helpdoc.writer policy;
                    // BuildActionMenu adds a further check on edit mode.
                    __builder.OpenComponent<AuthorizeView>(37);
                    __builder.AddComponentParameter(38, "Policy", "helpdoc.writer");
                    __builder.AddComponentParameter(39, "ChildContent", (RenderFragment<AuthenticationState>)(context => BuildActionMenu));
                    __builder.CloseComponent();
                }

                __builder.OpenElement(40, "div");
                __builder.AddAttribute(41, "class", "text-secondary");
                // Top-level sections are labelled from their zero-based Sort, so Sort 0 shows
                // "section 1 |"; nested sections show their DisplayIndex.
                if (!Section.ParentSectionId.HasValue)
                {
                    __builder.AddContent(42, $"section {Section.Sort + 1} |");
                }
                else
                {
                    __builder.AddContent(43, Section.DisplayIndex);
                }
                __builder.CloseElement();

                __builder.OpenElement(44, "div");
                __builder.AddAttribute(45, "class", "fw-bold ms-1");
                __builder.AddContent(46, Section.Title ?? "");
                __builder.CloseElement();
                __builder.CloseElement();

                // Children render in Sort order as further instances one level deeper, which
                // builds the whole subtree recursively.
                foreach (var item in Section?.Sections.OrderBy(fun => fun.Sort))
                {
                    __builder.OpenComponent<SectionNavItem>(50);
                    __builder.AddComponentParameter(51, nameof(Section), item);
                    __builder.AddComponentParameter(52, nameof(ChildDepth), ChildDepth + 1);
                    __builder.AddComponentParameter(53, nameof(IsEditing), IsEditing);
                    __builder.CloseComponent();
                }
            }
        }

        // ---------------------------------------------------------------------------
        private void BuildActionMenu(RenderTreeBuilder builder)
        {
            // Outside edit mode the policy check can pass and still nothing is rendered.
            if (!IsEditing)
                return;

            builder.OpenComponent<DropDown>(0);
            builder.AddComponentParameter(1, "AdditionalClasses", " pe-2 ps-1");
            builder.AddComponentParameter(2, "CloseOnClick", true);
            builder.AddComponentParameter(3, "ControlBody", (RenderFragment)(control =>
            {
                control.OpenElement(0, "div");
                control.AddAttribute(1, "class", "hover-link ps-0");
                control.AddAttribute(2, "style", "color: var(--bs-info);");
                control.OpenComponent<Renrenex.Components.Icons.Gear>(3);
                control.CloseComponent();
                control.CloseElement();
            }));
            // The menu body is supplied as a method group converted to a render fragment, so it is
            // rebuilt each time the drop-down renders.
            builder.AddComponentParameter(4, "DropDownBody", (RenderFragment)BuildActionMenuBody);
            builder.AddComponentReferenceCapture(5, value => m_DropDown = (DropDown)value);
            builder.CloseComponent();
        }

        // ---------------------------------------------------------------------------
        private void BuildActionMenuBody(RenderTreeBuilder body)
        {
            body.AddMarkupContent(0, "<div class=\"fw-bold fs-small text-light text-center text-middle py-1 bg-gray\">section actions</div>");

            // Rename copies the current title into NewTitle before opening the dialog, which seeds
            // the input and sets the disabled state.
            BuildMenuItem<Renrenex.Components.Icons.Pencil>(body, 1, "text-secondary", "add a new section under the selected select", "rename", async () =>
            {
                NewTitle = Section.Title;
                m_RenameDialog.ShowDialog();
            });
            body.AddMarkupContent(2, "<hr class=\"my-0\">");

            BuildMenuItem<Renrenex.Components.Icons.ListNested>(body, 3, "text-secondary", "add a new section under the selected select", "add sub section", async () =>
            {
                // Each action closes the menu before awaiting the service call.
                m_DropDown.CloseMenu();
                // The new child goes under this section's Id with no Sort given, so its position
                // is whatever the model's default is.
                await HelpSrv.CreateSection(Section.DocumentId, Section.Id, new HelpDocumentSection { Title = "new sub section" });
            });
            body.AddMarkupContent(4, "<hr class=\"my-0\">");

            BuildMenuItem<Renrenex.Components.Icons.ListUL>(body, 5, "text-secondary", "add a new section above the selected section and on the same level", "add section above", async () =>
            {
                m_DropDown.CloseMenu();
                // Inserting above reuses the current section's Sort under the same parent;
                // inserting below uses Sort + 1.
                await HelpSrv.CreateSection(Section.DocumentId, Section.ParentSectionId, new HelpDocumentSection { Title = "new sub section", Sort = Section.Sort });
            });
            BuildMenuItem<Renrenex.Components.Icons.ListUL>(body, 6, "text-secondary", "add a new section below the selected section and on the same level", "add section below", async () =>
            {
                m_DropDown.CloseMenu();
                await HelpSrv.CreateSection(Section.DocumentId, Section.ParentSectionId, new HelpDocumentSection { Title = "new sub section", Sort = Section.Sort + 1 });
            });
            body.AddMarkupContent(7, "<hr class=\"my-0\">");

            // Move items appear only if at least one direction is possible. With three siblings,
            // Sort 0 gets only "move down", Sort 2 gets only "move up" and Sort 1 gets both. A
            // lone section gets neither, and its trailing separator is also left out.
            if (Section.Sort > 0 || Section.Sort < MaxSort - 1)
            {
                if (Section.Sort > 0)
                {
                    BuildMenuItem<Renrenex.Components.Icons.ArrowUp>(body, 8, "text-secondary", "move the selected section, include all its sub sections, up 1", "move up", async () =>
                    {
                        m_DropDown.CloseMenu();
                        // Moves stay under the same parent and shift the position by exactly one.
                        await HelpSrv.MoveSection(Section.Id, Section.ParentSectionId, Section.Sort - 1);
                    });
                }

                if (Section.Sort < MaxSort - 1)
                {
                    BuildMenuItem<Renrenex.Components.Icons.ArrowDown>(body, 9, "text-secondary", "move the selected section, include all its sub sections, down 1", "move down", async () =>
                    {
                        m_DropDown.CloseMenu();
                        await HelpSrv.MoveSection(Section.Id, Section.ParentSectionId, Section.Sort + 1);
                    });
                }

                body.AddMarkupContent(10, "<hr class=\"my-0\">");
            }

            BuildMenuItem<Renrenex.Components.Icons.XCircle>(body, 11, "text-primary", "remove the selected section and all its sub sections", "remove", async () =>
            {
                // Confirmation is asked only when something would be lost: body text that is not
                // just whitespace, or child sections. An empty leaf section is deleted at once.
                if (!string.IsNullOrWhiteSpace(Section.Body) || Section.Sections.Count > 0)
                {
                    await m_DeleteDialog.ShowDialogAsync();
                }
                else
                {
                    await HelpSrv.DeleteSection(Section.Id);
                }
            });
        }

        // ---------------------------------------------------------------------------
        private void BuildMenuItem<TIcon>(RenderTreeBuilder builder, int sequence, string colorClass, string tooltip, string text, Func<Task> onClick)
            where TIcon : IComponent
        {
            // The region gives the entry its own sequence space, so every entry can reuse numbers
            // 0 to 9 inside while the outer sequence argument keeps the entries apart.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "class", "dropdown-item");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", $"d-flex flex-row align-items-center {colorClass}");
            builder.AddAttribute(5, "title", tooltip);
            builder.OpenComponent<TIcon>(6);
            builder.CloseComponent();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "text-dark fw-bold ms-2");
            builder.AddContent(9, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // ---------------------------------------------------------------------------
        protected override void OnAfterRender(bool firstRender)
        {
            // The service subscription is added once, on the first render, and removed in Dispose.
            if (firstRender)
                HelpSrv.SectionUpdated += OnSectionChanged;

            // When the Section parameter has been replaced, the PropertyChanged handler moves from
            // the old object to the new one. The StateHasChanged call causes another render. On
            // that render m_LastSection already equals Section, so this block is skipped and the
            // render does not repeat.
            if (m_LastSection != Section)
            {
                if (m_LastSection != null)
                    m_LastSection.PropertyChanged -= OnSectionPropertyChanged;

                m_LastSection = Section;

                if (m_LastSection != null)
                    m_LastSection.PropertyChanged += OnSectionPropertyChanged;

                StateHasChanged();
            }
            base.OnAfterRender(firstRender);
        }

        // ---------------------------------------------------------------------------
        private void OnSectionChanged(object sender, HelpDocumentSection section)
        {
            // Reacts only when the reported section is the same object this item is bound to.
            if (section == Section)
                StateHasChanged();
        }

        // ---------------------------------------------------------------------------
        private void OnSectionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Any property change on the bound section re-renders this item, whichever property it
            // was.
            StateHasChanged();
        }

        // ---------------------------------------------------------------------------
        public void Dispose()
        {
            // Unhooks the section handler and the service event, so neither object keeps calling
            // this component after it is removed.
            if (Section != null)
                Section.PropertyChanged -= OnSectionPropertyChanged;

            HelpSrv.SectionUpdated -= OnSectionChanged;
        }

        // ---------------------------------------------------------------------------
    }
}
