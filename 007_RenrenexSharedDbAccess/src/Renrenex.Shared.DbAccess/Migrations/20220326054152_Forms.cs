using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    /// <inheritdoc />
    public partial class Forms : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_FileAttachments_Forms_FormId",
                table: "FileAttachments");

            migrationBuilder.DropForeignKey(
                name: "FK_Sections_Forms_FormId",
                table: "Sections");

            migrationBuilder.DropForeignKey(
                name: "FK_Sections_FormTemplates_FormTemplateId",
                table: "Sections");

            migrationBuilder.DropForeignKey(
                name: "FK_Sections_Reports_ReportId",
                table: "Sections");

            migrationBuilder.DropForeignKey(
                name: "FK_UserHistories_Forms_FormId",
                table: "UserHistories");

            migrationBuilder.DropForeignKey(
                name: "FK_UserHistories_FormTemplates_FormTemplateId",
                table: "UserHistories");

            migrationBuilder.DropTable(
                name: "Forms")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            migrationBuilder.DropTable(
                name: "FormTemplates")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "FormTemplatesHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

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

            migrationBuilder.DropColumn(
                name: "FormId",
                table: "UserHistories");

            migrationBuilder.DropColumn(
                name: "FormTemplateId",
                table: "UserHistories");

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

            migrationBuilder.DropColumn(
                name: "Description",
                table: "Reports");

            migrationBuilder.DropColumn(
                name: "FormId",
                table: "FileAttachments");

            migrationBuilder.AddForeignKey(
                name: "FK_Sections_Reports_ReportId",
                table: "Sections",
                column: "ReportId",
                principalTable: "Reports",
                principalColumn: "Id");
        }
    }
}
