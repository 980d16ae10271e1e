/*
 * Renders one team role row: the role's SubKey as a label, the assigned associate's name plate
 * and, for administrators, "assign" and "reset" buttons. Assign opens an associate picker whose
 * selection is written through ClientSettingsSrv.Set, using the cascaded Team's codes and the
 * row's Section, Key and SubKey. Reset calls Reset with the setting's document Id. Both replace
 * Member with the returned setting. Admin rights are read from the authentication state after the
 * first render, so the buttons appear only on a later render.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Renrenex.Components.Associates;
using Renrenex.Shared;
using Renrenex.Components.Projects.Services;

namespace Renrenex.Components.Projects.Shared.Team;

/// <summary>
/// displays row in team discipline component.  is provided a team member to display
/// </summary>
[Authorize("authenticated")]
public class TeamGroupMember : ComponentBase
{
    [Parameter]
    public ClientSetting Member { get; set; }

    [CascadingParameter]
    public Team Parent { get; set; }

    private AssociateSelectDialog m_SelectAssociateDialog;
    /// <summary>
    /// Stays false until the role check completes, which keeps both buttons hidden.
    /// </summary>
    private bool m_CanAssignMember = false;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AssociateSelectDialog>(0);
        __builder.AddComponentParameter(1, "Title", "select new assignment");
        __builder.AddComponentParameter(2, "AssociateSelected", EventCallback.Factory.Create<Associate>(this, new Func<Associate, Task>(async associate =>
        {
            // Keeps Section, Key and SubKey from the current row, so only the assigned associate
            // changes.
            Member = await ClientSettingsSrv.Set(associate.WDNumber, Parent.ClientCode, Parent.ConceptCode, Parent.ProjectCode, Member.Section, Member.Key, Member.SubKey);
            StateHasChanged();
        })));
        __builder.AddComponentReferenceCapture(3, l_Value =>
        {
            m_SelectAssociateDialog = (AssociateSelectDialog)l_Value;
        });
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\r\n\r\n");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "d-flex flex-column");
        // Keying on Member makes Blazor rebuild the row when Set or Reset returns a different
        // object.
        __builder.SetKey(Member);
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "d-flex flex-row");
        __builder.OpenElement(9, "label");
        __builder.AddAttribute(10, "class", "me-2");
        __builder.AddContent(11, Member.SubKey);
        __builder.CloseElement();
        if (m_CanAssignMember)
        {
            __builder.OpenElement(12, "button");
            __builder.AddAttribute(13, "class", "btn btn-outline-info ms-auto py-0");
            __builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                await m_SelectAssociateDialog.ShowDialog();
            }));
            __builder.AddContent(15, "assign");
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\r\n            ");
            __builder.OpenElement(17, "button");
            // The reset button is hidden with collapse unless the member is an override; for
            // example, IsOverride false gives "btn btn-outline-info ms-2 py-0 collapse".
            __builder.AddAttribute(18, "class", "btn btn-outline-info ms-2 py-0" + (Member.IsOverride ? "" : " collapse"));
            __builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                // Member is cast to DbDocument to reach its Id.
                Member = await ClientSettingsSrv.Reset(((DbDocument)Member).Id);
                StateHasChanged();
            }));
            __builder.AddAttribute(20, "title", "reset the associate back to the default");
            __builder.AddContent(21, "reset");
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(22, "\r\n    ");
        __builder.OpenComponent<AssociateNamePlate>(23);
        __builder.AddComponentParameter(24, "Standalone", true);
        __builder.AddComponentParameter(25, "AssociateUserName", Member.Value);
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            var l_State = await AuthProvider.GetAuthenticationStateAsync();
            // Either role grants the buttons; both checks always run because | does not
            // short-circuit.
            m_CanAssignMember = l_State.User.IsInRole("admins.super") | l_State.User.IsInRole("Admins");
            // Re-renders so that the buttons appear for admins.
            StateHasChanged();
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    [Inject]
    private AuthenticationStateProvider AuthProvider { get; set; }

    [Inject]
    private ClientSettingsClientService ClientSettingsSrv { get; set; }
}
