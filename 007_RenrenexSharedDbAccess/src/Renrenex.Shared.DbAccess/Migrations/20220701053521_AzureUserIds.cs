/*
 * Adds three nullable text columns, CreatedByUid, DeletedByUid and ModifiedByUid, to each of
 * twenty-one tables, and adds only CreatedByUid to AppEvents. Down removes exactly those columns
 * again. The EF Core migration runner calls Up when it applies this migration to a
 * RenrenexDbContext database and Down when it reverts past it. Neither method reads or writes row
 * data; both only change the schema. Eight of the tables are SQL Server system-versioned tables,
 * so their operations carry temporal annotations that make the provider apply the same change to
 * the matching history tables.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20220701053521_AzureUserIds")]
    public partial class AzureUserIds : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable is what lets this run against a populated UserSettings table: SQL Server
            // gives every existing row NULL and creates no default constraint. A non-nullable
            // column without a defaultValue would fail on any table that already holds rows.
            // Readers of these columns must therefore expect NULL on rows written before this
            // migration.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "UserSettings",
                type: "nvarchar(max)",
                nullable: true);

            // nvarchar(max) puts no length limit on the stored value. SQL Server does not accept a
            // max-length column as an index key column, so DeletedByUid would need a bounded
            // length before it could be indexed.
            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "UserSettings",
                type: "nvarchar(max)",
                nullable: true);

            // Every affected table except AppEvents gets this same trio, in Created, Deleted,
            // Modified order, with the same type and nullability. Keeping the three calls together
            // per table makes it easy to check that Down drops exactly the columns added here.
            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "UserSettings",
                type: "nvarchar(max)",
                nullable: true);

            // UserPageTabs is not system-versioned, so a plain AddColumn with no annotations is
            // enough, and the resulting ALTER TABLE touches only this one table.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "UserPageTabs",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "UserPageTabs",
                type: "nvarchar(max)",
                nullable: true);

            // Nothing here backfills existing rows. ModifiedByUid stays NULL on every current
            // UserPageTabs row until something later writes a value.
            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "UserPageTabs",
                type: "nvarchar(max)",
                nullable: true);

            // UserAccesss, spelled with three s, must match the existing table name exactly or the
            // ALTER fails. It is the first of eight temporal tables in this migration. The
            // IsTemporal annotation and the history table name tell the SQL Server provider that
            // the table is system-versioned, so the new column is also carried into
            // UserAccesssHistory. A null history schema means no schema is named explicitly for
            // that history table.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "UserAccesss",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "UserAccesssHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // The provider reads the temporal annotations from each operation on its own, which is
            // why every AddColumn on a temporal table repeats all three. A copied call that
            // omitted them would be handled as if UserAccesss were an ordinary table.
            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "UserAccesss",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "UserAccesssHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Rows already stored in UserAccesssHistory also get NULL in the new column. Queries
            // over earlier periods therefore see NULL for all three audit columns in every row
            // version recorded before this migration.
            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "UserAccesss",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "UserAccesssHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Transmittals, Templates and SystemSettings, which follow, are ordinary tables. Their
            // nine AddColumn calls carry no annotations and alter only the table they name.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Transmittals",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Transmittals",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Transmittals",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Templates",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Templates",
                type: "nvarchar(max)",
                nullable: true);

            // As with the other trios, the order of Created, Deleted and Modified has no effect on
            // SQL Server, because none of the three columns refers to another.
            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Templates",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "SystemSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "SystemSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "SystemSettings",
                type: "nvarchar(max)",
                nullable: true);

            // Sections is temporal. Its history table name is the table name plus History, so
            // Sections gives SectionsHistory. If this table were renamed, the history name would
            // have to change with it in all six annotated calls for Sections across Up and Down.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Sections",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Sections",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Sections",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Reports is an ordinary table even though ReportClientLogos, right after it, is
            // temporal. Whether to annotate is therefore decided table by table, not by a shared
            // name prefix or by position in this list.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Reports",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Reports",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Reports",
                type: "nvarchar(max)",
                nullable: true);

            // One annotated AddColumn here changes both ReportClientLogos and
            // ReportClientLogosHistory, so the two tables keep the same set of columns.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "ReportClientLogos",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ReportClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "ReportClientLogos",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ReportClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "ReportClientLogos",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ReportClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Questions and QuestionChoices are the next two temporal tables. Each has its own
            // history table, named again in every call.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Questions",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Questions",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Questions",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // The annotations match those on Questions except for the history table name,
            // QuestionChoicesHistory. Mixing up the two names would point the provider at the
            // wrong history table.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "QuestionChoices",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionChoicesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "QuestionChoices",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionChoicesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "QuestionChoices",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionChoicesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Organizations is an ordinary table; its three columns follow the same unannotated
            // pattern as Reports.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Organizations",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Organizations",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Organizations",
                type: "nvarchar(max)",
                nullable: true);

            // FormTemplates is temporal. Its column also lands in FormTemplatesHistory, where
            // existing row versions read NULL.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "FormTemplates",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "FormTemplates",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "FormTemplates",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Forms, like FormTemplates just before it, is system-versioned, with its history kept
            // in FormsHistory.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Forms",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Forms",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Forms",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // From FileAttachments through ClientReportTypes come six ordinary tables, which makes
            // eighteen unannotated AddColumn calls in a row.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "FileAttachments",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "FileAttachments",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "FileAttachments",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Entitlements",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Entitlements",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Entitlements",
                type: "nvarchar(max)",
                nullable: true);

            // EntitlementFolders comes after Entitlements here, but the columns create no foreign
            // key or index, so SQL Server imposes no order between tables.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "EntitlementFolders",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "EntitlementFolders",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "EntitlementFolders",
                type: "nvarchar(max)",
                nullable: true);

            // DashboardTiles is altered before Dashboards. That order is free for the same reason:
            // the added columns link neither table to the other.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "DashboardTiles",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "DashboardTiles",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "DashboardTiles",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "Dashboards",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "Dashboards",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "Dashboards",
                type: "nvarchar(max)",
                nullable: true);

            // ClientReportTypes is the last ordinary table to get the full trio before the final
            // temporal table.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "ClientReportTypes",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "ClientReportTypes",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "ClientReportTypes",
                type: "nvarchar(max)",
                nullable: true);

            // ClientLogos is the eighth and last temporal table. In table order, the eight are
            // UserAccesss, Sections, ReportClientLogos, Questions, QuestionChoices, FormTemplates,
            // Forms and ClientLogos, which accounts for twenty-four annotated calls in Up.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "ClientLogos",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "DeletedByUid",
                table: "ClientLogos",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.AddColumn<string>(
                name: "ModifiedByUid",
                table: "ClientLogos",
                type: "nvarchar(max)",
                nullable: true)
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // AppEvents gets CreatedByUid alone, which brings Up to 64 added columns: twenty-one
            // tables times three, plus this one. AppEvents ends with no DeletedByUid or
            // ModifiedByUid column.
            migrationBuilder.AddColumn<string>(
                name: "CreatedByUid",
                table: "AppEvents",
                type: "nvarchar(max)",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up with one DropColumn for each column added, in the same table order.
            // Dropping discards whatever identifiers were stored since Up ran, so rolling back
            // past this migration loses that audit data for good.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "UserSettings");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "UserSettings");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "UserSettings");

            // The drops need no particular sequence, because Up created no index, key or
            // constraint on these columns that would have to be removed first.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "UserPageTabs");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "UserPageTabs");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "UserPageTabs");

            // Temporal drops carry the same annotations as the matching adds. The provider
            // therefore treats UserAccesss as system-versioned, and the column also leaves
            // UserAccesssHistory, together with the past values kept there.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "UserAccesss")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "UserAccesssHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "UserAccesss")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "UserAccesssHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "UserAccesss")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "UserAccesssHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Transmittals, Templates and SystemSettings are ordinary, so their drops mirror the
            // unannotated adds in Up and leave no history table to clean up.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Transmittals");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Transmittals");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Transmittals");

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Templates");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Templates");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Templates");

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "SystemSettings");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "SystemSettings");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "SystemSettings");

            // The history name SectionsHistory must be the same one Up used, since both calls
            // refer to the one history table that already exists for Sections.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Sections")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Sections")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Sections")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "SectionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Reports needs no annotations on its drops, just as its adds in Up had none.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Reports");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Reports");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Reports");

            // Dropping from ReportClientLogos also removes the column from
            // ReportClientLogosHistory, so the past values recorded in that column there are lost
            // too.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "ReportClientLogos")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ReportClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "ReportClientLogos")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ReportClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "ReportClientLogos")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ReportClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Questions is temporal, so each of its drops repeats all three annotations, exactly
            // as the adds did.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Questions")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Questions")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Questions")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // QuestionChoices keeps its own history table name here, matching Up call for call.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "QuestionChoices")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionChoicesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "QuestionChoices")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionChoicesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "QuestionChoices")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "QuestionChoicesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Organizations is dropped back with plain calls, matching its plain adds.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Organizations");

            // FormTemplates and Forms below are both temporal, and each drop names the history
            // table Up named for it.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "FormTemplates")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "FormTemplates")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "FormTemplates")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Forms")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Forms")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Forms")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // From FileAttachments through ClientReportTypes come eighteen plain drops, the
            // reverse of the eighteen plain adds in Up.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "FileAttachments");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "FileAttachments");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "FileAttachments");

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Entitlements");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Entitlements");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Entitlements");

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "EntitlementFolders");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "EntitlementFolders");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "EntitlementFolders");

            // DashboardTiles and Dashboards can be dropped in either order, since no constraint
            // links the new columns.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "DashboardTiles");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "DashboardTiles");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "DashboardTiles");

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Dashboards");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Dashboards");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Dashboards");

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "ClientReportTypes");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "ClientReportTypes");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "ClientReportTypes");

            // ClientLogos is the last temporal table to revert; its three drops also clear the
            // column from ClientLogosHistory.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "ClientLogos")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "ClientLogos")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "ClientLogos")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ClientLogosHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null);

            // Only CreatedByUid is dropped from AppEvents, matching Up. A DropColumn for
            // DeletedByUid or ModifiedByUid here would fail, because Up never created those
            // columns on this table.
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "AppEvents");
        }
    }
}
