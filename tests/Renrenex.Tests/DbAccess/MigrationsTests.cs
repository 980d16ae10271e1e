/*
 * Generates the full migration script from a context set up for SQL Server, with no database
 * involved. The test checks the migration count, that every table the model maps gets a CREATE
 * TABLE (except the names in c_NeverCreated), a Key column type, and the system-time period of
 * ClientSettings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Tests.DbAccess;

public class MigrationsTests
{
    // tables the DbContext maps that no migration of the first commit creates (their migrations are not in it)
    private static readonly string[] c_NeverCreated = ["ClientReportTypes", "DisciplineLaborCodes", "NetworkResources", "SystemSettings", "UserHistories"];

    [Fact]
    public void Script_FromFirstToLastMigration_CreatesTheMappedTables()
    {
        // No connection string is given, since writing the script text doesn't open a connection.
        using var l_Db = new RenrenexDbContext(new DbContextOptionsBuilder<RenrenexDbContext>().UseSqlServer().Options);

        string l_Script = l_Db.GetService<IMigrator>().GenerateScript();

        // Adding a migration changes this count.
        Assert.Equal(9, l_Db.Database.GetMigrations().Count());
        // Each remaining table name must appear bracketed in a CREATE TABLE statement.
        foreach (var l_Table in l_Db.Model.GetRelationalModel().Tables.Select(fun => fun.Name).Except(c_NeverCreated))
            Assert.Contains($"CREATE TABLE [{l_Table}]", l_Script);
        Assert.Contains("[Key] nvarchar(max) NOT NULL", l_Script);
        Assert.Contains("ALTER TABLE [ClientSettings] ADD PERIOD FOR SYSTEM_TIME ([ValidFrom], [ValidTo])", l_Script);
    }
}
