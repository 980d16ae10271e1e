/*
 * Creates the first SQL Server schema for RenrenexDbContext when EF Core applies this migration:
 * eleven tables, their primary and foreign keys, and eleven indexes on foreign-key columns. Up
 * adds the CreateTable calls in dependency order, so each table exists before any table whose
 * foreign key points at it, and adds the indexes only after every table exists. Seven tables are
 * system-versioned temporal tables: SQL Server fills their ValidFrom/ValidTo period columns and
 * copies replaced rows into a matching history table. Foreign keys either cascade deletes or,
 * where no action is given, use NO ACTION, which blocks deleting a principal row that still has
 * dependents.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Renrenex.Shared.DbAccess.Migrations
{
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20211028071807_Initial-Schema")]
    public partial class InitialSchema : Migration
    {
        /// <summary>
        /// Operations run in the order they are added to migrationBuilder, which is why a principal
        /// table is always created above the tables that reference it. After Up succeeds, EF Core
        /// records this migration's id in its migrations history table, so Up is not run again on a
        /// database that already has it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // AppEvents has no foreign keys and no temporal versioning, so an update overwrites a
            // row in place and keeps no history. Identity "1, 1" is SQL Server IDENTITY(1,1): the
            // first inserted row gets Id 1, the next gets 2, and so on, so inserts must not supply
            // Id. CreatedBy is required, while Event and Message may be null.
            migrationBuilder.CreateTable(
                name: "AppEvents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Event = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // No clustering option is given, so SQL Server makes this primary key a
                    // clustered index, as it does for every primary key in this migration.
                    table.PrimaryKey("PK_AppEvents", x => x.Id);
                });

            // ClientLogos is temporal and has no relations. The annotations after its constraints
            // turn on system versioning with ClientLogosHistory as the history table and
            // ValidFrom/ValidTo as the period. On insert, SQL Server sets ValidFrom to the
            // transaction time and ValidTo to the largest datetime2 value. On update or delete, it
            // copies the old row into ClientLogosHistory with ValidTo set to that transaction's
            // time. Application code therefore does not write these two columns. ClientCode and
            // ConceptCode are nvarchar(max), which SQL Server cannot use as index key columns.
            migrationBuilder.CreateTable(
                name: "ClientLogos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ClientCode = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ConceptCode = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FileName = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientLogos", x => x.Id);
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // This table forms a self-referencing tree: ParentId holds another folder's Id and is
            // nullable, so a row with a null ParentId is a top-level folder. It is created before
            // Entitlements because Entitlements.FolderId references it. It is not temporal, so
            // changes keep no history. FullPath is stored as its own column, and nothing in the
            // schema keeps it in step with the ParentId chain.
            migrationBuilder.CreateTable(
                name: "EntitlementFolders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ParentId = table.Column<int>(type: "int", nullable: true),
                    ClientCode = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ConceptCode = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FullPath = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ProjectNumber = table.Column<string>(type: "nvarchar(max)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EntitlementFolders", x => x.Id);
                    // No onDelete is given, so the constraint uses NO ACTION: deleting a folder
                    // that still has child folders fails instead of removing the subtree. SQL
                    // Server rejects ON DELETE CASCADE on a self-reference like this because it
                    // forms a cascade cycle. Example: if folder 1 is the parent of folder 2,
                    // deleting folder 1 is refused until folder 2 is deleted or given another
                    // parent.
                    table.ForeignKey(
                        name: "FK_EntitlementFolders_EntitlementFolders_ParentId",
                        column: x => x.ParentId,
                        principalTable: "EntitlementFolders",
                        principalColumn: "Id");
                });

            // Templates is created before Reports and Sections, both of which reference it. Name
            // is nvarchar(50), so SQL Server rejects longer values with a truncation error.
            // Description passes maxLength 50000 but gives nvarchar(max) as its explicit store
            // type. Because nvarchar(n) cannot go above 4000, the database applies only the
            // nvarchar(max) size. The three bit columns are non-nullable, so every insert sets
            // each of them. Replaced rows go to TemplatesHistory.
            migrationBuilder.CreateTable(
                name: "Templates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", maxLength: 50000, nullable: false),
                    IncludeCoverSheet = table.Column<bool>(type: "bit", nullable: false),
                    IncludeExecutiveSummary = table.Column<bool>(type: "bit", nullable: false),
                    IsPublished = table.Column<bool>(type: "bit", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Templates", x => x.Id);
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "TemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // FolderId is non-nullable, so every entitlement must name an existing
            // EntitlementFolders row when it is inserted. Like its folder table, Entitlements is
            // not temporal, and ClientCode, ConceptCode and ProjectNumber are unbounded
            // nvarchar(max) columns.
            migrationBuilder.CreateTable(
                name: "Entitlements",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    FolderId = table.Column<int>(type: "int", nullable: false),
                    ClientCode = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ConceptCode = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FileName = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ProjectNumber = table.Column<string>(type: "nvarchar(max)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Entitlements", x => x.Id);
                    // Deleting a folder cascades to all entitlements with that FolderId. Because
                    // the folder self-reference uses NO ACTION, a folder delete succeeds only when
                    // the folder has no child folders, and it then removes that folder's
                    // entitlements with it.
                    table.ForeignKey(
                        name: "FK_Entitlements_EntitlementFolders_FolderId",
                        column: x => x.FolderId,
                        principalTable: "EntitlementFolders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProjectNumber is capped at 9 characters and Name at 250; the other strings are
            // nvarchar(max). TemplateId is nullable, so a report may exist without a template.
            // Status, SortOrder and Version are plain int columns with no check constraint, so the
            // database accepts any int. LastTemplateSync is non-nullable and has no default here,
            // so every insert must supply it. Reports is created before ReportClientLogos,
            // Sections and FileAttachments, which all reference it.
            migrationBuilder.CreateTable(
                name: "Reports",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectNumber = table.Column<string>(type: "nvarchar(9)", maxLength: 9, nullable: false),
                    TemplateId = table.Column<int>(type: "int", nullable: true),
                    Client = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Concept = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ExecutiveSummary = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LastTemplateSync = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(250)", maxLength: 250, nullable: false),
                    Published = table.Column<DateTime>(type: "datetime2", nullable: true),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true),
                    Version = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Reports", x => x.Id);
                    // NO ACTION: a template cannot be deleted while any report still references
                    // it, and the delete fails rather than setting TemplateId to null. Example:
                    // report 5 with TemplateId 2 blocks deleting template 2 until report 5 is
                    // changed or removed.
                    table.ForeignKey(
                        name: "FK_Reports_Templates_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Templates",
                        principalColumn: "Id");
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ReportsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // ReportClientLogos allows one logo row per report, enforced by the unique index on
            // ReportId near the end of Up. ReportId is non-nullable, so every logo belongs to a
            // report. FileName and MIME may be null. Replaced rows go to ReportClientLogosHistory.
            migrationBuilder.CreateTable(
                name: "ReportClientLogos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FileName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    MIME = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ReportId = table.Column<int>(type: "int", nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReportClientLogos", x => x.Id);
                    // Deleting a report cascades to its logo row. Because this table is temporal,
                    // the removed row can still be read from ReportClientLogosHistory.
                    table.ForeignKey(
                        name: "FK_ReportClientLogos_Reports_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Reports",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ReportClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // ReportId and TemplateId are both nullable, and no check constraint relates them, so
            // the schema accepts a section linked to a report, a template, both or neither.
            // OriginalSectionId is a non-null int with no foreign key, so the database never
            // checks that it names an existing section. SectionType and SortOrder are plain ints
            // with no range check.
            migrationBuilder.CreateTable(
                name: "Sections",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ReportId = table.Column<int>(type: "int", nullable: true),
                    TemplateId = table.Column<int>(type: "int", nullable: true),
                    Comments = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ExecutiveSummary = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    OriginalSectionId = table.Column<int>(type: "int", nullable: false),
                    SectionType = table.Column<int>(type: "int", nullable: false),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Sections", x => x.Id);
                    // NO ACTION toward Reports: a report that still has sections cannot be deleted
                    // until those sections are removed or their ReportId is set to null. Only the
                    // template link below cascades.
                    table.ForeignKey(
                        name: "FK_Sections_Reports_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Reports",
                        principalColumn: "Id");
                    // Deleting a template cascades to the sections that reference it, then through
                    // FK_Questions_Sections_SectionId to their questions, then to those questions'
                    // choices. Example: deleting template 3 removes every section with TemplateId
                    // 3, every question in those sections and all of their choices. The whole
                    // delete fails if any report still has TemplateId 3, or if a FileAttachments
                    // row points at one of those questions, because both of those keys use NO
                    // ACTION.
                    table.ForeignKey(
                        name: "FK_Sections_Templates_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Templates",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // Questions form a tree through ParentId and belong to a section through SectionId;
            // both are nullable. Inquiry is required. AllowNotApplicable, NotApplicable,
            // IsRequired and IncludeInExecutiveSummary are non-nullable bits, so every insert sets
            // each one. OriginalQuestionId has no foreign key and is not checked against any row.
            // Type and SortOrder are unconstrained ints.
            migrationBuilder.CreateTable(
                name: "Questions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ParentId = table.Column<int>(type: "int", nullable: true),
                    SectionId = table.Column<int>(type: "int", nullable: true),
                    AllowNotApplicable = table.Column<bool>(type: "bit", nullable: false),
                    Comments = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IncludeInExecutiveSummary = table.Column<bool>(type: "bit", nullable: false),
                    Inquiry = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    IsRequired = table.Column<bool>(type: "bit", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    NotApplicable = table.Column<bool>(type: "bit", nullable: false),
                    OriginalQuestionId = table.Column<int>(type: "int", nullable: false),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Questions", x => x.Id);
                    // This self-reference uses NO ACTION, as EntitlementFolders does: a question
                    // with child questions cannot be deleted by itself. A cascade from a section
                    // delete also fails if it would remove a parent question whose child is
                    // outside the set being deleted, for example a child question that sits in
                    // another section.
                    table.ForeignKey(
                        name: "FK_Questions_Questions_ParentId",
                        column: x => x.ParentId,
                        principalTable: "Questions",
                        principalColumn: "Id");
                    // Deleting a section cascades to its questions and, through
                    // FK_QuestionChoices_Questions_QuestionId, to their choices.
                    table.ForeignKey(
                        name: "FK_Questions_Sections_SectionId",
                        column: x => x.SectionId,
                        principalTable: "Sections",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // FileAttachments is not temporal, unlike the question and report tables it points at,
            // so changes to attachments keep no history. QuestionId and ReportId are both
            // nullable, and no rule relates them. Size is bigint, so values above int's
            // 2,147,483,647 limit fit. NumberOfPages and Status are non-nullable ints, and
            // IsHidden is a required bit.
            migrationBuilder.CreateTable(
                name: "FileAttachments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    QuestionId = table.Column<int>(type: "int", nullable: true),
                    ReportId = table.Column<int>(type: "int", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Extention = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsHidden = table.Column<bool>(type: "bit", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    NumberOfPages = table.Column<int>(type: "int", nullable: false),
                    Path = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SafeFileName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Size = table.Column<long>(type: "bigint", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileAttachments", x => x.Id);
                    // NO ACTION toward Questions: a question with attachments cannot be deleted.
                    // This also stops any cascade from a section or template delete that would
                    // reach that question.
                    table.ForeignKey(
                        name: "FK_FileAttachments_Questions_QuestionId",
                        column: x => x.QuestionId,
                        principalTable: "Questions",
                        principalColumn: "Id");
                    // NO ACTION toward Reports as well: before a report can be deleted, its
                    // attachments must be removed or detached by setting ReportId to null.
                    table.ForeignKey(
                        name: "FK_FileAttachments_Reports_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Reports",
                        principalColumn: "Id");
                });

            // QuestionChoices is created last because it references Questions. QuestionId is
            // nullable, so a choice row may exist without a question. OriginalChoiceId has no
            // foreign key and is not checked. Answer, Choice and Property are optional
            // nvarchar(max) columns. Replaced rows go to QuestionChoicesHistory.
            migrationBuilder.CreateTable(
                name: "QuestionChoices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    QuestionId = table.Column<int>(type: "int", nullable: true),
                    Answer = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Choice = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    OriginalChoiceId = table.Column<int>(type: "int", nullable: false),
                    Property = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_QuestionChoices", x => x.Id);
                    // Deleting a question cascades to its choices. This is the last link in the
                    // cascade chain that runs from Templates to Sections, Questions and
                    // QuestionChoices.
                    table.ForeignKey(
                        name: "FK_QuestionChoices_Questions_QuestionId",
                        column: x => x.QuestionId,
                        principalTable: "Questions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionChoicesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // The indexes come after every table, so each table and column they name already
            // exists. SQL Server does not index foreign-key columns by itself. These indexes let
            // joins, and the checks run when a principal row is deleted (cascade or NO ACTION),
            // find dependent rows without scanning the whole table. Unless marked unique, an index
            // allows many rows to share a value, and rows with a null key are indexed as well.
            migrationBuilder.CreateIndex(
                name: "IX_EntitlementFolders_ParentId",
                table: "EntitlementFolders",
                column: "ParentId");

            // This index supports the cascade from EntitlementFolders: a folder delete looks up
            // the matching entitlements by FolderId through it.
            migrationBuilder.CreateIndex(
                name: "IX_Entitlements_FolderId",
                table: "Entitlements",
                column: "FolderId");

            // The NO ACTION check on a question delete looks up attachments through this index.
            migrationBuilder.CreateIndex(
                name: "IX_FileAttachments_QuestionId",
                table: "FileAttachments",
                column: "QuestionId");

            // A report delete checks for attachments through this index before it is allowed to
            // proceed.
            migrationBuilder.CreateIndex(
                name: "IX_FileAttachments_ReportId",
                table: "FileAttachments",
                column: "ReportId");

            // This index serves the cascade from Questions into QuestionChoices.
            migrationBuilder.CreateIndex(
                name: "IX_QuestionChoices_QuestionId",
                table: "QuestionChoices",
                column: "QuestionId");

            // Child questions of a given parent are found through this index, including by the NO
            // ACTION self-reference check.
            migrationBuilder.CreateIndex(
                name: "IX_Questions_ParentId",
                table: "Questions",
                column: "ParentId");

            // This index is used when a section delete cascades into Questions.
            migrationBuilder.CreateIndex(
                name: "IX_Questions_SectionId",
                table: "Questions",
                column: "SectionId");

            // unique: true ties ReportId one-to-one with Reports: inserting a second logo row for
            // the same report fails with a duplicate key error. ReportId is non-nullable, so SQL
            // Server's rule of one NULL per unique index never comes into play here.
            migrationBuilder.CreateIndex(
                name: "IX_ReportClientLogos_ReportId",
                table: "ReportClientLogos",
                column: "ReportId",
                unique: true);

            // The NO ACTION check run when a template is deleted finds the reports that still
            // reference it through this non-unique index.
            migrationBuilder.CreateIndex(
                name: "IX_Reports_TemplateId",
                table: "Reports",
                column: "TemplateId");

            // This index backs the NO ACTION check on report deletes, which refuses a delete while
            // sections still carry that ReportId.
            migrationBuilder.CreateIndex(
                name: "IX_Sections_ReportId",
                table: "Sections",
                column: "ReportId");

            // This is the last step of Up. The non-unique TemplateId index serves the cascade from
            // Templates into Sections.
            migrationBuilder.CreateIndex(
                name: "IX_Sections_TemplateId",
                table: "Sections",
                column: "TemplateId");
        }
    }
}
