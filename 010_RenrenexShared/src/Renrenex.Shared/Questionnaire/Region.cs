/*
 * A named region; both Abbreviation and Type are marked as keys.
 */
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared
{
	public class Region
	{
		public string Name { get; set; } 
		[Key]
		public string Abbreviation { get; set; } 
		[Key]
		public int Type { get; set; } 
	}
}
