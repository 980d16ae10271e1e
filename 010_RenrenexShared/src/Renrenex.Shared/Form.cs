/*
 * Defines the data model of a filled-out form, plus two small id, name and description summaries
 * for forms and templates. Most editable text and flag fields on Form keep their values through
 * the base class's GetProperty and SetProperty calls rather than backing fields, and carry
 * validation, filter and AutoUpdate attributes. The other fields are plain auto-properties.
 * TemplateName and ConversationId are computed from Template and Id, and NotMapped or JsonIgnore
 * keeps some members and child collections out of storage or out of JSON.
 */
using Renrenex.Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Shared
{
    /// <summary>
    /// Light summary of a form that holds only its id, name and description.
    /// </summary>
    public class FormCondensed
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }



    // actual filled out form referecne the FormTemplate
    public class Form : DbDocument, ISortable
        , IApprovalQuestionnaire
    {
        
        /// <summary>
        /// Required and limited to 3 to 250 characters, so a 2-character or a 251-character name
        /// fails validation.
        /// </summary>
        [ITFilterable]
        [Required()]
        [StringLength(250, MinimumLength = 3, ErrorMessage = "{property} must have min length of 3 and max Length of 250")]
        [AutoUpdate]
        public string Name
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Required, with at least 5 and at most 50000 characters.
        /// </summary>
        [ITFilterable]
        [Required()]
        [StringLength(50000, MinimumLength = 5, ErrorMessage = "{property} must have min length of 5")]
        [AutoUpdate]
        public string Description
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public FormTemplate Template { get; set; } // form primary key/ id connected to specific form template 

        public DateTime LastTemplateSync { get; set; }

        [ITFilterable]
        [NotMapped]
        public string TemplateName
        {
            // Falls back to the literal text when no template is loaded or the template has no
            // name, so this value is never null.
            get { return Template?.Name ?? "not found"; }
        }

        [JsonIgnore]
        [NotMapped]
        public string ConversationId
        {
            // Derived only from Id, so the same Id always gives the same text; the int is
            // formatted with ToString, so the text can start with a minus sign.
            get { return StableHash($"renrenex-form-{Id}").ToString(); }
        }

        /// <summary>
        /// FNV-1a over the UTF-16 chars: each char is XORed into the hash, then the hash is
        /// multiplied by the prime, and overflow wraps inside unchecked. Unlike string.GetHashCode,
        /// which .NET randomizes per process, the result is the same on every run.
        /// </summary>
        private static int StableHash(string value)
        {
            unchecked
            {
                // The constant exceeds int.MaxValue, so the cast needs unchecked and wraps to a
                // negative int.
                int hash = (int)2166136261;
                foreach (char c in value)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        [ITFilterable]
        public string Client {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        [ITFilterable]
        public string Concept
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }


        /// <summary>
        /// Excluded from mapping, so it holds only what code assigns; ProjectNumber is the stored
        /// value.
        /// </summary>
        [NotMapped]
        [ForeignKey("ProjectNumber")]
        public Project Project { get; set; }

        /// <summary>
        /// Must be exactly 9 characters long.
        /// </summary>
        [ITFilterable]
        [Required()]
        [StringLength(9, MinimumLength = 9, ErrorMessage = "project number must be a length of 9")]
        [AutoUpdate]
        public string ProjectNumber
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }


        [AutoUpdate]
        public string ExecutiveSummary
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [AutoUpdate]
        public bool IsPublished
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }
        /// <summary>
        /// Starts at 0 and is a plain property, so it is not stored through SetProperty like the
        /// AutoUpdate fields.
        /// </summary>
        public int Version { get; set; } = 0;
        public QuestionnaireStatus Status { get; set; }
        public DateTime? Published { get; set; }
        [AutoUpdate]
        public string Recipients
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        [AutoUpdate]
        public string AdditionalRecipients
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        /// <summary>
        /// Runtime-only flag that is neither stored nor serialized.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public bool IsOfflineAccess { get; set; }


        [AutoUpdate]
        public bool IncludeExecutiveSummary
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        [AutoUpdate]
        public bool IncludeCoverSheet
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        [AutoUpdate]
        public bool IncludeTableOfContents
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }



        public bool ApprovalRequired { get; set; }
        [AutoUpdate]
        public FormsApprovalStatus ApprovalStatus
        {
            get { return GetProperty<FormsApprovalStatus>(); }
            set { SetProperty(value); }
        }
        [AutoUpdate]
        public string ApprovalComments
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        [AutoUpdate]
        public string ApprovedBy
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        [AutoUpdate]
        public DateTime? ApprovedOn
        {
            get { return GetProperty<DateTime?>(); }
            set { SetProperty(value); }
        }



        /// <summary>
        /// Starts as an empty collection, so callers can add to it without a null check, and is
        /// left out of JSON.
        /// </summary>
        [JsonIgnore]
        public SortableList<Section> Sections { get; set; } = new SortableList<Section>();

        [JsonIgnore]
        public List<QuestionAttachment> Attachments { get; set; } = new List<QuestionAttachment>();
        public ICollection<Associate> Approvers { get; set; } = new List<Associate>();



        public int SortOrder { get; set; }

        /// <summary>
        /// A single entry that is not stored, while the UserHistories list is mapped but hidden
        /// from JSON.
        /// </summary>
        [NotMapped]
        public UserHistory UserHistory { get; set; }
        [JsonIgnore]
        public List<UserHistory> UserHistories { get; set; } = new List<UserHistory>();

        [NotMapped]
        public string Url { get; set; }
    }

    public class FormTemplateCondensed
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
