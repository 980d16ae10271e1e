// Stand-in for the hub's SQL Server database: the stand-in server keeps its data in 007's RenrenexDbContext on the
// EF Core InMemory provider. EnsureCreated applies the DbContext's HasData seeds (global dashboard, report type,
// organization categories); the rows of the ERP/HR views (clients, concepts, projects, project tasks, office
// addresses, associates) are read at start from the files under data/.
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore.Storage;
using Renrenex.Shared;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Server;

public static class RenrenexData
{
    private static readonly JsonSerializerOptions c_Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

    // registers RenrenexDbContext on a database of this server's own and fills it when the server starts
    public static IServiceCollection AddRenrenexData(this IServiceCollection services)
    {
        services.AddSingleton<InMemoryDatabaseRoot>();
        services.AddDbContext<RenrenexDbContext>((provider, options) =>
            options.UseInMemoryDatabase("renrenex", provider.GetRequiredService<InMemoryDatabaseRoot>())
                .ReplaceService<IModelCustomizer, ColumnDefaults>());
        services.AddHostedService<DataStart>();

        return services;
    }

    // SQL Server fills a column the row leaves out with the column's default (HasDefaultValue); the InMemory provider
    // has no column defaults, so here such a property gets a value generator that sets the default instead.
    private class ColumnDefaults(ModelCustomizerDependencies dependencies) : ModelCustomizer(dependencies)
    {
        public override void Customize(ModelBuilder modelBuilder, DbContext context)
        {
            base.Customize(modelBuilder, context);

            foreach (var l_Property in modelBuilder.Model.GetEntityTypes().SelectMany(fun => fun.GetDeclaredProperties()).Where(fun => !fun.IsPrimaryKey() && fun.GetDefaultValue() != null).ToList())
            {
                var l_Default = l_Property.GetDefaultValue();
                l_Property.ValueGenerated = ValueGenerated.OnAdd;
                l_Property.SetValueGeneratorFactory((_, _) => new DefaultValue(l_Default));
            }
        }
    }

    private class DefaultValue(object value) : ValueGenerator
    {
        public override bool GeneratesTemporaryValues => false;
        protected override object NextValue(EntityEntry entry) => value;
    }

    private class DataStart(IServiceProvider services, IHostEnvironment environment) : IHostedService
    {
        public Task StartAsync(CancellationToken cancellationToken)
        {
            using var l_Scope = services.CreateScope();
            var l_Db = l_Scope.ServiceProvider.GetRequiredService<RenrenexDbContext>();

            if (l_Db.Database.EnsureCreated())
            {
                var l_Folder = Path.Combine(environment.ContentRootPath, "data");
                Load<Shared.Client>(l_Db, l_Folder, "clients.json");
                Load<Concept>(l_Db, l_Folder, "concepts.json");
                Load<Project>(l_Db, l_Folder, "projects.json");
                Load<ProjectTask>(l_Db, l_Folder, "projecttasks.json");
                Load<OfficeAddress>(l_Db, l_Folder, "officeaddresses.json");
                Load<Associate>(l_Db, l_Folder, "associates.json");
                l_Db.SaveChanges();
            }

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        private static void Load<T>(RenrenexDbContext db, string folder, string file) where T : class
            => db.Set<T>().AddRange(JsonSerializer.Deserialize<List<T>>(File.ReadAllText(Path.Combine(folder, file)), c_Json));
    }
}
