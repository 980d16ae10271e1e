/*
 * A plain discipline record with an Id, name, abbreviation and description.
 */
using Renrenex.Shared;

namespace Renrenex.Shared
{
    public class Discipline
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public string Description { get; set; }


    }
}
