using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renrenex.Shared.DbAccess.Migrations
{
    /// <inheritdoc />
    public partial class ProjectTeams : Migration
    {
    }
}
