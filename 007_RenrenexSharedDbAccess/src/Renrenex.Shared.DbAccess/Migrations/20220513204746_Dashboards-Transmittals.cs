/*
 * Brings the database from the previous schema to one with dashboards, dashboard tiles, user
 * settings, organizations, organization categories and a new transmittals table, and seeds the
 * lookup and dashboard rows these need. Up first moves the existing transmittals table and its
 * primary key constraint aside under new names, so the new table can reuse both names. It then
 * gives ClientReportTypeId a default of 1 on two tables and inserts a ClientReportTypes row with
 * Id 1, so that value exists before the foreign key on Templates is added. Down undoes these steps
 * in reverse order and finally restores the original transmittals table and key names.
 */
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
        /// <summary>
        /// Runs on migration apply. Step order matters: the renames must come before the new
        /// Transmittals table is created, tables must exist before their seed rows go in, and the
        /// Templates foreign key comes last, once ClientReportTypes row 1 exists.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Keeps the existing table and its rows under a new name instead of dropping it. The
            // Transmittals table created further down starts empty, and no step here copies rows
            // across.
            migrationBuilder.RenameTable(
                name: "Transmittals",
                newName: "TransmittalsOriginal");

            // SQL Server constraint names must be unique within a schema, and renaming the table
            // leaves its key still named PK_Transmittals. Without this rename, creating the new
            // table's PK_Transmittals would fail. The OBJECT_ID check with type 'PK' makes the
            // rename run only when such a primary key exists, so a database without it does not
            // raise an error here.
            migrationBuilder.Sql("IF OBJECT_ID(N'PK_Transmittals', N'PK') IS NOT NULL EXEC sp_rename N'PK_Transmittals', N'PK_TransmittalsOriginal', N'OBJECT';");

            // Type and nullability stay int and not null; the only change is a database default of
            // 1. Inserts into Reports that leave the column out therefore get 1, which matches the
            // ClientReportTypes row seeded below.
            migrationBuilder.AlterColumn<int>(
                name: "ClientReportTypeId",
                table: "Reports",
                type: "int",
                nullable: false,
                defaultValue: 1,
                oldClrType: typeof(int),
                oldType: "int");

            // Same default of 1 as on Reports. It matters more here because Templates gets a
            // foreign key to ClientReportTypes at the end of Up, so defaulted rows point at the
            // seeded row.
            migrationBuilder.AlterColumn<int>(
                name: "ClientReportTypeId",
                table: "Templates",
                type: "int",
                nullable: false,
                defaultValue: 1,
                oldClrType: typeof(int),
                oldType: "int");

            // The new column is nullable, so existing Reports rows receive NULL and no default
            // value is needed.
            migrationBuilder.AddColumn<string>(
                name: "CoverSheetTitle",
                table: "Reports",
                type: "nvarchar(max)",
                nullable: true);

            // Inserts Id 1 explicitly, the value both defaults above rely on. If a row with Id 1
            // already exists, this insert fails on the primary key and the migration stops.
            // Deleted and DeletedBy are null, and Created and Modified carry the same fixed
            // timestamp.
            migrationBuilder.InsertData(
                table: "ClientReportTypes",
                columns: new[] { "Id", "Created", "CreatedBy", "Deleted", "DeletedBy", "Description", "Modified", "ModifiedBy", "Name" },
                columnTypes: new[] { "int", "datetime2", "nvarchar(max)", "datetime2", "nvarchar(max)", "nvarchar(max)", "datetime2", "nvarchar(max)", "nvarchar(max)" },
                values: new object[] { 1, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", null, null, "due diligence", new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "due diligence" });

            // Besides Id, Name and IsGlobal, the table has the audit columns repeated on every
            // table created here. Created, CreatedBy, Modified and ModifiedBy are required, while
            // Deleted and DeletedBy are nullable.
            migrationBuilder.CreateTable(
                name: "Dashboards",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsGlobal = table.Column<bool>(type: "bit", nullable: false),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // DashboardTiles references this key through DashboardId, so the table has to
                    // be created before DashboardTiles.
                    table.PrimaryKey("PK_Dashboards", x => x.Id);
                });

            // Stores Key and Value as nullable, unbounded strings with the same audit columns. No
            // unique constraint or index is placed on Key, so duplicate keys are allowed at the
            // database level.
            migrationBuilder.CreateTable(
                name: "UserSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Key = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Value = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Identity primary key; no other constraint is defined on this table.
                    table.PrimaryKey("PK_UserSettings", x => x.Id);
                });

            // This is the replacement for the table renamed at the start of Up. ProjectNumber is
            // limited to nvarchar(9), so inserting a longer value fails at the database.
            migrationBuilder.CreateTable(
                name: "Transmittals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectNumber = table.Column<string>(type: "nvarchar(9)", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // This name is free only because the old constraint was renamed earlier in Up.
                    table.PrimaryKey("PK_Transmittals", x => x.Id);
                });

            // OrganizationName, Street, City and State are required and capped at 2048 characters,
            // and Zip is required and capped at 20. Category is a required plain string with no
            // foreign key to OrganizationCategorys, so the database does not check it against that
            // table's names.
            migrationBuilder.CreateTable(
                name: "Organizations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganizationName = table.Column<string>(type: "nvarchar(2048)", maxLength: 2048, nullable: false),
                    Department = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Category = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Street = table.Column<string>(type: "nvarchar(2048)", maxLength: 2048, nullable: false),
                    Address2 = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address3 = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    City = table.Column<string>(type: "nvarchar(2048)", maxLength: 2048, nullable: false),
                    State = table.Column<string>(type: "nvarchar(2048)", maxLength: 2048, nullable: false),
                    Zip = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    OrganizationPhone = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OrganizationPhoneExtention = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OrganizationEmail = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Notes = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Identity primary key; Organizations has no foreign keys.
                    table.PrimaryKey("PK_Organizations", x => x.Id);
                });

            // A lookup table with only Id and a nullable Name and no audit columns. Its rows are
            // seeded below with fixed Ids 1 to 11.
            migrationBuilder.CreateTable(
                name: "OrganizationCategorys",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Identity primary key on the lookup table.
                    table.PrimaryKey("PK_OrganizationCategorys", x => x.Id);
                });

            // Left and Top give a tile's position, and Width and Height its size. Defaults fill in
            // whatever a seed row leaves out: Width 2, Height 1, the four min and max bounds 0,
            // CanResize true, and OpenInTab and OpenInWindow false. TimeZone, Military, Href and
            // the icon columns are nullable, so each tile row fills only the columns its TileType
            // uses.
            migrationBuilder.CreateTable(
                name: "DashboardTiles",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DashboardId = table.Column<int>(type: "int", nullable: false),
                    TileType = table.Column<string>(type: "nvarchar(144)", maxLength: 144, nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AdditonalClasses = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Left = table.Column<int>(type: "int", nullable: false),
                    Top = table.Column<int>(type: "int", nullable: false),
                    Width = table.Column<int>(type: "int", nullable: false, defaultValue: 2),
                    Height = table.Column<int>(type: "int", nullable: false, defaultValue: 1),
                    MinWidth = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    MaxWidth = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    MinHeight = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    MaxHeight = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    CanResize = table.Column<bool>(type: "bit", nullable: true, defaultValue: true),
                    TimeZone = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Military = table.Column<bool>(type: "bit", nullable: true),
                    Notes = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Href = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OpenInTab = table.Column<bool>(type: "bit", nullable: true, defaultValue: false),
                    OpenInWindow = table.Column<bool>(type: "bit", nullable: true, defaultValue: false),
                    IconHTML = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IconImageUrl = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IconType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Modified = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Deleted = table.Column<DateTime>(type: "datetime2", nullable: true),
                    DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Identity key for tiles. Seed rows below give Ids 1 to 12 explicitly.
                    table.PrimaryKey("PK_DashboardTiles", x => x.Id);
                    // With cascade delete, removing a Dashboards row also deletes its tiles. Every
                    // seed row uses DashboardId 1, so all seeded tiles depend on the dashboard
                    // inserted next.
                    table.ForeignKey(
                        name: "FK_DashboardTiles_Dashboards_DashboardId",
                        column: x => x.DashboardId,
                        principalTable: "Dashboards",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Seeds dashboard Id 1 with IsGlobal true. It must be inserted before the tile rows
            // because of the foreign key on DashboardId.
            migrationBuilder.InsertData(
                table: "Dashboards",
                columns: new[] { "Id", "Created", "CreatedBy", "Deleted", "DeletedBy", "IsGlobal", "Modified", "ModifiedBy", "Name" },
                columnTypes: new[] { "int", "datetime2", "nvarchar(max)", "datetime2", "nvarchar(max)", "bit", "datetime2", "nvarchar(max)", "nvarchar(max)" },
                values: new object[] { 1, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", null, null, true, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "global dashboard" });

            // Each tuple is an Id and a Name, in the order of the columns array. Ids are fixed so
            // other data can refer to a category by number.
            migrationBuilder.InsertData(
                table: "OrganizationCategorys",
                columns: new[] { "Id", "Name" },
                columnTypes: new[] { "int", "nvarchar(max)" },
                values: new object[,]
                {
                    { 1, "Client" },
                    { 2, "Consultant" },
                    { 3, "Client Vendor" },
                    { 4, "Supplier" },
                    { 5, "General Contractor" },
                    { 6, "Sub Contractor" },
                    { 7, "AHJ" },
                    { 8, "Other" },
                    { 9, "Attorney" },
                    { 10, "Utilities" },
                    { 11, "Tenant Coordinator" }
                });

            // Rows are grouped into separate InsertData calls by which columns they set, because
            // each call takes one column list that all its rows fill. Values follow this columns
            // array, not the table's column order. For tile 1 that gives Height 4, Left 4, Top 1
            // and Width 4; for tile 2, Height 6, Left 1, Top 11 and Width 7. TileType holds two
            // type names separated by a semicolon and must fit within nvarchar(144).
            migrationBuilder.InsertData(
                table: "DashboardTiles",
                columns: new[] { "Id", "AdditonalClasses", "CanResize", "Created", "CreatedBy", "DashboardId", "Deleted", "DeletedBy", "Description", "Height", "Left", "Modified", "ModifiedBy", "Name", "TileType", "Top", "Width" },
                columnTypes: new[] { "int", "nvarchar(max)", "bit", "datetime2", "nvarchar(max)", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "int", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "nvarchar(144)", "int", "int" },
                values: new object[,]
                {
                    { 1, null, true, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, "upcoming events", 4, 4, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "calendar", "Renrenex.Components.Dashboards.Shared.DashboardTile_CalendarUpcoming;Renrenex.Components.Dashboards.Tiles.UpcomingCalendarTitle", 1, 4 },
                    { 2, null, true, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, null, 6, 1, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "phone list", "Renrenex.Components.Dashboards.Shared.DashboardTile_Phonelist;Renrenex.Components.Dashboards.Tiles.PhoneListTile", 11, 7 }
                });

            // This row is alone in its call because it sets CanResize together with Href and the
            // icon columns. Read in column order, it has Height 2, Left 1, Top 5 and Width 1. The
            // three icon columns are left null.
            migrationBuilder.InsertData(
                table: "DashboardTiles",
                columns: new[] { "Id", "AdditonalClasses", "CanResize", "Created", "CreatedBy", "DashboardId", "Deleted", "DeletedBy", "Description", "Height", "Href", "IconHTML", "IconImageUrl", "IconType", "Left", "Modified", "ModifiedBy", "Name", "TileType", "Top", "Width" },
                columnTypes: new[] { "int", "nvarchar(max)", "bit", "datetime2", "nvarchar(max)", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "int", "nvarchar(max)", "nvarchar(max)", "nvarchar(max)", "nvarchar(max)", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "nvarchar(144)", "int", "int" },
                values: new object[] { 3, null, true, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, "company intranet", 2, "http://intranet.company.example", null, null, null, 1, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "the red thread", "Renrenex.Components.Dashboards.Shared.DashboardTile_QuickLink;Renrenex.Components.Dashboards.Tiles.QuickLinkTile", 5, 1 });

            // CanResize is not in this column list, so tiles 4 to 7 take its default of true. All
            // four have Height 2 and Width 1 and link to relative paths. Tiles 4 and 6 sit at Left
            // 1, tiles 5 and 7 at Left 2, and Top is 7 for the first pair and 9 for the second.
            migrationBuilder.InsertData(
                table: "DashboardTiles",
                columns: new[] { "Id", "AdditonalClasses", "Created", "CreatedBy", "DashboardId", "Deleted", "DeletedBy", "Description", "Height", "Href", "IconHTML", "IconImageUrl", "IconType", "Left", "Modified", "ModifiedBy", "Name", "TileType", "Top", "Width" },
                columnTypes: new[] { "int", "nvarchar(max)", "datetime2", "nvarchar(max)", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "int", "nvarchar(max)", "nvarchar(max)", "nvarchar(max)", "nvarchar(max)", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "nvarchar(144)", "int", "int" },
                values: new object[,]
                {
                    { 4, null, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, "create a new form", 2, "forge/forms/new/2", null, null, null, 1, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "travel request", "Renrenex.Components.Dashboards.Shared.DashboardTile_QuickLink;Renrenex.Components.Dashboards.Tiles.QuickLinkTile", 7, 1 },
                    { 5, null, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, "create a new form", 2, "forge/forms/new/1", null, null, null, 2, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "rendering request", "Renrenex.Components.Dashboards.Shared.DashboardTile_QuickLink;Renrenex.Components.Dashboards.Tiles.QuickLinkTile", 7, 1 },
                    { 6, null, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, null, 2, "forge/reports/new/1", null, null, null, 1, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "client report", "Renrenex.Components.Dashboards.Shared.DashboardTile_QuickLink;Renrenex.Components.Dashboards.Tiles.QuickLinkTile", 9, 1 },
                    { 7, null, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, null, 2, "forge/reports/new/2", null, null, null, 2, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "client report", "Renrenex.Components.Dashboards.Shared.DashboardTile_QuickLink;Renrenex.Components.Dashboards.Tiles.QuickLinkTile", 9, 1 }
                });

            // Height, Width and CanResize are left out, so these three tiles get Width 2, Height 1
            // and CanResize true from the defaults. Each sets Military false and an IANA time zone
            // id in TimeZone, at Left 8 with Top 11, 13 and 15.
            migrationBuilder.InsertData(
                table: "DashboardTiles",
                columns: new[] { "Id", "AdditonalClasses", "Created", "CreatedBy", "DashboardId", "Deleted", "DeletedBy", "Description", "Left", "Military", "Modified", "ModifiedBy", "Name", "TileType", "TimeZone", "Top" },
                columnTypes: new[] { "int", "nvarchar(max)", "datetime2", "nvarchar(max)", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "int", "bit", "datetime2", "nvarchar(max)", "nvarchar(max)", "nvarchar(144)", "nvarchar(max)", "int" },
                values: new object[,]
                {
                    { 8, null, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, null, 8, false, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "columbus", "Renrenex.Components.Dashboards.Shared.DashboardTile_DateTime;Renrenex.Components.Dashboards.Tiles.DateTimeTile", "America/New_York", 11 },
                    { 9, null, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, null, 8, false, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "irvine", "Renrenex.Components.Dashboards.Shared.DashboardTile_DateTime;Renrenex.Components.Dashboards.Tiles.DateTimeTile", "America/Los_Angeles", 13 },
                    { 10, null, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, null, 8, false, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "mumbai", "Renrenex.Components.Dashboards.Shared.DashboardTile_DateTime;Renrenex.Components.Dashboards.Tiles.DateTimeTile", "Asia/Calcutta", 15 }
                });

            // Tile 11 has Height 4, Left 8, Top 1 and Width 4. Tile 12 has Height 3, Left 1, Top 1
            // and Width 4, and its Description is an empty string rather than null.
            migrationBuilder.InsertData(
                table: "DashboardTiles",
                columns: new[] { "Id", "AdditonalClasses", "CanResize", "Created", "CreatedBy", "DashboardId", "Deleted", "DeletedBy", "Description", "Height", "Left", "Modified", "ModifiedBy", "Name", "TileType", "Top", "Width" },
                columnTypes: new[] { "int", "nvarchar(max)", "bit", "datetime2", "nvarchar(max)", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "int", "int", "datetime2", "nvarchar(max)", "nvarchar(max)", "nvarchar(144)", "int", "int" },
                values: new object[,]
                {
                    { 11, null, true, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, "quality control review packages that are due soon", 4, 8, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "quality control", "Renrenex.Components.Dashboards.Shared.DashboardTile_QualityControl;Renrenex.Components.Dashboards.Tiles.QualityControlTile", 1, 4 },
                    { 12, null, true, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", 1, null, null, "", 3, 1, new DateTime(1981, 7, 7, 0, 0, 0, 0, DateTimeKind.Unspecified), "admin@company.example", "my associate", "Renrenex.Components.Dashboards.Shared.DashboardTile_Associate;Renrenex.Components.Dashboards.Tiles.CurrentAssociateTile", 1, 4 }
                });

            // Indexes the column that the foreign key added at the end of Up uses.
            migrationBuilder.CreateIndex(
                name: "IX_Templates_ClientReportTypeId",
                table: "Templates",
                column: "ClientReportTypeId");

            // Supports lookups of a dashboard's tiles by DashboardId. The index is non-unique, so
            // a dashboard can have many tiles.
            migrationBuilder.CreateIndex(
                name: "IX_DashboardTiles_DashboardId",
                table: "DashboardTiles",
                column: "DashboardId");

            // The index is on the new Transmittals table, not on the renamed original. It is
            // non-unique, so several transmittals can share a project number.
            migrationBuilder.CreateIndex(
                name: "IX_Transmittals_ProjectNumber",
                table: "Transmittals",
                column: "ProjectNumber");

            // Added last, after row 1 exists in ClientReportTypes. SQL Server checks existing
            // Templates rows when the constraint is added, so any row whose ClientReportTypeId has
            // no matching ClientReportTypes row makes this step fail. No onDelete is given here.
            migrationBuilder.AddForeignKey(
                name: "FK_Templates_ClientReportTypes_ClientReportTypeId",
                table: "Templates",
                column: "ClientReportTypeId",
                principalTable: "ClientReportTypes",
                principalColumn: "Id");
        }

        /// <summary>
        /// Reverses Up. Constraints are dropped before what they depend on, and the original
        /// transmittals names are restored only after the new Transmittals table is gone. Rows in
        /// the dropped tables, including all seed data, are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first so the index on Templates and the ClientReportTypes row it points to
            // can be removed afterwards.
            migrationBuilder.DropForeignKey(
                name: "FK_Templates_ClientReportTypes_ClientReportTypeId",
                table: "Templates");

            // Dropped before Dashboards because its foreign key references that table.
            migrationBuilder.DropTable(
                name: "DashboardTiles");

            // Removes the lookup table together with its eleven seeded categories.
            migrationBuilder.DropTable(
                name: "OrganizationCategorys");

            // Organizations rows are lost; no other table created here refers to them.
            migrationBuilder.DropTable(
                name: "Organizations");

            // Dropping the new table frees both the Transmittals name and the PK_Transmittals
            // constraint name, which the original table takes back at the end of Down.
            migrationBuilder.DropTable(
                name: "Transmittals");

            // Drops UserSettings along with any rows stored in it.
            migrationBuilder.DropTable(
                name: "UserSettings");

            // Safe to drop only now that DashboardTiles, the table that referenced it, is gone.
            migrationBuilder.DropTable(
                name: "Dashboards");

            // Runs after the foreign key that used this column has been dropped.
            migrationBuilder.DropIndex(
                name: "IX_Templates_ClientReportTypeId",
                table: "Templates");

            // Deletes only the row with Id 1 that Up inserted. The Templates foreign key is
            // already gone, so rows still holding 1 do not block the delete.
            migrationBuilder.DeleteData(
                table: "ClientReportTypes",
                keyColumn: "Id",
                keyValue: 1);

            // Any cover sheet titles stored in Reports are discarded.
            migrationBuilder.DropColumn(
                name: "CoverSheetTitle",
                table: "Reports");

            // oldDefaultValue 1 describes the current state. The new definition names no default,
            // so the default is removed and the column stays int and not null.
            migrationBuilder.AlterColumn<int>(
                name: "ClientReportTypeId",
                table: "Templates",
                type: "int",
                nullable: false,
                oldClrType: typeof(int),
                oldType: "int",
                oldDefaultValue: 1);

            // Removes the default of 1 from Reports in the same way as from Templates.
            migrationBuilder.AlterColumn<int>(
                name: "ClientReportTypeId",
                table: "Reports",
                type: "int",
                nullable: false,
                oldClrType: typeof(int),
                oldType: "int",
                oldDefaultValue: 1);

            // The arguments are the name, schema, new name and new schema, with null schemas
            // meaning the default schema. This only works after the new Transmittals table has
            // been dropped.
            migrationBuilder.RenameTable("TransmittalsOriginal", null, "Transmittals", null);

            // Restores the primary key name on the original table. The OBJECT_ID guard skips the
            // rename when no primary key with that name exists.
            migrationBuilder.Sql("IF OBJECT_ID(N'PK_TransmittalsOriginal', N'PK') IS NOT NULL EXEC sp_rename N'PK_TransmittalsOriginal', N'PK_Transmittals', N'OBJECT';");
        }
    }
}
