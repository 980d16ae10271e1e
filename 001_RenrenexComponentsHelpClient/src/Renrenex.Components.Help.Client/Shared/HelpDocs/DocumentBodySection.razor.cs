/*
 * renders one section of a help document and re-renders it when the help service reports changes.
 * After the first render it subscribes to section add, move, update and delete events. Add, move
 * and delete re-render only when the section's parent is this Section. Update re-renders only when
 * the section is this Section, and for a "remote" sender also refreshes the title and body
 * editors. Dispose removes all four handlers.
 */
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Help.Client.Shared.HelpDocs;

[Authorize( Policy = "authenticated" )]
public partial class DocumentBodySection : ComponentBase, IDisposable 
{
    [Inject]
    private HelpDocumentClientService HelpSrv { get; set; } = null!;

    private InputDelayed? m_TitleEdit = null;
    private InputDelayed? m_BodyEdit = null;

    #region == inputs ==
    /// <summary>
    /// specify the section to be rendered
    /// </summary>
    [Parameter]
    public HelpDocumentSection Section { get; set; } = null!;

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
    /// subscriptions are made once, on the first render only, so each handler is attached a single
    /// time per component.
    /// </summary>
    protected override void OnAfterRender( bool firstRender ) 
    {
        if ( firstRender )
        {
            this.HelpSrv.SectionAdded += new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
            this.HelpSrv.SectionMoved += new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
            this.HelpSrv.SectionUpdated += new EventHandler<HelpDocumentSection>( this.OnSectionUpdated );
            this.HelpSrv.SectionDeleted += new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
        }

        base.OnAfterRender( firstRender );
    }

    /// <summary>
    /// compares ParentSection with this Section using ==, so a change re-renders only the section
    /// that directly contains the affected child.
    /// </summary>
    private void OnSectionChanged( object? sender, HelpDocumentSection section ) {
        if ( section.DocumentId == this.Section.DocumentId &&
            section.ParentSection == this.Section )
            this.StateHasChanged();
    }

    /// <summary>
    /// async void because it is an event handler; it reacts only when the updated section is this
    /// Section within the same document.
    /// </summary>
    private async void OnSectionUpdated( object? sender, HelpDocumentSection section ) 
    {
        if ( section.DocumentId == this.Section.DocumentId &&
            section == this.Section ) 
        {
            this.StateHasChanged();
            // editors are refreshed only when the sender is the string "remote", and each is
            // skipped while null.
            if ( this.m_BodyEdit is not null && sender as String == "remote" )
                await this.m_BodyEdit.PropertyUpdated();

            if ( this.m_TitleEdit is not null && sender as String == "remote" )
                await this.m_TitleEdit.PropertyUpdated();
        }
    }
    #endregion

    #region == cleanup ==
    /// <summary>
    /// removes the same four handlers; new delegates match because delegate equality compares
    /// target and method.
    /// </summary>
    public void Dispose() 
    {
        this.HelpSrv.SectionAdded -= new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
        this.HelpSrv.SectionMoved -= new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
        this.HelpSrv.SectionDeleted -= new EventHandler<HelpDocumentSection>( this.OnSectionChanged );
        this.HelpSrv.SectionUpdated -= new EventHandler<HelpDocumentSection>( this.OnSectionUpdated );
    }
    #endregion
}
