/*
 * Stores team membership for a client, concept and project as client settings by passing every
 * call on to ClientSettingsClientService. Leads and reviewers are roles: they go under the Roles
 * section, with Lead or Reviewer as the group and the discipline abbreviation as the last value.
 * Authorized reviewers use their own section instead, with the discipline abbreviation in the
 * position roles use for the group and null after it. Each method awaits one settings call and
 * returns its result unchanged, and the only state is the injected settings service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

using Renrenex.Shared;

namespace Renrenex.Components.Projects.Services;
public class TeamsClientService {
	/// <summary>
	/// Leads and reviewers share this section and are told apart only by the group value, Lead or
	/// Reviewer.
	/// </summary>
	public const string RolesSection = "Roles";
	public const string RolesSection_Lead = "Lead";
	public const string RolesSection_Reviewer = "Reviewer";

	/// <summary>
	/// Authorized reviewers use this section with no group, so the discipline abbreviation moves
	/// into the group position.
	/// </summary>
	public const string AuthReviewrsSection = "QCAuthReviewer";

	private ClientSettingsClientService m_ClientSettingService;

	public TeamsClientService(ClientSettingsClientService clientSettingService) {
		m_ClientSettingService = clientSettingService;
	}

	/// <summary>
	/// A null discipline sends a null abbreviation; what a null group or abbreviation matches is up
	/// to the settings service.
	/// </summary>
	public async Task<IEnumerable<ClientSetting>> GetRoles(string client, string concept, string project, string group = null, Discipline discipline = null) {
		return await m_ClientSettingService.Get(client, concept, project, RolesSection, group, discipline?.Abbreviation);
	}

	/// <summary>
	/// Unlike GetRoles, discipline is read without a null check, so a null discipline throws before
	/// any settings call; DeleteRole and both authorized-reviewer writers do the same.
	/// </summary>
	public async Task<ClientSetting> AddRole(string wdaNumber, string client, string concept, string project, string group, Discipline discipline) {
		return await m_ClientSettingService.Add(wdaNumber, client, concept, project, RolesSection, group, discipline.Abbreviation);
	}

	public async Task<ClientSetting> DeleteRole(string wdaNumber, string client, string concept, string project, string group, Discipline discipline) {
		return await m_ClientSettingService.Delete(wdaNumber, client, concept, project, RolesSection, group, discipline.Abbreviation);
	}

	public async Task<IEnumerable<ClientSetting>> GetLeads(string client, string concept, string project, Discipline discipline = null) {
		return await GetRoles(client, concept, project, TeamsClientService.RolesSection_Lead, discipline);
	}

	public async Task<ClientSetting> AddLead(string wdaNumber, string client, string concept, string project, Discipline discipline) {
		return await AddRole(wdaNumber, client, concept, project, TeamsClientService.RolesSection_Lead, discipline);
	}

	public async Task<ClientSetting> DeleteLead(string wdaNumber, string client, string concept, string project, Discipline discipline) {
		return await DeleteRole(wdaNumber, client, concept, project, TeamsClientService.RolesSection_Lead, discipline);
	}

	public async Task<IEnumerable<ClientSetting>> GetReviewers(string client, string concept, string project, Discipline discipline = null) {
		return await GetRoles(client, concept, project, RolesSection_Reviewer, discipline);
	}

	public async Task<ClientSetting> AddReviewer(string wdaNumber, string client, string concept, string project, Discipline discipline) {
		return await AddRole(wdaNumber, client, concept, project, RolesSection_Reviewer, discipline);
	}

	public async Task<ClientSetting> DeleteReviewer(string wdaNumber, string client, string concept, string project, Discipline discipline) {
		return await DeleteRole(wdaNumber, client, concept, project, RolesSection_Reviewer, discipline);
	}

	/// <summary>
	/// The abbreviation, or null for a null discipline, is sent in the group position, matching how
	/// AddAuthorizedReviewer stores it.
	/// </summary>
	public async Task<IEnumerable<ClientSetting>> GetAuthorizedReviewers(string client, string concept, string project, Discipline discipline = null) {
		return await m_ClientSettingService.Get(client, concept, project, AuthReviewrsSection, discipline?.Abbreviation);
	}

	public async Task<ClientSetting> AddAuthorizedReviewer(string wdaNumber, string client, string concept, string project, Discipline discipline) {
		return await m_ClientSettingService.Add(wdaNumber, client, concept, project, AuthReviewrsSection, discipline.Abbreviation, null);
	}

	public async Task<ClientSetting> DeleteAuthorizedReviewer(string wdaNumber, string client, string concept, string project, Discipline discipline) {
		return await m_ClientSettingService.Delete(wdaNumber, client, concept, project, AuthReviewrsSection, discipline.Abbreviation, null);
	}

}
