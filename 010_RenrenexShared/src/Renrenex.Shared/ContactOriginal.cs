/*
 * A contact record whose values are read and written through the inherited GetProperty and
 * SetProperty helpers. Validation attributes set the required fields and their lengths. Two
 * members are marked [NotMapped] and are computed or held only in memory: Name, built from the two
 * name parts, and IsSelected, a debounced selection flag kept in private fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Shared
{
    public class ContactOriginal : Observable, ISearchable
    {

        [Key]
        public int ContactID
        {
            get { return GetProperty<int>(); }
            set { SetProperty(value); }
        }

   
        public int AddressID
        {
            get { return GetProperty<int>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// The setter upper-cases the value before storing it, so "abc" is stored as "ABC"; a null
        /// value stays null because of the ?. call. Validation requires exactly 3 characters.
        /// </summary>
        [Required]
        [StringLength(3, MinimumLength = 3, ErrorMessage = "client required")]
        [ITFilterable]
        public string ClientCode
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value?.ToUpper()); }
        }

        /// <summary>
        /// Upper-cased on set in the same way as ClientCode, but validation requires exactly 2
        /// characters.
        /// </summary>
        [Required]
        [StringLength(2, MinimumLength = 2, ErrorMessage = "concept required")]
        [ITFilterable]
        public string ConceptCode
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value?.ToUpper()); }
        }

       
        [Required]
        [StringLength(250, MinimumLength = 1, ErrorMessage = "{property} must be supplied")]
        [ITFilterable]
        public string FirstName
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

       
        [Required]
        [StringLength(250, MinimumLength = 1, ErrorMessage = "{property} must be supplied")]
        [ITFilterable]
        public string LastName
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

       
        public string NickName
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        
        public string Salutation
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }




        /// <summary>
        /// Title is not [Required], and StringLength treats null as valid, so a missing title
        /// passes. A supplied title must be 1 to 50 characters.
        /// </summary>
        [ITFilterable]
        [StringLength(50, MinimumLength = 1, ErrorMessage = "{property} must be supplied")]
        public string Title
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

     
        public string Notes
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        
        [Required]
        [StringLength(250, MinimumLength = 1, ErrorMessage = "{property} must be supplied")]
        [ITFilterable]
        public string Category
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        
        [Required]
        [StringLength(250, MinimumLength = 1, ErrorMessage = "{property} must be supplied")]
        public string Address1
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

       
        public string Address2
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

      
        public string Address3
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

       
        [Required]
        [StringLength(250, MinimumLength = 1, ErrorMessage = "{property} must be supplied")]
        [ITFilterable]
        public string City
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        
        [Required]
        [StringLength(250, MinimumLength = 1, ErrorMessage = "{property} must be supplied")]
        [ITFilterable]
        public string State
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Zip accepts 5 to 11 characters, so both "12345" and a longer form such as "12345-6789"
        /// (10 characters) pass.
        /// </summary>
        [Required]
        [StringLength(11, MinimumLength = 5, ErrorMessage = "{property} must be supplied")]
        [ITFilterable]
        public string Zip
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public string Email
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

       
        public string Phone
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

      
        public string Extension
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        
        public string Mobile
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }


        [ITFilterable]
        public string Company
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

      


        /// <summary>
        /// Read-only and not stored in the database. String concatenation turns a null part into
        /// empty text, so FirstName "Ann" with a null LastName gives "Ann " with a trailing space.
        /// </summary>
        [NotMapped]
        public string Name
        {
            get { return FirstName + " " + LastName; }
        }

        /// <summary>
        /// Backing field for IsSelected. Unlike the other properties, this value is held here and
        /// not passed through SetProperty.
        /// </summary>
        private bool m_IsSelected = false;
        [NotMapped]
        [JsonIgnore]
        public bool IsSelected
        {
            get => m_IsSelected;
            // A change is accepted only if more than 250 ms have passed since the last accepted
            // change; otherwise it is dropped without any error. For example, after a change at
            // t=0, setting the opposite value at t=200 ms leaves the old value in place, while the
            // same set at t=300 ms succeeds. Setting the current value again does nothing and does
            // not restart the timer.
            set
            {

                //prevent multiple fast clicks by insisting only 1 click every 250ms
                if (m_IsSelected != value)
                {
                    var nowUTC = DateTime.UtcNow;
                    if (nowUTC.Subtract(m_LastSelectedChanged).TotalMilliseconds > 250)
                    {
                        m_IsSelected = value;
                        m_LastSelectedChanged = nowUTC;
                    }
                }

               
            }
        }
        /// <summary>
        /// Set to the time of construction, so a selection change within the first 250 ms after the
        /// object is created is ignored.
        /// </summary>
        private DateTime m_LastSelectedChanged = DateTime.UtcNow;




    }
}
