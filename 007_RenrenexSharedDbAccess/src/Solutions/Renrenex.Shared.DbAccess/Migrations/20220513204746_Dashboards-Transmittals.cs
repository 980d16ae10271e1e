#nullable disable

using Renrenex.Shared.DbAccess;
using Renrenex.Shared.DbAccess.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Renrenex.Shared.DbAccess.Migrations
{
    public partial class DashboardsTransmittals : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_Templates_ClientReportTypes_ClientReportTypeId",
                table: "Templates");

            migrationBuilder.DropTable(
                name: "DashboardTiles");

            migrationBuilder.DropTable(
                name: "OrganizationCategorys");

            migrationBuilder.DropTable(
                name: "Organizations");

            migrationBuilder.DropTable(
                name: "Transmittals");

            migrationBuilder.DropTable(
                name: "UserSettings");

            migrationBuilder.DropTable(
                name: "Dashboards");

            migrationBuilder.DropIndex(
                name: "IX_Templates_ClientReportTypeId",
                table: "Templates");

            migrationBuilder.DeleteData(
                table: "ClientReportTypes",
                keyColumn: "Id",
                keyValue: 1);

            migrationBuilder.DropColumn(
                name: "CoverSheetTitle",
                table: "Reports");

            migrationBuilder.AlterColumn<int>(
                name: "ClientReportTypeId",
                table: "Templates",
                type: "int",
                nullable: false,
                oldClrType: typeof(int),
                oldType: "int",
                oldDefaultValue: 1);

            migrationBuilder.AlterColumn<int>(
                name: "ClientReportTypeId",
                table: "Reports",
                type: "int",
                nullable: false,
                oldClrType: typeof(int),
                oldType: "int",
                oldDefaultValue: 1);

            migrationBuilder.RenameTable("TransmittalsOriginal", null, "Transmittals", null);
        }
    }
}
