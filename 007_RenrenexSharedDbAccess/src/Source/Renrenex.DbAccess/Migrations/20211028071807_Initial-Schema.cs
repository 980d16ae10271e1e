using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Renrenex.Shared.DbAccess.Migrations
{
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20211028071807_Initial-Schema")]
    public partial class InitialSchema : Migration
    {
    }
}
