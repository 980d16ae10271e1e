/*
 * Pairs a labor code with a discipline, linking to it by abbreviation text rather than by Id.
 */
using Renrenex.Shared;

namespace Renrenex.Shared
{
    public class DisciplineLaborCode
    {
        public int Id { get; set; }

        public string LaborCode { get; set; }

        public string DisciplineAbbreviation { get; set; }



    }
}
