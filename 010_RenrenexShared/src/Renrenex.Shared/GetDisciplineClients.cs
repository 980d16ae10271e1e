/*
 * A fixed, static list of seven disciplines with their Ids, names and abbreviations.
 */
using System.Collections.Generic;

namespace Renrenex.Shared
{
    public class DisciplineClientService
    {
        /// <summary>
        /// The list is not in Id order; Ids 1 through 7 each appear once. Description is never set,
        /// so it is null for every entry. The list is created once and shared by all callers.
        /// </summary>
        public static IEnumerable<Discipline> Disciplines { get; } = new Discipline[]
        {
            new Discipline{Id = 1, Name="architecture", Abbreviation="arch" }
            ,
            new Discipline{Id = 5, Name="civil", Abbreviation="civil" }
            ,
            new Discipline{Id = 4, Name="electrical", Abbreviation="elect" }
            ,
            new Discipline{Id = 2, Name="structural", Abbreviation="struct" }
            ,
            new Discipline{Id = 3, Name="mechanical", Abbreviation="mech" }
            ,
            new Discipline{Id = 6, Name="landscape architecture", Abbreviation="land" }
            ,
            new Discipline{Id = 7, Name="fire protection", Abbreviation="fire" }

        };



    }
}
