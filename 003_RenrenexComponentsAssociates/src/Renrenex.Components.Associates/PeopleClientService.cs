/*
 * Supplies associate rows to an interactive table by reading people from Microsoft Graph and
 * mapping each Graph User or Person into an Associate. PageValues either runs a one-shot free-text
 * people search, or starts a Graph page iterator over the signed-in user's people list, optionally
 * filtered by a WDA number. The iterator, the row list and the counter are shared state: the first
 * call creates the iterator, later calls resume it for the next batch, and FlushPaged discards all
 * three so the next call starts over.
 */
using Microsoft.AspNetCore.Components;
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;
using Microsoft.Graph;
using Renrenex.Components.MSGraph;
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Net.Http.Json;

namespace Renrenex.Components.Associates
{
	public class PeopleClientService : InteractiveTableClientService<Associate>
	{
		public PeopleClientService(HttpClient httpClient, ILogger<AssociateClientService> logger, GraphServiceClient graphClient) : base(httpClient, logger)
		{
			m_GraphClient = graphClient;
		}

		/// <summary>
		/// Returns null for a null user; Fullname joins given name and surname with a space, so a
		/// missing part leaves a leading or trailing space.
		/// </summary>
		private Associate? BuildAssociate(User? user)
		{
			Associate? l_Response = null;
			if (user != null)
			{
				l_Response = new Associate
				{
					Department = user.Department,
					DepartmentName = user.OnPremisesExtensionAttributes?.ExtensionAttribute2,
					EmailSignature = user.OnPremisesExtensionAttributes?.ExtensionAttribute1,
					Email = user.Mail,
					FirstName = user.GivenName,
					Fullname = user.GivenName + " " + user.Surname,
					LastName = user.Surname,
					Location = user.OfficeLocation,
					Mobile = user.MobilePhone,
					Title = user.JobTitle,
					WorkPhone = user.BusinessPhones?.FirstOrDefault(),
					WDNumber = user.OnPremisesSamAccountName,
					UserID = user.Id,
					Extension = "",
					Supervisor = ""
				};
			}

			return l_Response;
		}

		/// <summary>
		/// Email is the first scored address and phones are chosen by type, so a person with no
		/// mobile number gets a null Mobile.
		/// </summary>
		private Associate? BuildAssociate(Person? user)
		{
			Associate? l_Response = null;
			if (user != null)
			{
				l_Response = new Associate
				{
					Department = user.Department,
					Email = user.ScoredEmailAddresses.FirstOrDefault()?.Address,
					FirstName = user.GivenName,
					Fullname = user.GivenName + " " + user.Surname,
					LastName = user.Surname,
					Location = user.OfficeLocation,
					Mobile = user.Phones.FirstOrDefault(fun => fun.Type == PhoneType.Mobile)?.Number,
					Title = user.JobTitle,
					WorkPhone = user.Phones.FirstOrDefault(fun => fun.Type == PhoneType.Business)?.Number,
					UserID = user.Id,
					Extension = "",
					Supervisor = ""
				};
			}

			return l_Response;
		}

		/// <summary>
		/// With the iterator cleared, the next PageValues call builds a fresh query instead of
		/// resuming.
		/// </summary>
		public override void FlushPaged()
		{
			m_PageIterator = null!;
			m_Count = 0;
			m_PagedAssociateList.Clear();
		}

