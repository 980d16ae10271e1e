/*
 * Razor component code-behind, gated by the authenticated policy, that takes a project plus
 * display options and keeps an edit-mode flag that re-renders the component when it changes.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Renrenex.Components.Projects.Shared
{
	[Authorize(Policy="authenticated")]
	public partial class ProjectInfo
	{
		[Parameter]
		public Project Project { get; set; }
		[Parameter]
		public bool IncludeLinkIcon { get; set; }
		[Parameter]
		public string ProjectSubPage { get; set; }

		
		private bool m_IsEditMode;

		private bool IsEditMode
		{
			get => m_IsEditMode;
			set
			{
				// Assigning the current value again skips StateHasChanged, which avoids a
				// redundant render.
				if(m_IsEditMode != value)
				{
					m_IsEditMode = value;
					StateHasChanged();
				}
			}
		}

		[Inject]
		private Services.ProjectClientService ProjectSrv { get; set; }
	}
}
