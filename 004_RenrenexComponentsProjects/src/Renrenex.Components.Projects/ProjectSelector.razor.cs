using Renrenex.Components.Projects.Services;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Projects;

/// <summary>
/// Drop down control for selecting Project.
/// </summary>
[Authorize("authenticated")]
public class ProjectSelector : ComponentBase
{
    private InputDropDown<Project> m_DropDown;
    private string m_LastSearch;
    private Project[] m_LastSearchResults = Array.Empty<Project>();
    private Project m_SelectedProject;
    private string m_SelectedProjectNumber;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<InputDropDown<Project>>(0);
        builder.AddComponentParameter(1, "SearchItems", new Func<string, Task<Project[]>>(OnSearchItems));
        builder.AddComponentParameter(2, "IsValid", (bool?)IsValid);
        builder.AddComponentParameter(3, "AdditionalClasses", "text-uppercase");
        builder.AddComponentParameter(4, "PlaceHolder", "project number");
        builder.AddComponentParameter(5, "Title", "project number (AAABB0000)");
        builder.AddComponentParameter(6, "DisplayMember", typeof(Project).GetProperty(nameof(Project.ProjectNumber)));
        builder.AddComponentParameter(7, "SelectedItem", SelectedProject);
        builder.AddComponentParameter(8, "SelectedItemChanged",
            EventCallback.Factory.Create<Project>(this, value => { SelectedProject = value; }));
        builder.AddComponentParameter(9, "ItemTemplate", (RenderFragment<Project>)(project => itemBuilder =>
        {
            itemBuilder.OpenElement(10, "table");
            itemBuilder.OpenElement(11, "tr");

            itemBuilder.OpenElement(12, "td");
            itemBuilder.AddAttribute(13, "style", "width: 2rem;");
            itemBuilder.OpenElement(14, "div");
            itemBuilder.AddAttribute(15, "class", "fw-bold");
            itemBuilder.AddContent(16, project.ProjectNumber);
            itemBuilder.CloseElement();
            itemBuilder.CloseElement();

            itemBuilder.AddMarkupContent(17, "<td class=\"px-1\">-</td>");

            itemBuilder.OpenElement(18, "td");
            itemBuilder.OpenElement(19, "div");
            itemBuilder.AddContent(20, project.Name);
            itemBuilder.CloseElement();
            itemBuilder.CloseElement();

            itemBuilder.OpenElement(21, "td");
            if (project.Status == "I")
                itemBuilder.AddMarkupContent(22, "<div class=\"ms-4 text-warning fs-small\">(inactive)</div>");
            itemBuilder.CloseElement();

            itemBuilder.CloseElement();
            itemBuilder.CloseElement();
        }));
        builder.AddComponentParameter(24, "Disabled", Disabled);
        builder.AddComponentReferenceCapture(23, value => m_DropDown = (InputDropDown<Project>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Event that fires when the project is selected.
    /// </summary>
    [Parameter]
    public EventCallback<Project> OnProjectSelected { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the item is valid.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
    /// </value>
    [Parameter]
    public bool IsValid { get; set; }

    /// <summary>
    /// Gets or sets the selected project.
    /// Combine with the <see cref="SelectedProjectChanged"/> parameter to enable two-way binding of the select project.
    /// </summary>
    [Parameter]
    public Project SelectedProject
    {
        get => m_SelectedProject;
        set
        {
            if (m_SelectedProject == value)
                return;

            m_SelectedProject = value;
            IsValid = m_SelectedProject is not null;
            if (IsValid)
                SelectedProjectNumber = m_SelectedProject.ProjectNumber;

            _ = SelectedProjectChanged.InvokeAsync(value);
            _ = OnProjectSelected.InvokeAsync(value);

            StateHasChanged();
        }
    }

    /// <summary>
    /// Gets or sets the event callback for the selected project changed.
    /// </summary>
    [Parameter]
    public EventCallback<Project> SelectedProjectChanged { get; set; }

    /// <summary>
    /// Gets or sets the selected project number.
    /// Combine with <see cref="SelectedProjectNumberChanged"/> parameter to allow two-way binding.
    /// </summary>
    [Parameter]
    public string SelectedProjectNumber
    {
        get => m_SelectedProjectNumber;
        set
        {
            if (m_SelectedProjectNumber == value)
                return;

            m_SelectedProjectNumber = value;
            _ = SelectedProjectNumberChanged.InvokeAsync(value);

            StateHasChanged();
        }
    }

    /// <summary>
    /// Gets or sets the callback invoked when the selected project number changes.
    /// </summary>
    [Parameter]
    public EventCallback<string> SelectedProjectNumberChanged { get; set; }

    /// <summary>
    /// Determines if the initial should be programmatically set on load.
    /// </summary>
    [Parameter]
    public bool SetFocusOnLoad { get; set; }

    /// <summary>
    /// Determines that the project selector control should be disabled.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>
    /// Determines wether dormant projects should be included in the search.
    /// </summary>
    [Parameter]
    public bool IncludeDormant { get; set; }

    /// <summary>
    /// Invoked when the project selector value changes.
    /// </summary>
    [Parameter]
    public EventCallback<DelayedInputValidationArgs> OnValidate { get; set; }

    /// <inheritdoc/>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
            if (!string.IsNullOrWhiteSpace(SelectedProjectNumber))
                if (SelectedProjectNumber.Length == 9)
                    if (SelectedProject is null)
                        m_DropDown.SetValue(SelectedProjectNumber);

        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task<Project[]> OnSearchItems(string search)
    {
        var lastSearchResults = m_LastSearchResults;
        if (m_LastSearch == search)
            return lastSearchResults;

        m_LastSearch = search;
        search = search?.ToUpper();

        if (!string.IsNullOrWhiteSpace(search))
        {
            if (await ProjectSrv.IsProjectValid(search, "", IncludeDormant))
            {
                var l_Args = new DelayedInputValidationArgs(search);
                await OnValidate.InvokeAsync(l_Args);
                SelectedProject = l_Args.IsValid ? await ProjectSrv.GetProjectAsync(search) : null;
            }

            lastSearchResults = await ProjectSrv.Search(search, IncludeDormant);
        }
        else
        {
            SelectedProject = null;
            lastSearchResults = await ProjectSrv.Search("", IncludeDormant);
        }

        StateHasChanged();
        return m_LastSearchResults = lastSearchResults;
    }

    private void OnItemSelected(Project project)
    {
        m_DropDown.SetValue(project.ProjectNumber);
        IsValid = true;
        SelectedProject = project;
        StateHasChanged();
    }

    [Inject]
    private ProjectClientService ProjectSrv { get; set; }
}
