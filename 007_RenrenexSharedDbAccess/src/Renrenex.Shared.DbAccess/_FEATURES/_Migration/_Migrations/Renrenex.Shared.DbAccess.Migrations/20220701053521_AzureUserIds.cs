/*
 * An Entity Framework Core migration that adds a nullable AzureUserId text column to the
 * _QuickSelectFields and _Notifications tables, and drops both columns again when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations;

/// <inheritdoc />
[DbContext(typeof(RenrenexDbContext))]
[Migration("20220701053521_AzureUserIds")]
public partial class AzureUserIds : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The column is nullable and has no default, so rows that already exist get NULL and the
        // migration needs no backfill.
        migrationBuilder.AddColumn<string>(
            name: "AzureUserId",
            table: "_QuickSelectFields",
            type: "nvarchar(450)",
            nullable: true);

        migrationBuilder.AddColumn<string>(
            name: "AzureUserId",
            table: "_Notifications",
            type: "nvarchar(450)",
            nullable: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rolling back deletes both columns along with any user ids already stored in them, and
        // that data cannot be recovered by re-applying Up.
        migrationBuilder.DropColumn(
            name: "AzureUserId",
            table: "_QuickSelectFields");

        migrationBuilder.DropColumn(
            name: "AzureUserId",
            table: "_Notifications");
    }
}
