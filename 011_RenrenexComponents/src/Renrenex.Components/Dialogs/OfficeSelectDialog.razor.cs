/*
 * Dialog component behind the "authenticated" policy that loads office addresses once, after its
 * first render, and keeps only the active ones. A caller opens it through ShowDialog, which passes
 * the request on to the wrapped DialogBox. Picking an address stores it as the current selection
 * and re-renders the component.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public partial class OfficeSelectDialog
    {
        [Inject]
        private OfficeAddresssClientService OfficeAddressSrv { get; set; } = default!;

        [Parameter]
        public EventCallback<OfficeAddress> AddressSelected { get; set; }

        private DialogBox m_DialogBox = default!;

        private OfficeAddress[] m_AvailableAddresses = [];

        private OfficeAddress? m_SelectedAddress;

        protected override async Task OnAfterRenderAsync( bool firstRender )
        {
            if ( firstRender )
            {
                //We only want to return active addresses.
                var l_AllAddresses = await OfficeAddressSrv.GetAddresses();
                m_AvailableAddresses = [.. l_AllAddresses.Where( fun => fun.IsActive )];
            }

            await base.OnAfterRenderAsync( firstRender );
        }

        public async Task ShowDialog()
        {
            // The Shown check stops a repeat call from opening a dialog that is already visible.
            if ( !m_DialogBox.Shown )
            {
                //Shows the dialog.
                await m_DialogBox.ShowDialogAsync();
            }
        }

        private void OnOfficeAddressSelected( OfficeAddress officeAddress )
        {
            m_SelectedAddress = officeAddress;
            // Forces a re-render so the new selection shows at once.
            StateHasChanged();
        }
    }
}
