/*
 * Records a logo file name and MIME type against a report id.
 */
namespace Renrenex.Shared
{
	public class ReportClientLogo : DbDocument
	{
		public int ReportId { get; set; }
		public string FileName { get; set; }
		public string MIME { get; set; }
	}
}
