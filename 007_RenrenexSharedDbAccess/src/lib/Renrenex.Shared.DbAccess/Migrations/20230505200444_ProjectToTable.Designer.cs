using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20230505200444_ProjectToTable")]
    public partial class ProjectToTable : Migration
    {
    }
}
