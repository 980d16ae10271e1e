#pragma warning disable IDE0270

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Renrenex.Shared.DbAccess.Migrations;

[DbContext(typeof(RenrenexDbContext))]
[Migration("20221129195526_ClientSettings")]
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
				QueryCount = table.Column<string>(type: "nvarchar(3)", maxLength: 3, nullable: true),
				MaximumDaysBack = table.Column<string>(type: "nvarchar(2)", maxLength: 2, nullable: true),
				HourSliceSize = table.Column<string>(type: "nvarchar(9)", maxLength: 9, nullable: true),
				LastUsedPostTypes = table.Column<string>(type: "nvarchar(max)", nullable: false),
				EnabledProviders = table.Column<string>(type: "nvarchar(max)", nullable: false),
				ExcludedSources = table.Column<string>(type: "nvarchar(max)", nullable: true),
				SearchKeywordHistory = table.Column<string>(type: "nvarchar(max)", nullable: false),
				PitchProKeyId = table.Column<DateTime>(type: "datetime2", nullable: false),
				PitchProKeyStartDate = table.Column<string>(type: "nvarchar(max)", nullable: false),
				PitchProKeyEndDate = table.Column<string>(type: "nvarchar(max)", nullable: true),
				SpeechProKeyId = table.Column<DateTime>(type: "datetime2", nullable: false),
				SpeechProKeyStartDate = table.Column<string>(type: "nvarchar(max)", nullable: false),
				SpeechProKeyEndDate = table.Column<string>(type: "nvarchar(max)", nullable: true),
				SentimentProKeyId = table.Column<DateTime>(type: "datetime2", nullable: true),
				SentimentProKeyStartDate = table.Column<string>(type: "nvarchar(max)", nullable: true),
				SentimentProKeyEndDate = table.Column<string>(type: "nvarchar(max)", nullable: true)
			},
			constraints: table =>
			{
				table.PrimaryKey("PK_ClientSettings", x => x.Id);
			});
    }
}
