/*
 * Fetches projects, project tasks and condensed project lists from the server over HTTP and caches
 * them in memory. Single projects go into a static list shared by every instance. Condensed
 * projects are kept in a static field. Tasks are kept per instance, one list per project number.
 * Fetches wait on a semaphore from SemaphoreNextInLine under a key and release it afterwards. The
 * channel methods look up a project's name and build a system channel name from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;

using Math = System.Math;

using Microsoft.Extensions.Logging;

using TG.Blazor.IndexedDB;
using Renrenex.Components.Channels.Shared;

namespace Renrenex.Components.Projects.Services;

public class ProjectClientService : InteractiveTableClientService<Project> {
	/// <summary>
	/// Static, so every instance's GetCondensedProjects call waits under this same key.
	/// </summary>
	private static Guid m_SessionGuid = Guid.NewGuid();
	private HttpClient m_HttpClient;

	// cache loaded stuff in memory
	private static List<Project> m_CachedProjects = new();

	private IndexedDBManager m_IndexedDb;

	private int m_Values_Page;
	private bool m_Values_Exhausted;

	public ProjectClientService(HttpClient httpClient, ILogger<ProjectClientService> logger, IndexedDBManager indexedDb) : base(httpClient, logger) {
		m_HttpClient = httpClient;
		m_IndexedDb = indexedDb;
	}

	public async Task<IEnumerable<ProjectCondensed>> GetCondensedProjects() {
		SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(m_SessionGuid);

		try {
			// A null or empty result counts as not loaded, so an empty server answer is fetched
			// again on the next call.
			if (m_CondensedProjects == null || m_CondensedProjects.Count() == 0) {
				m_CondensedProjects = await m_HttpClient.GetFromJsonAsync<IEnumerable<ProjectCondensed>>("api/project/getprojectnumbers/");
			}
		} catch (Exception ex) {
			Logger.LogError(ex, "failed to get active projects");
		}

		// Reached even after a failed fetch, because the catch above handles every exception.
		l_MyTurn.Release();

		return m_CondensedProjects;
	}

	private static IEnumerable<ProjectCondensed> m_CondensedProjects;

	public async Task<bool> IsProjectValid(string projectNumber, string taskCode = "", bool includeDormant = true) {
		bool l_Valid = false;

		// An empty taskCode selects the route without a task segment.
		if (String.IsNullOrEmpty(taskCode)) {
			l_Valid = await m_HttpClient.GetFromJsonAsync<bool>($"api/project/isprojectvalid/{projectNumber}/{includeDormant}");
		} else {
			l_Valid = await m_HttpClient.GetFromJsonAsync<bool>($"api/project/isprojectvalid/{projectNumber}/{taskCode}/{includeDormant}");
		}

		return l_Valid;
	}

	public async Task<Project[]> Search(string search = "", bool includeDormant = false) {
		return await SearchCondensed(search, includeDormant);
	}

	public async Task<Project[]> SearchCondensed(string search = "", bool includeDormant = false) {
		// A blank search selects the route without a search segment; otherwise the text is
		// inserted into the path as given.
		if (String.IsNullOrWhiteSpace(search)) {
			return await m_HttpClient.GetFromJsonAsync<Project[]>($"api/project/searchcondensed/{includeDormant}");
		} else {
			return await m_HttpClient.GetFromJsonAsync<Project[]>($"api/project/searchcondensed/{search}/{includeDormant}");
		}
	}

	public Project GetProject(string projectNumber) {
		// Blocks the calling thread until the async lookup completes.
		return GetProjectAsync(projectNumber).GetAwaiter().GetResult();
	}

	public async Task<Project> GetProjectAsync(string projectNumber) {
		if (string.IsNullOrWhiteSpace(projectNumber)) {
			return null;
		}

		Project l_Project = null;

		// A cached project is returned without a request.
		l_Project = m_CachedProjects.FirstOrDefault(fun => fun.ProjectNumber == projectNumber);
		if (l_Project is not null) {
			return l_Project;
		}

		try {
			l_Project = await m_HttpClient.GetFromJsonAsync<Project>($"api/project/{projectNumber}");
			m_CachedProjects.Add(l_Project);

			return l_Project;
		} catch (Exception ex) {
			// Any failure is logged and the method returns null.
			Logger.LogError(ex, "failed to get project {0}", projectNumber);
		}

		return null;
	}

	public async Task<List<Project>> GetProjects(string clientCode, string conceptCode) {

		if (string.IsNullOrWhiteSpace(clientCode)) {
			return null;
		}

		try {
			var l_Projects = await m_HttpClient.GetFromJsonAsync<List<Project>>($"api/project/clientconcept/{clientCode}/{conceptCode}");

			// Loops over a copy so the list can be edited. Projects already cached replace the
			// fetched ones at the same index, and new ones are added to the cache. For example, if
			// the server returns [A, B] and A is cached, the result is [cached A, B] and B is then
			// cached.
			foreach(var l_Project in l_Projects.ToArray()) {
				var l_Inmemory = m_CachedProjects.FirstOrDefault(fun => fun.ProjectNumber == l_Project.ProjectNumber);
				if (l_Inmemory == null) {
					m_CachedProjects.Add(l_Project);
				} else {
					var l_Index = l_Projects.IndexOf(l_Project);
					l_Projects.RemoveAt(l_Index);
					l_Projects.Insert(l_Index, l_Inmemory);
				}
			}

			return l_Projects;
		} catch (Exception ex) {
			Logger.LogError(ex, "failed to get projects for {0}{1}", clientCode, conceptCode);
		}

		return null;
	}

	public async Task<ProjectTask> GetTaskAsync(string projectNumber, string taskNumber) {
		List<ProjectTask> l_Tasks = await LoadTasks(projectNumber);

		// Both sides of this match are uppercased, unlike in GetTasks, which compares the project
		// number exactly.
		return l_Tasks.FirstOrDefault(fun => fun.ProjectNumber == projectNumber.ToUpper() && fun.Number == taskNumber.ToUpper());
	}

	public async Task<ProjectTask[]> GetTasks(string projectNumber) {
		List<ProjectTask> l_Tasks = await LoadTasks(projectNumber);

		return l_Tasks.Where(fun => fun.ProjectNumber == projectNumber).ToArray();
	}

	private Dictionary<int, List<ProjectTask>> m_Tasks = new Dictionary<int, List<ProjectTask>>();

	private async Task<List<ProjectTask>> LoadTasks(string projectNumber) {
		// Callers for the same project number wait under the same hash key.
		SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(projectNumber.GetHashCode());

		try {
			List<ProjectTask> l_Tasks = GetTaskList(projectNumber);
			// A non-empty stored list is reused; an empty one triggers a new request.
			if (l_Tasks.Count > 0) {
				return l_Tasks;
			}

			// Adds the results to the stored list itself, which fills the cache entry for later
			// calls.
			l_Tasks.AddRange(await m_HttpClient.GetFromJsonAsync<ProjectTask[]>($"api/projecttask/{projectNumber}/True/0/50"));

			return l_Tasks;
		} finally {
			l_MyTurn.Release();
		}
	}

	/// <summary>
	/// create list so you don't have to clear it.
	/// </summary>
	private List<ProjectTask> GetTaskList(string projectNumber) {
		if (String.IsNullOrEmpty(projectNumber)) {
			throw new ArgumentException("you must supply a project number");
		}

		// Lists are keyed by hash code, so two project numbers with equal hashes share one list.
		int l_HashCode = projectNumber.GetHashCode();

		List<ProjectTask> l_Tasks;
		if (!m_Tasks.TryGetValue(l_HashCode, out l_Tasks)) {
			// The new empty list is stored before returning, so LoadTasks fills the cached entry
			// in place.
			m_Tasks.Add(l_HashCode, l_Tasks = new());
		}

		return l_Tasks;
	}

	public async Task SendChannelMessage(string projectNumber, string message, IChannelClientService channelService, List<MessageTag> tags, bool tagChannel, string subType) {
		var l_Project = await GetProjectAsync(projectNumber);

		// If the project isn't found, the name part is empty, e.g. "P100-"; the key is
		// "project-P100" either way.
		await channelService.SendSystemMessage($"{projectNumber}-{l_Project?.Name}", "all project communication in one place", $"project-{projectNumber}", message, tags, tagChannel, subType);
	}

	public async Task<Channel> GetChannel(string projectNumber, IChannelClientService channelService) {
		var l_Project = await GetProjectAsync(projectNumber);
		// Uses the same name, description and key as SendChannelMessage, so both refer to the same
		// channel.
		return await channelService.GetSystemChannel($"{projectNumber}-{l_Project?.Name}", "all project communication in one place", $"project-{projectNumber}");
	}

}
