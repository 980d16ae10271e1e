/*
 * renders one help document and keeps it current. After the first render it subscribes to the help
 * service's document and section events, then loads the document and its sections whenever
 * DocumentId differs from the last loaded id. An update to this document re-renders it and, when
 * the sender is the string "remote", refreshes the name and description editors. Section add, move
 * and delete events re-render only for its top-level sections, and Dispose removes the same four
 * handlers.
 */
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Help.Client.Shared.HelpDocs;

[Authorize( Policy = "authenticated" )]
public partial class DocumentBody : ComponentBase, IDisposable 
{
    [Inject]
    private HelpDocumentClientService HelpSrv { get; set; } = null!;

    private HelpDocument? m_Document = null;
    /// <summary>
    /// id of the document last loaded; comparing it with DocumentId after each render is what
    /// decides whether to fetch again.
    /// </summary>
    private Guid m_LastDocumentId;
    private InputDelayed? m_NameEdit = null;
    private InputDelayed? m_DescriptionEdit = null;

    #region == inputs ==
    /// <summary>
    /// determines the context of the document and determines where the document is loaded/fetch from.
    /// </summary>
    [Parameter]
    public Guid DocumentId { get; set; }

    /// <summary>
    /// determine whether the document can be edited or not
    /// </summary>
    [Parameter]
    public bool IsEditing { get; set; } = false;

    /// <summary>
    /// determine whether the view is for printing purposes only or not.
    /// </summary>
    [Parameter]
    public bool IsPrinting { get; set; } = false;
    #endregion

    #region == events ==
    /// <summary>
    /// loading happens here rather than in OnParametersSetAsync, so the first render always shows
    /// m_Document as null.
    /// </summary>
    protected override async Task OnAfterRenderAsync( bool firstRender ) 
    {
        if ( firstRender )
        {
            this.HelpSrv.DocumentUpdated += new EventHandler<HelpDocument>( this.OnDocumentChanged );
            this.HelpSrv.SectionAdded += new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
            this.HelpSrv.SectionMoved += new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
            this.HelpSrv.SectionDeleted += new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
        }

        // the StateHasChanged below causes another render and another call here; because the ids
        // now match, that call does not load again and the loop ends.
        if ( this.m_LastDocumentId != this.DocumentId )
        {
            // set before the awaits so a render that runs while the fetch is pending does not
            // start a second load for the same id.
            this.m_LastDocumentId = this.DocumentId;

            var l_Document = await this.HelpSrv.GetDocument( this.DocumentId );
            // sections are fetched and awaited before m_Document is assigned, so the document
            // appears only after both calls finish.
            await this.HelpSrv.GetSections( this.DocumentId );

            this.m_Document = l_Document;

            this.StateHasChanged();
        }

        await base.OnAfterRenderAsync( firstRender );
    }

    /// <summary>
    /// async void because it is an event handler; it ignores updates for any other document.
    /// </summary>
    private async void OnDocumentChanged( object? sender, HelpDocument document ) 
    {
        if ( document.Id == this.DocumentId )
        {
            this.StateHasChanged();
            // editors are refreshed only for changes whose sender is the string "remote", and each
            // is skipped while null.
            if ( this.m_NameEdit is not null && sender as String == "remote" )
                await this.m_NameEdit.PropertyUpdated();

            if ( this.m_DescriptionEdit is not null && sender as String == "remote" )
                await this.m_DescriptionEdit.PropertyUpdated();
        }
    }

    /// <summary>
    /// reacts only to top-level sections of this document (no ParentSection); nested sections are
    /// left to their own components.
    /// </summary>
    private void OnSectionChanged( object? sender, HelpDocumentSection section ) 
    {
        if ( section.DocumentId == this.DocumentId && section.ParentSection is null )
            this.StateHasChanged();
    }
    #endregion

    #region == cleanup ==
    /// <summary>
    /// each removal builds a new delegate, which still matches the one added because delegate
    /// equality compares target and method.
    /// </summary>
    public void Dispose() 
    {
        this.HelpSrv.DocumentUpdated -= new EventHandler<HelpDocument>( this.OnDocumentChanged );
        this.HelpSrv.SectionDeleted -= new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
        this.HelpSrv.SectionMoved -= new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
        this.HelpSrv.SectionAdded -= new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
    }
    #endregion
}
