/*
 * Organization record built on DbDocument that implements IOrganization and IAddress; every
 * property reads and writes through the base class's GetProperty and SetProperty instead of a
 * backing field. Validation rests on data annotations: name, category and the street, city, state
 * and zip parts are Required, with length limits on all of those but category.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Shared
{
    public class Organization : DbDocument, IOrganization, IAddress
    {
        [Required]
        [StringLength(2048, MinimumLength =2)]
        public string OrganizationName { get => GetProperty<string>();set => SetProperty(value); }
        /// <summary>
        /// Department has no validation attributes, so it may be left empty.
        /// </summary>
        public string Department { get => GetProperty<string>();set => SetProperty(value); }
        [Required]
        public string Category { get => GetProperty<string>();set => SetProperty(value); }

        [Required]
        [StringLength(2048, MinimumLength = 2)]
        public string Street { get => GetProperty<string>();set => SetProperty(value); }
        public string? Address2 { get => GetProperty<string>();set => SetProperty(value); }
        public string? Address3 { get => GetProperty<string>();set => SetProperty(value); }

        [Required]
        [StringLength(2048, MinimumLength = 2)]
        public string City { get => GetProperty<string>();set => SetProperty(value); }

        [Required]
        [StringLength(2048, MinimumLength = 2)]
        public string State { get => GetProperty<string>();set => SetProperty(value); }

        /// <summary>
        /// Zip must be 5 to 20 characters, so "1234" fails while "12345-6789" (10 characters)
        /// passes.
        /// </summary>
        [Required]
        [StringLength(20, MinimumLength = 5)]
        public string Zip { get => GetProperty<string>();set => SetProperty(value); }

        public string? OrganizationPhone { get => GetProperty<string>();set => SetProperty(value); }
        public string? OrganizationPhoneExtention { get => GetProperty<string>();set => SetProperty(value); }

        public string? OrganizationEmail { get => GetProperty<string>();set => SetProperty(value); }

        public string? Notes { get => GetProperty<string>();set => SetProperty(value); }
    }
}
