#pragma warning disable IDE0270

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Renrenex.Shared.DbAccess.Migrations;

public partial class ClientSettings : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
		migrationBuilder.CreateTable(
			name: "ClientSettings",
			columns: table => new
			{
				Id = table.Column<int>(type: "int", nullable: false)
					.Annotation("SqlServer:Identity", "1, 1"),
				ClientCode = table.Column<string>(type: "nvarchar(3)", maxLength: 3, nullable: true),
				ConceptCode = table.Column<string>(type: "nvarchar(2)", maxLength: 2, nullable: true),
				ProjectCode = table.Column<string>(type: "nvarchar(9)", maxLength: 9, nullable: true),
				Section = table.Column<string>(type: "nvarchar(max)", nullable: false),
				Key = table.Column<string>(type: "nvarchar(max)", nullable: false),
				SubKey = table.Column<string>(type: "nvarchar(max)", nullable: true),
				Value = table.Column<string>(type: "nvarchar(max)", nullable: false),
				Created = table.Column<DateTime>(type: "datetime2", nullable: false),
				CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
				CreatedByUid = table.Column<string>(type: "nvarchar(max)", nullable: true),
				Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
				ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
				ModifiedByUid = table.Column<string>(type: "nvarchar(max)", nullable: true),
				Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
				DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
				DeletedByUid = table.Column<string>(type: "nvarchar(max)", nullable: true)
			},
			constraints: table =>
			{
				table.PrimaryKey("PK_ClientSettings", x => x.Id);
			});
    }
}
