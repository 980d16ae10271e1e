using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20220326054152_Forms")]
    public partial class Forms : Migration
    {
    }
}
