/*
 * Rolls back the ClientSettings migration by dropping the ClientSettings table when Entity
 * Framework Core migrates the database to an earlier version.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.Extensions.Logging.Abstractions;

#nullable disable
#pragma warning disable CA1062 // Validate arguments of public methods
#pragma warning disable CA1861 // Avoid constant arrays as arguments

namespace Renrenex.Shared.DbAccess.Migrations;

[DbContext(typeof(RenrenexDbContext))]
[Migration("20221129195526_ClientSettings")]
public partial class ClientSettings : Migration
{
    /// <summary>
    /// Dropping the table here permanently deletes every stored client settings row, so a rollback
    /// cannot be undone by re-applying this migration.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(
            name: "ClientSettings");
    }
}
