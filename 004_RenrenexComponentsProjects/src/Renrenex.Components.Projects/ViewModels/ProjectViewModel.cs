/*
 * Shared state for one project's views: the project together with a change event, its tasks, the
 * network folders found by the photo components, and an image width in rem.
 */
using Renrenex.Shared;

namespace Renrenex.Components.Projects.ViewModels
{
    public class ProjectViewModel
    {
        public string ProjectNumber { get; set; }

        private Project m_Project;
        /// <summary>
        /// ProjectChanged fires only when a different reference is assigned, and it passes null as
        /// the event args.
        /// </summary>
        public Project Project { get => m_Project; set { if (m_Project != value) { m_Project = value; ProjectChanged?.Invoke(this, null); } } }
        public IEnumerable<ProjectTask> Tasks { get; set; }


        public NetworkDirectory ProjectFolder { get; set; }
        public IEnumerable<NetworkDirectory> SitePhotoFolders { get; set; } = new NetworkDirectory[] { };
        public NetworkDirectory Site360PhotoFolder { get; set; }


        public double ImageWidthREM { get; set; } = 20D;


        public event EventHandler ProjectChanged;
    }
}
