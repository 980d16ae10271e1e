/*
 * A stored record pairing a report with a user name.
 */
using Renrenex.Shared;
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

internal class RecentReports : DbDocument
{
	public Report Report { get; set; }
	public string UserName { get; set; }
}
