/*
 * A questionnaire template entity with approvers, sections, forms and user history collections,
 * plus publishing and report-layout settings. Most scalar settings go through GetProperty and
 * SetProperty and carry [AutoUpdate]. Version and Published are plain auto-properties. Several
 * members are kept out of JSON or out of the database by attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Shared
{
    
    public class FormTemplate : DbDocument
        , IApprovalQuestionnaire
    {
        /// <summary>
        /// Starts as an empty list, so callers can add approvers to a new template without a null
        /// check.
        /// </summary>
        public ICollection<Associate> Approvers { get; set; } = new List<Associate>();

        /// <summary>
        /// Forwards directly to the base property and adds no behavior of its own.
        /// </summary>
        public override DateTime Modified { get => base.Modified; set => base.Modified = value; }

        /// <summary>
        /// Sections and Forms are left out of JSON, so a serialized template carries neither
        /// collection.
        /// </summary>
        [JsonIgnore]
        public SortableList<Section> Sections { get; set; } = new SortableList<Section>();

        [JsonIgnore]
        public SortableList<Form> Forms { get; set; } = new SortableList<Form>();
        /// <summary>
        /// Unlike Sections and Forms, this collection has no [JsonIgnore] and is included in JSON.
        /// </summary>
        public List<UserHistory> UserHistories { get; set; } = new List<UserHistory>();

        /// <summary>
        /// Must be unique and between 3 and 50 characters; a 2-character name such as "QA" fails
        /// validation.
        /// </summary>
        [ITFilterable]
        [Required()]
        [Unique(ErrorMessage = "{property} must be unique")]
        [StringLength(50, MinimumLength = 3, ErrorMessage = "{property} must have min length of 3 and max Length of 50")]
        [AutoUpdate]
        public string Name
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Must be at least 5 characters long, with an upper limit of 50000.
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

        /// <summary>
        /// IsPublished carries no [AutoUpdate], unlike the report-layout flags above it.
        /// </summary>
        public bool IsPublished
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }
        /// <summary>
        /// A plain auto-property that does not go through SetProperty, unlike the members around
        /// it.
        /// </summary>
        public int Version { get; set; }
        [AutoUpdate]
        public QuestionnaireStatus Status
        {
            get { return GetProperty<QuestionnaireStatus>(); }
            set { SetProperty(value); }
        }
        /// <summary>
        /// Nullable and a plain auto-property, so it stays null until code sets it.
        /// </summary>
        public DateTime? Published { get; set; }
        [AutoUpdate]
        public string Recipients
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [AutoUpdate]
        public bool ApprovalRequired
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Neither stored in the database nor serialized, so it exists only in memory for the
        /// lifetime of the instance.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public List<QuestionAttachment> Attachments { get; set; } = new List<QuestionAttachment>();

        /// <summary>
        /// Held through SetProperty with no time check, unlike the debounced IsSelected in
        /// ContactOriginal. It is not stored and not serialized.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public bool IsSelected
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        public bool IsExternal
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// No validation attributes, so any string or null is accepted, whatever IsExternal is set
        /// to.
        /// </summary>
        public string ExternalAddress
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }




    }
}