		public override async Task<Associate[]?> PageValues(InteractiveTableQuery? query, int? page = default, int limit = 25, string? state = default)
		{
			if (m_PageIterator == null)
			{
				m_Count = 0;

				// Only the first where clause is used; any others are ignored.
				var Search = query?.WhereClauses?.Select(fun => new { fun.Property, fun.Filter }).FirstOrDefault();

				// A filter on any property other than WDNumber returns search results directly
				// without creating an iterator, so the next call searches again.
				if (Search != null && !string.IsNullOrWhiteSpace(Search.Filter) && Search.Property != "WDNumber")
				{
					Associate[]? SearchResult = await this.Search(Search.Filter);
					return SearchResult;
				}

				string? WDNumberFilter = "";

				// Both "wda1010" and "1010" reduce to "1010", which is then searched as "WDA1010"
				// in quotes.
				if (Search != null && !string.IsNullOrWhiteSpace(Search.Filter) && Search.Property == "WDNumber")
					WDNumberFilter = Search.Filter.Replace("wda", "", StringComparison.CurrentCultureIgnoreCase);

				var queryoptions = m_GraphClient.Me.People.Request(string.IsNullOrEmpty(WDNumberFilter) ? null : new[] { new QueryOption("$search", $"\"WDA{WDNumberFilter}\"") }).Top(limit);
				var userListPage = await queryoptions.GetAsync();

				// The callback pauses iteration once limit rows are collected: with limit 25, the
				// 25th add makes ++m_Count equal 25, which is not below 25, so it returns false.
				m_PageIterator = PageIterator<Person>.CreatePageIterator(m_GraphClient, userListPage, (user) =>
				{
					m_PagedAssociateList.Add(BuildAssociate(user)!);
					if (++m_Count < limit)
						return true;

					return false;
				});

				await m_PageIterator.IterateAsync();
			}
			else
			{
				if (m_PageIterator.State != PagingState.Complete)
				{
					// The list is cleared before resuming so that only the next batch is returned.
					m_Count = 0;
					m_PagedAssociateList.Clear();
					await m_PageIterator.ResumeAsync();
				}
				else
					if (m_PagedAssociateList.Count > 0)
				{
					// Once iteration is complete, clearing the list makes the call return an empty
					// array.
					m_Count = 0;
					m_PagedAssociateList.Clear();
				}
			}

			return m_PagedAssociateList.ToArray();

		}

		#region Cached Associates
		/// <summary>
		/// Pairs an associate with the UTC time it was wrapped.
		/// </summary>
		private class CachedAssociate
		{
			public CachedAssociate(Associate associate)
			{
				Cached = DateTime.UtcNow;
				Associate = associate;
			}

			public DateTime Cached { get; }
			public Associate Associate { get; }
		}
		#endregion

		private GraphServiceClient m_GraphClient;
		private PageIterator<Person> m_PageIterator = null!;
		private List<Associate> m_PagedAssociateList = new List<Associate>();
		private int m_Count = 0;

		/// <summary>
		/// Sends the term unencoded as $search with the Graph bearer token and ConsistencyLevel
		/// eventual; a non-success status is logged and yields null.
		/// </summary>
		private async Task<Renrenex.Shared.Associate[]?> Search(string search)
		{
			// https://graph.microsoft.com/v1.0/me/people/?$search="WDA1010"
			HttpClient m_HttpClient = new HttpClient();

			m_HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GraphClientExtensions.Token?.Value);
			m_HttpClient.DefaultRequestHeaders.Add("ConsistencyLevel", "eventual");

			var l_RawResponce = await m_HttpClient.GetAsync(GraphClientExtensions.BaseUrl + "/me/people/?$search=" + search);

			if (!l_RawResponce.IsSuccessStatusCode)
			{
				var l_ResponceText = await l_RawResponce.Content.ReadAsStringAsync();
				Console.WriteLine($"Failed to add activity: [{l_RawResponce.StatusCode}] {l_ResponceText}");
				return null;
			}
			else
			{
				var l_ResponceText = await l_RawResponce.Content.ReadAsStringAsync();

				string l_DataStartSearch = "\"value\":[";

				// The array is cut out by text, from just after "value":[ through the last ] in
				// the body, and a [ is prepended to restore a complete JSON array.
				int l_DataStartIndex = l_ResponceText.IndexOf(l_DataStartSearch) + l_DataStartSearch.Length;
				int l_DataEndIndex = l_ResponceText.LastIndexOf("]");

				string l_Json = "[" + l_ResponceText.Substring(l_DataStartIndex, l_DataEndIndex - l_DataStartIndex + 1);

				var l_Associates = JsonSerializer.Deserialize<Microsoft.Graph.Person[]?>(l_Json);

				return l_Associates?.Select(fun => BuildAssociate(fun)).ToArray();
			}
		}

	}
}
