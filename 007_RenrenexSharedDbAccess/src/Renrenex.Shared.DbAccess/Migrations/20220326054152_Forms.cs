/*
 * Moves the SQL Server schema forward to hold forms and form templates, and Down moves it back
 * again. Up creates two system-versioned tables, FormTemplates and Forms, each with its own
 * history table. It then links the existing Sections, FileAttachments and UserHistories tables to
 * them through new nullable columns, indexes and foreign keys. Up also re-creates the
 * Sections-to-Reports foreign key with cascade delete. Down removes these objects in dependency
 * order: foreign keys first, then tables, then indexes, then columns. It restores the
 * Sections-to-Reports key without a delete rule.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    /// <inheritdoc />
    public partial class Forms : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The existing Sections-to-Reports key is dropped here so that it can be added again
            // further down with ReferentialAction.Cascade, because a foreign key's delete rule
            // can't be changed in place.
            migrationBuilder.DropForeignKey(
                name: "FK_Sections_Reports_ReportId",
                table: "Sections");

            // Every column added to an existing table in this migration is nullable, so existing
            // rows get NULL and no default value is needed. A null FormId means the attachment
            // belongs to no form.
            migrationBuilder.AddColumn<int>(
                name: "FormId",
                table: "FileAttachments",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Description",
                table: "Reports",
                type: "nvarchar(max)",
                nullable: true);

            // The temporal annotations tell the SQL Server migration generator that Sections is
            // system-versioned with the history table SectionsHistory. That lets it treat the new
            // column as part of a temporal table rather than a plain one.
            migrationBuilder.AddColumn<int>(
                name: "FormId",
                table: "Sections",
                type: "int",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // A Sections row can point to a Form, a FormTemplate or a Report through separate
            // nullable columns. Nothing in this migration forces exactly one of them to be set.
            migrationBuilder.AddColumn<int>(
                name: "FormTemplateId",
                table: "Sections",
                type: "int",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // UserHistories gains the same pair of optional references as Sections, but without
            // temporal annotations, since this table isn't declared system-versioned here.
            migrationBuilder.AddColumn<int>(
                name: "FormId",
                table: "UserHistories",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "FormTemplateId",
                table: "UserHistories",
                type: "int",
                nullable: true);

            // FormTemplates is created before Forms because Forms holds a foreign key to it. The
            // Identity annotation "1, 1" makes Id start at 1 and increase by 1 for each inserted
            // row.
            migrationBuilder.CreateTable(
                name: "FormTemplates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Approvers = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", maxLength: 50000, nullable: false),
                    IncludeExecutiveSummary = table.Column<bool>(type: "bit", nullable: false),
                    IncludeCoverSheet = table.Column<bool>(type: "bit", nullable: false),
                    IncludeTableOfContents = table.Column<bool>(type: "bit", nullable: false),
                    IsPublished = table.Column<bool>(type: "bit", nullable: false),
                    Version = table.Column<int>(type: "int", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    Published = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Recipients = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ApprovalRequired = table.Column<bool>(type: "bit", nullable: false),
                    IsExternal = table.Column<bool>(type: "bit", nullable: false),
                    ExternalAddress = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // The table-level temporal annotations make FormTemplates system-versioned.
                    // SQL Server fills ValidFrom and ValidTo itself and copies each replaced row
                    // version into FormTemplatesHistory. The null history schema means no schema
                    // is named explicitly.
                    table.PrimaryKey("PK_FormTemplates", x => x.Id);
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // Forms takes its settings such as cover sheet, table of contents, approvers and
            // recipients from a template and adds approval tracking fields. TemplateId is
            // nullable, so a form can exist without a template.
            migrationBuilder.CreateTable(
                name: "Forms",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(250)", maxLength: 250, nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", maxLength: 50000, nullable: false),
                    TemplateId = table.Column<int>(type: "int", nullable: true),
                    LastTemplateSync = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Client = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Concept = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectNumber = table.Column<string>(type: "nvarchar(9)", maxLength: 9, nullable: false),
                    ExecutiveSummary = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsPublished = table.Column<bool>(type: "bit", nullable: false),
                    Version = table.Column<int>(type: "int", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    Published = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Recipients = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AdditionalRecipients = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IncludeExecutiveSummary = table.Column<bool>(type: "bit", nullable: false),
                    IncludeCoverSheet = table.Column<bool>(type: "bit", nullable: false),
                    IncludeTableOfContents = table.Column<bool>(type: "bit", nullable: false),
                    ApprovalRequired = table.Column<bool>(type: "bit", nullable: false),
                    ApprovalStatus = table.Column<int>(type: "int", nullable: false),
                    ApprovalComments = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ApprovedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ApprovedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Approvers = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodStartColumn", true),
                    ValidTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                        .Annotation("SqlServer:TemporalIsPeriodEndColumn", true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Forms", x => x.Id);
                    // No onDelete is given, so the default no-action rule applies. A FormTemplates
                    // row that any form still references can't be deleted until those forms are
                    // cleared or removed.
                    table.ForeignKey(
                        name: "FK_Forms_FormTemplates_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "FormTemplates",
                        principalColumn: "Id");
                })
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // Indexes are created on each new foreign key column so that joins and the referential
            // checks done on parent deletes don't scan the child table.
            migrationBuilder.CreateIndex(
                name: "IX_Forms_TemplateId",
                table: "Forms",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_UserHistories_FormId",
                table: "UserHistories",
                column: "FormId");

            migrationBuilder.CreateIndex(
                name: "IX_UserHistories_FormTemplateId",
                table: "UserHistories",
                column: "FormTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_Sections_FormId",
                table: "Sections",
                column: "FormId");

            migrationBuilder.CreateIndex(
                name: "IX_Sections_FormTemplateId",
                table: "Sections",
                column: "FormTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_FileAttachments_FormId",
                table: "FileAttachments",
                column: "FormId");

            // No onDelete is given, so deleting a form that still has attachments fails rather
            // than removing or orphaning them.
            migrationBuilder.AddForeignKey(
                name: "FK_FileAttachments_Forms_FormId",
                table: "FileAttachments",
                column: "FormId",
                principalTable: "Forms",
                principalColumn: "Id");

            // With cascade, deleting a Forms row deletes every Sections row whose FormId points to
            // it. SQL Server records those deletions in SectionsHistory because Sections is
            // temporal.
            migrationBuilder.AddForeignKey(
                name: "FK_Sections_Forms_FormId",
                table: "Sections",
                column: "FormId",
                principalTable: "Forms",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a template cascades to its own sections only. Forms built from the template
            // are protected by the no-action key on TemplateId, so a template that is still in use
            // can't be deleted in the first place.
            migrationBuilder.AddForeignKey(
                name: "FK_Sections_FormTemplates_FormTemplateId",
                table: "Sections",
                column: "FormTemplateId",
                principalTable: "FormTemplates",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // This re-adds the key dropped at the start of Up, now with cascade, so deleting a
            // report also deletes its sections.
            migrationBuilder.AddForeignKey(
                name: "FK_Sections_Reports_ReportId",
                table: "Sections",
                column: "ReportId",
                principalTable: "Reports",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Like FileAttachments, the history links to forms and templates use the default
            // no-action rule. A form or template that history rows still reference can't be
            // deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_UserHistories_Forms_FormId",
                table: "UserHistories",
                column: "FormId",
                principalTable: "Forms",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_UserHistories_FormTemplates_FormTemplateId",
                table: "UserHistories",
                column: "FormTemplateId",
                principalTable: "FormTemplates",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down first drops every foreign key that references Forms or FormTemplates. Otherwise
            // SQL Server would refuse to drop those tables.
            migrationBuilder.DropForeignKey(
                name: "FK_FileAttachments_Forms_FormId",
                table: "FileAttachments");

            migrationBuilder.DropForeignKey(
                name: "FK_Sections_Forms_FormId",
                table: "Sections");

            migrationBuilder.DropForeignKey(
                name: "FK_Sections_FormTemplates_FormTemplateId",
                table: "Sections");

            // The cascading Sections-to-Reports key is dropped here and added back without a
            // delete rule at the end of Down.
            migrationBuilder.DropForeignKey(
                name: "FK_Sections_Reports_ReportId",
                table: "Sections");

            migrationBuilder.DropForeignKey(
                name: "FK_UserHistories_Forms_FormId",
                table: "UserHistories");

            migrationBuilder.DropForeignKey(
                name: "FK_UserHistories_FormTemplates_FormTemplateId",
                table: "UserHistories");

            // Forms is dropped before FormTemplates because FK_Forms_FormTemplates_TemplateId
            // makes Forms depend on it. The temporal annotations let the generator turn off system
            // versioning and drop FormsHistory along with the table.
            migrationBuilder.DropTable(
                name: "Forms")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // IX_Forms_TemplateId needs no DropIndex of its own because it goes away with the
            // Forms table.
            migrationBuilder.DropTable(
                name: "FormTemplates")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // Indexes on the added columns are removed before the columns themselves, since SQL
            // Server won't drop a column that an index still uses.
            migrationBuilder.DropIndex(
                name: "IX_UserHistories_FormId",
                table: "UserHistories");

            migrationBuilder.DropIndex(
                name: "IX_UserHistories_FormTemplateId",
                table: "UserHistories");

            migrationBuilder.DropIndex(
                name: "IX_Sections_FormId",
                table: "Sections");

            migrationBuilder.DropIndex(
                name: "IX_Sections_FormTemplateId",
                table: "Sections");

            migrationBuilder.DropIndex(
                name: "IX_FileAttachments_FormId",
                table: "FileAttachments");

            // Dropping these columns discards any form and template links stored in existing rows.
            // Down can't restore that data.
            migrationBuilder.DropColumn(
                name: "FormId",
                table: "UserHistories");

            migrationBuilder.DropColumn(
                name: "FormTemplateId",
                table: "UserHistories");

            // The same temporal annotations as in Up mark Sections as system-versioned, so the
            // generator handles the column removal for a temporal table and its history table.
            migrationBuilder.DropColumn(
                name: "FormId",
                table: "Sections")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "FormTemplateId",
                table: "Sections")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Any report descriptions written since Up ran are lost when this column is dropped.
            migrationBuilder.DropColumn(
                name: "Description",
                table: "Reports");

            migrationBuilder.DropColumn(
                name: "FormId",
                table: "FileAttachments");

            // Without an onDelete argument, AddForeignKey uses the no-action rule. This reverses
            // the cascade set up in Up, so deleting a report that still has sections fails again.
            migrationBuilder.AddForeignKey(
                name: "FK_Sections_Reports_ReportId",
                table: "Sections",
                column: "ReportId",
                principalTable: "Reports",
                principalColumn: "Id");
        }
    }
}
