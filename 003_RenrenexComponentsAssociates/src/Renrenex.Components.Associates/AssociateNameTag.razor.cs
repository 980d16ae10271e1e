/*
 * Shows an associate's name tag, looking the associate up once after the first render. It first
 * searches the service's static cache for a case-insensitive match on user id or email. If that
 * fails, it asks the service, passing the user id, or the email when no id is set.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace Renrenex.Components.Associates
{

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member 'Type_or_Member'
    public partial class AssociateNameTag : ComponentBase
    {
        Associate? m_Associate;
        AssociateIcon? m_AssociateIcon;
        [Parameter] public bool ShowIcon { get; set; } = true;
        [Parameter] public string? UserId { get; set; }
        [Parameter] public string? EmailAddress { get; set; }
        [Inject]
        private AssociateClientService? AssociateSrv { get; set; } = null;


        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The cache is static, so it is shared by every tag; either field may match.
                if (AssociateClientService.m_CachedAssociates != null)
                    m_Associate = AssociateClientService.m_CachedAssociates.FirstOrDefault(fun => fun.UserID.Equals(UserId, StringComparison.CurrentCultureIgnoreCase) || fun.Email.Equals(EmailAddress, StringComparison.CurrentCultureIgnoreCase));

                if(m_Associate == null)
                    m_Associate = await AssociateSrv!.GetAssociate(UserId??EmailAddress!);

                // Needed because the associate arrives after the first render; later renders don't
                // look it up again.
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }
    }
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member 'Type_or_Member'
}
