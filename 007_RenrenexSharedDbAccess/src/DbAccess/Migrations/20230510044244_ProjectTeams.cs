using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    /// <inheritdoc />
    public partial class ProjectTeams : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_Reports_Projects_ProjectNumber",
                table: "Reports");

            migrationBuilder.DropTable(
                name: "ProjectTeamMemberRoles");

            migrationBuilder.DropTable(
                name: "ProjectTeamMembers");

            migrationBuilder.DropTable(
                name: "ProjectTeams");
        }
    }
}
