/*
 * Plain holder for a template id, project text and name, with no validation or behaviour.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Shared;

public class ReportCreation
{
	public int TemplateId { get; set; }
	public string Project { get; set; }
	public string Name { get; set; }
}
