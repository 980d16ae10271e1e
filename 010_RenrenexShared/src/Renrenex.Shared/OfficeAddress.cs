/*
 * Office address entity whose properties bind to explicitly named oa-prefixed columns; nullable
 * strings mark the optional fields, while Name, City, State and Zip are declared non-nullable.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Renrenex.Shared
{
    public class OfficeAddress
    {
        [Column("oaId")]
        public int Id { get; set; }

        [Column("oaName")]
        public string Name { get; set; }

        [Column("oaAltName")]
        public string? AltName { get; set; }

        [Column("oaAddress1")]
        public string? Address1 { get; set; }

        [Column("oaAddress2")]
        public string? Address2 { get; set; }

        [Column("oaAddress3")]
        public string? Address3 { get; set; }

        [Column("oaCity")]
        public string City { get; set; }

        [Column("oaState")]
        public string State { get; set; }

        [Column("oaZip")]
        public string Zip { get; set; }

        [Column("oaPhoneNum")]
        public string? Phone { get; set; }

        [Column("oaFaxNum")]
        public string? Fax { get; set; }

        /// <summary>
        /// IsActive has no Column attribute, so it maps under its own property name rather than an
        /// oa-prefixed column.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
