/*
 * Schema migration that adds three tables in a chain under Projects (teams, their members, and the
 * members' roles), each with an identity key and a cascading foreign key to its parent. It also
 * adds a cascading foreign key from Reports to Projects. Up creates parent tables before child
 * tables so each foreign key has its principal table in place. Down removes the Reports key and
 * then drops the tables child-first.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20230510044244_ProjectTeams")]
    public partial class ProjectTeams : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // a team of a project, its members and their roles (their classes are not mapped by this context: keys only)
            migrationBuilder.CreateTable(
                name: "ProjectTeams",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectNumber = table.Column<string>(type: "nvarchar(9)", maxLength: 9, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProjectTeams", x => x.Id);
                    // The column is nvarchar(9) because a SQL Server foreign key column must have
                    // the same type as Projects.ProjectNumber. With cascade, deleting a project
                    // removes its teams, and through the next two keys their members and roles.
                    table.ForeignKey(
                        name: "FK_ProjectTeams_Projects_ProjectNumber",
                        column: x => x.ProjectNumber,
                        principalTable: "Projects",
                        principalColumn: "ProjectNumber",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table must be created after ProjectTeams, because its foreign key refers to
            // that table.
            migrationBuilder.CreateTable(
                name: "ProjectTeamMembers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectTeamId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProjectTeamMembers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProjectTeamMembers_ProjectTeams_ProjectTeamId",
                        column: x => x.ProjectTeamId,
                        principalTable: "ProjectTeams",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This is the last link of the cascade chain, so deleting a team member removes that
            // member's role rows.
            migrationBuilder.CreateTable(
                name: "ProjectTeamMemberRoles",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectTeamMemberId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProjectTeamMemberRoles", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProjectTeamMemberRoles_ProjectTeamMembers_ProjectTeamMemberId",
                        column: x => x.ProjectTeamMemberId,
                        principalTable: "ProjectTeamMembers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The Reports.ProjectNumber column already exists. Adding the constraint checks
            // existing rows, so any report whose project number has no matching project makes the
            // migration fail.
            migrationBuilder.AddForeignKey(
                name: "FK_Reports_Projects_ProjectNumber",
                table: "Reports",
                column: "ProjectNumber",
                principalTable: "Projects",
                principalColumn: "ProjectNumber",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This undoes the last step of Up. The key is independent of the three new tables.
            migrationBuilder.DropForeignKey(
                name: "FK_Reports_Projects_ProjectNumber",
                table: "Reports");

            // Roles are dropped first, because their foreign key refers to ProjectTeamMembers, and
            // a referenced table cannot be dropped.
            migrationBuilder.DropTable(
                name: "ProjectTeamMemberRoles");

            migrationBuilder.DropTable(
                name: "ProjectTeamMembers");

            migrationBuilder.DropTable(
                name: "ProjectTeams");
        }
    }
}
