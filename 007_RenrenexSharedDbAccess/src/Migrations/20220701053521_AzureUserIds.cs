using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    /// <inheritdoc />
    public partial class AzureUserIds : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "UserSettings");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "UserSettings");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "UserSettings");

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "UserPageTabs");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "UserPageTabs");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "UserPageTabs");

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

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Reports");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Reports");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Reports");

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

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "DeletedByUid",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "ModifiedByUid",
                table: "Organizations");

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

            migrationBuilder.DropColumn(
                name: "CreatedByUid",
                table: "AppEvents");
        }
    }
}
