/*
 * Blazor component that fills the shared ProjectViewModel with the project's survey photo folders
 * and its 360-degree photo folder. After a render in which the project number has changed,
 * OnAfterRenderAsync starts LoadSitePhotos without awaiting it and calls the JavaScript
 * sticky-viewport observer. LoadSitePhotos resolves ViewModel.ProjectFolder when needed, tries two
 * layouts for the photo folders, then tries three layouts for the 360 folder. m_LoadingFolders
 * blocks rendering and new loads until the work ends or throws.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using System.Net.Http;
using System.Net.Http.Json;

using Renrenex.Shared;
using Renrenex.Components.Projects.ViewModels;
using Microsoft.JSInterop;
using Renrenex.Components.NetworkIO;

namespace Renrenex.Components.Projects.Shared
{
    [Authorize( "authenticated" )]
    public partial class SurveyPhotos : ComponentBase
    {
        [CascadingParameter] internal ProjectViewModel ViewModel { get; set; }


        [Inject] private IJSRuntime jsRuntime { get; set; }

        [Inject] private NetworkIOClientService NetworkIOSrv { get; set; }



        private ElementReference m_StickyViewPort { get; set; }



        private bool m_LoadingFolders;
        private string m_LastProjectNumber;


        protected override bool ShouldRender()
        {
            // While loading, StateHasChanged does not render, so only the calls made after the
            // flag is cleared update the view.
            return !m_LoadingFolders && base.ShouldRender();
        }
        protected override async Task OnAfterRenderAsync( bool firstRender )
        {
            if (!m_LoadingFolders)
            {
                // The comparison uses null-conditional access, so a view model without a project
                // counts as a null number and starts nothing.
                if (m_LastProjectNumber != ViewModel?.Project?.ProjectNumber)
                {
                    m_LastProjectNumber = ViewModel?.Project?.ProjectNumber;
                    // The method returns at its first await, so the observer call below does not
                    // wait for the folders to load.
                    LoadSitePhotos();
                    await jsRuntime.InvokeVoidAsync( "observeStickyViewPort", m_StickyViewPort );
                }
            }
            await base.OnAfterRenderAsync( firstRender );
        }



        private async void LoadSitePhotos()
        {
            //note: for now the assumption is that this is view for single project... so we don't do much checking about a match between the folders and project

            try
            {
                // The view model starts this as an empty array, so both null and empty lead to a
                // load; only a non-empty result from an earlier load skips it.
                if (ViewModel.SitePhotoFolders != null && ViewModel.SitePhotoFolders.Count() > 0) return;

                m_LoadingFolders = true;
                StateHasChanged();

                if (ViewModel.ProjectFolder == null) ViewModel.ProjectFolder = await NetworkIOSrv.GetProjectFolderPath( ViewModel.Project.ProjectNumber );

                if (ViewModel.ProjectFolder != null)
                {
                    //old school
                    var l_FullPath = ViewModel.ProjectFolder.FullPath;
                    var l_FolderPath = $"{l_FullPath}\\01-ProjMgmt\\_RTS Received\\00_AESurvey\\02 Non Scan Scope\\Photos";

                    // If the first layout gives null or no folders, the second path below is
                    // tried.
                    ViewModel.SitePhotoFolders = await NetworkIOSrv.GetDirectories( l_FolderPath );

                    //new school 2024-2025-07
                    if (ViewModel.SitePhotoFolders == null || ViewModel.SitePhotoFolders.Count() == 0)
                    {
                        l_FolderPath = $"{l_FullPath}\\01-ProjMgmt\\01 Site Data\\03 WD AE Survey\\02 Non Scan Scope\\Photos";
                        ViewModel.SitePhotoFolders = await NetworkIOSrv.GetDirectories( l_FolderPath );
                        
                    }

                    //old school
                    l_FolderPath = $"{l_FullPath}\\01-ProjMgmt\\_RTS Received\\00_AESurvey\\01 Laser Scanning\\03 360 jpegs\\resized";
                    // The 360 folder is looked up again here whenever a project folder exists,
                    // overwriting any value already on the view model. Survey360Photos, by
                    // contrast, returns early when one is set.
                    this.ViewModel.Site360PhotoFolder = await NetworkIOSrv.GetDirectory( l_FolderPath );
                    //new school 2024-2025-07
                    if (this.ViewModel.Site360PhotoFolder == null)
                    {
                        l_FolderPath = $"{l_FullPath}\\01-ProjMgmt\\_RTS Received\\AESurvey\\01 Laser Scanning\\03 360 jpegs\\resized";
                        this.ViewModel.Site360PhotoFolder = await NetworkIOSrv.GetDirectory( l_FolderPath );
                    }
                    //even newer school!!
                    if (this.ViewModel.Site360PhotoFolder == null)
                    {
                        l_FolderPath = $"{l_FullPath}\\01-ProjMgmt\\01 Site Data\\03 WD AE Survey\\01 Laser Scanning\\03 360 jpegs\\resized";
                        this.ViewModel.Site360PhotoFolder = await NetworkIOSrv.GetDirectory( l_FolderPath );
                    }
                }
                m_LoadingFolders = false;
                StateHasChanged();
            }
            catch (Exception)
            {
                m_LoadingFolders = false;
                // A failure at any lookup leaves the view model properties as last assigned, but
                // it still clears the flag so rendering resumes.
                StateHasChanged();
            }
        }
    }
}
