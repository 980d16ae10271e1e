/*
 * Turns the existing ClientSettings table into a SQL Server system-versioned temporal table, which
 * keeps superseded row versions in ClientSettingsHistory. The table annotations name the history
 * table and both period columns, and the AddColumn calls below create those columns with matching
 * period annotations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20230112012224_ClientSettingsTemporal")]
    public partial class ClientSettingsTemporal : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The period column names given here must match the columns added below, because the
            // temporal annotations refer to them by name.
            migrationBuilder.AlterTable(
                name: "ClientSettings")
                .Annotation("SqlServer:IsTemporal", true)
                .Annotation("SqlServer:TemporalHistoryTableName", "ClientSettingsHistory")
                .Annotation("SqlServer:TemporalHistoryTableSchema", null)
                .Annotation("SqlServer:TemporalPeriodEndColumnName", "ValidTo")
                .Annotation("SqlServer:TemporalPeriodStartColumnName", "ValidFrom");

            // The column is non-nullable and the table already exists, so a default is supplied:
            // January 1 of year 1, the smallest DateTime.
            migrationBuilder.AddColumn<DateTime>(
                name: "ValidFrom",
                table: "ClientSettings",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified))
                .Annotation("SqlServer:TemporalIsPeriodStartColumn", true);

            // Marks where each row version stops being valid, pairing with ValidFrom above.
            migrationBuilder.AddColumn<DateTime>(
                name: "ValidTo",
                table: "ClientSettings",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified))
                .Annotation("SqlServer:TemporalIsPeriodEndColumn", true);
        }
    }
}
