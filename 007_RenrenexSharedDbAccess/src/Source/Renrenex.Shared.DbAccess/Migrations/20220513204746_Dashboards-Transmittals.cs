using Renrenex.Shared.DbAccess;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Renrenex.Shared.DbAccess.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20220513204746_Dashboards-Transmittals")]
    public partial class DashboardsTransmittals : Migration
    {}
}
