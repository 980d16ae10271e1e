/*
 * Builds the Entity Framework Core model for the shared database. It maps most read-side entities
 * to keyed database views and gives many Forge, logo and settings tables SQL Server temporal
 * history. It also wires relationships with explicit delete behaviors, stores approver lists and
 * an address as JSON columns, and seeds fixed reference rows. OnConfiguring adds one warning
 * suppression on top of the options passed to the constructor. OnModelCreating configures entities
 * inline, then hands dashboards and organization categories to two private helpers before calling
 * the base implementation, and EF caches the resulting model per context type.
 */
using Microsoft.EntityFrameworkCore;
using Renrenex.Components.Dashboards.Shared;
using System.Text.Json;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Renrenex.Shared.DbAccess;

/// <summary>
/// Every DbSet below becomes part of the model, and OnModelCreating then refines how each one is
/// mapped: view or table, key, temporal history, relationships and seed data.
/// </summary>
public class RenrenexDbContext : DbContext
{
   /// <summary>
   /// EF calls this after the injected options are applied, so settings made here are layered onto
   /// whatever provider and connection the host configured.
   /// </summary>
   protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
   {
      // EF logs this warning when a query eagerly loads more than one collection navigation in a
      // single SQL query, where the joined rows can multiply. Ignoring it only silences the log
      // entry; such queries still run as one query unless a caller opts into split queries.
      optionsBuilder.ConfigureWarnings(x => x.Ignore(RelationalEventId.MultipleCollectionIncludeWarning));

      base.OnConfiguring(optionsBuilder);
   }
    /// <summary>
    /// Takes the generic options type, which is the form that dependency-injection registration of
    /// this context supplies; the provider and connection come entirely from the caller.
    /// </summary>
    public RenrenexDbContext(DbContextOptions<RenrenexDbContext> options) : base(options)
    {
    }

    // Append-Only Database View
    public DbSet<ApplicationEvent> AppEvents { get; set; }

    // Versioned Database Views
    public DbSet<Associate> Associates { get; set; }
    public DbSet<Client> Clients { get; set; }
    public DbSet<Concept> Concepts { get; set; }
    public DbSet<Project> Projects { get; set; }
    public DbSet<ProjectCondensed> ProjectNumbers { get; set; }
    public DbSet<ProjectTask> ProjectTasks { get; set; }
    public DbSet<Region> Regions { get; set; }
    public DbSet<City> Cities { get; set; }

    // Temporal Tables
    public DbSet<Transmittal> Transmittals { get; set; }

    // Non-temporal Tables
    public DbSet<TransmittalOriginal> TransmittalOriginals { get; set; }
    public DbSet<TransmittalRemarkOriginal> TransmittalRemarks { get; set; }
    public DbSet<TransmittalRecipientOriginal> TransmittalRecipients { get; set; }
    public DbSet<TransmittalRecipientAddressOriginal> TransmittalRecipientAddresses { get; set; }
    public DbSet<OfficeAddress> OfficeAddresses { get; set; }
    public DbSet<ShippingCarrier> ShippingCarriers { get; set; }

    // Forge tables
    public DbSet<ClientReportType> ClientReportTypes { get; set; }
    public DbSet<Report> Reports { get; set; }
    public DbSet<ReportClientLogo> ReportClientLogos { get; set; }
    public DbSet<Template> Templates { get; set; }
    public DbSet<Section> Sections { get; set; }
    public DbSet<Question> Questions { get; set; }
    public DbSet<Form> Forms { get; set; }
    public DbSet<FormTemplate> FormTemplates { get; set; }
    public DbSet<QuestionChoice> QuestionChoices { get; set; }
    public DbSet<QuestionAttachment> QuestionAttachments { get; set; }

    // Image Blob Storage
    public DbSet<ClientLogo> ClientLogos { get; set; }

    // User History Table
    public DbSet<UserHistory> UserHistories { get; set; }

    // System setting table
    public DbSet<SystemSetting> SystemSettings { get; set; }

    // Dashboard Settings
    public DbSet<Dashboard> Dashboards { get; set; }
    public DbSet<DashboardTile> DashboardTiles { get; set; }


    // User Settings
    public DbSet<UserSetting> UserSettings { get; set; }

    // Organizations
    public DbSet<Organization> Organizations { get; set; }
    public DbSet<OrganizationCategory> OrganizationCategorys { get; set; }
    public DbSet<Contact> Contacts { get; set; }
    public DbSet<ContactOriginal> ContactOriginals { get; set; }
    public DbSet<ContactCategory> ContactCategories { get; set; }

    // Network Resources
    public DbSet<NetworkDirectory> NetworkResources { get; set; }

    // Client Settings
    public DbSet<ClientSetting> ClientSettings { get; set; }

    // Labor Codes
    public DbSet<DisciplineLaborCode> DisciplineLaborCodes { get; set; }

    /// <summary>
    /// Entities mapped with ToView are read through the named view and are left out of migration
    /// table creation. Entities with IsTemporal get a history table plus ValidFrom/ValidTo period
    /// columns, which makes EF's temporal query operators available. The two private helpers run
    /// before base.OnModelCreating.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Define Views

        // Associate View
        modelBuilder.Entity<Associate>()
            .ToView("Associates")
            .HasQueryFilter(fun => fun.WDNumber != "0" && fun.Email.ToLower() != "donotuse@company.example")
            .HasKey(fun => new { fun.WDNumber });

        // Client View
        modelBuilder.Entity<Client>()
            .ToView("Clients")
            .HasKey(fun => fun.Code);

        // Concept View
        modelBuilder.Entity<Concept>()
            .ToView("Concepts")
            .HasKey(fun => new { fun.ClientCode, fun.Code });

        // Project View
        modelBuilder.Entity<Project>().HasKey(fun => fun.ProjectNumber);

        // ProjectCondensed View
        modelBuilder.Entity<ProjectCondensed>()
            .ToView("ProjectNumbers")
            .HasKey(fun => fun.ProjectNumber);

        // ProjectTask View
        modelBuilder.Entity<ProjectTask>()
            .ToView("ProjectTasks")
            .HasKey(fun => new { fun.ProjectNumber, fun.Number });

        // Region View
        modelBuilder.Entity<Region>().ToView("Regions")
            .HasKey(fun => new { fun.Abbreviation, fun.Type });

        // City View
        modelBuilder.Entity<City>().ToView("Cities")
            .HasKey(fun => new { fun.StateCode, fun.Name });


        // Define Tables

        modelBuilder.Entity<Transmittal>()
            .HasOne(fun => fun.Project)
            .WithMany(fun => fun.Transmittals)
            .IsRequired(false);



        // Maps to a view keyed on TransmittalID alone. The next two calls configure the same
        // entity again, and EF merges repeated fluent calls on one entity into a single
        // configuration.
        modelBuilder.Entity<TransmittalOriginal>()
            .ToView("TransmittalOriginals")
            .HasKey(fun => new { fun.TransmittalID });

        // The relationship is optional, so a recipient row whose transmittal key matches no
        // transmittal still loads, with a null Transmittal navigation.
        modelBuilder.Entity<TransmittalOriginal>()
            .HasMany(fun => fun.Recipients)
            .WithOne(fun => fun.Transmittal)
            .IsRequired(false);

        modelBuilder.Entity<TransmittalOriginal>()
            .HasMany(fun => fun.Remarks)
            .WithOne(fun => fun.Transmittal)
            .IsRequired(false);

        // The composite key lets one transmittal have many recipients while each address appears
        // at most once per transmittal; EF identity resolution treats two rows with the same pair
        // as one entity.
        modelBuilder.Entity<TransmittalRecipientOriginal>()
            .ToView("TransmittalRecipients")
            .HasKey(fun => new { fun.TransmittalID, fun.AddressID });

        modelBuilder.Entity<TransmittalRecipientAddressOriginal>()
            .ToView("TransmittalRecipientAddresses")
            .HasKey(fun => new { fun.AddressID });

        modelBuilder.Entity<OfficeAddress>()
            .ToView("OfficeAddresses")
            .HasKey(fun => new { fun.Id });

        modelBuilder.Entity<ShippingCarrier>()
            .ToView("ShippingCarriers")
            .HasKey(fun => new { fun.Id });

        modelBuilder.Entity<TransmittalRemarkOriginal>()
            .ToView("TransmittalRemarks")
            .HasKey(fun => new { fun.TransmittalID, fun.AddressID });

        // Page 2 work related to client approval
        modelBuilder.Entity<Form>()
            .ToTable("Forms",
                fun => fun.IsTemporal(ttb =>
                {
                    // Names the history table and the period column names explicitly, so the SQL
                    // Server objects keep these names rather than EF defaults. Each FormTemplates
                    // block below follows this same pattern with its own history table.
                    ttb.UseHistoryTable("FormsHistory");
                    ttb
                        .HasPeriodStart("ValidFrom");
                    ttb
                        .HasPeriodEnd("ValidTo");
                }));

        modelBuilder.Entity<FormTemplate>()
           .ToTable("FormTemplates",
                fun => fun.IsTemporal(ttb =>
                {
                    ttb.UseHistoryTable("FormTemplatesHistory");
                    ttb
                        .HasPeriodStart("ValidFrom");
                    ttb
                        .HasPeriodEnd("ValidTo");
                }));

        // the approver list is stored as JSON and read back into a list
        modelBuilder.Entity<FormTemplate>()
            .Property(p => p.Approvers)
            .HasConversion(
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions?)null),
                v => JsonSerializer.Deserialize<ICollection<Associate>>(v, (JsonSerializerOptions?)null)!,
                new ValueComparer<ICollection<Associate>>(
                    (c1, c2) => c1!.SequenceEqual(c2!),
                    c => c.Aggregate(0, (a, v) => HashCode.Combine(a, v.GetHashCode())),
                    c => c.ToList()));

        // Converts the Form approver list to and from a JSON string, the same way FormTemplate
        // does above. The comparer treats two lists as equal only when they have the same elements
        // in the same order, so reordering approvers counts as a change. The snapshot is a new
        // list holding the same element objects, which means adds, removes and reorders are
        // detected by comparison against it.
        modelBuilder.Entity<Form>()
            .Property(p => p.Approvers)
            .HasConversion(
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions?)null),
                v => JsonSerializer.Deserialize<ICollection<Associate>>(v, (JsonSerializerOptions?)null)!,
                new ValueComparer<ICollection<Associate>>(
                    (c1, c2) => c1!.SequenceEqual(c2!),
                    c => c.Aggregate(0, (a, v) => HashCode.Combine(a, v.GetHashCode())),
                    c => c.ToList()));

        // Each Section row has its own history table. Together with the temporal Questions and
        // QuestionChoices tables, this lets the content of a section be read as of an earlier
        // point in time.
        modelBuilder.Entity<Section>()
            .ToTable("Sections",
                fun => fun.IsTemporal(ttb =>
                {
                    ttb.UseHistoryTable("SectionsHistory");
                    ttb
                        .HasPeriodStart("ValidFrom");
                    ttb
                        .HasPeriodEnd("ValidTo");
                }));

        // Section has four optional parents: Report, Template, FormTemplate and Form, each
        // configured below with cascade. Deleting any one parent deletes its sections, and the
        // cascades further down then remove those sections' questions and choices. For example,
        // deleting a Report removes its Sections, then their Questions, then those questions'
        // QuestionChoices.
        modelBuilder.Entity<Section>()
                .HasOne(fun => fun.Report)
                .WithMany(fun => fun.Sections)
                .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<Section>()
                .HasOne(fun => fun.Template)
                .WithMany(fun => fun.Sections)
                .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<Section>()
                .HasOne(fun => fun.FormTemplate)
                .WithMany(fun => fun.Sections)
                .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<Section>()
                .HasOne(fun => fun.Form)
                .WithMany(fun => fun.Sections)
                .OnDelete(DeleteBehavior.Cascade);

        // The temporal mapping and the Section relationship are chained on one builder. Deleting a
        // section cascades to its questions, and those deletions are recorded in QuestionsHistory.
        modelBuilder.Entity<Question>()
            .ToTable("Questions",
                fun => fun.IsTemporal(ttb =>
                {
                    ttb.UseHistoryTable("QuestionsHistory");
                    ttb
                        .HasPeriodStart("ValidFrom");
                    ttb
                        .HasPeriodEnd("ValidTo");
                }))
                .HasOne(fun => fun.Section)
                .WithMany(fun => fun.Questions)
                .OnDelete(DeleteBehavior.Cascade);

        // Choices hang off a question through the Choices collection; cascade means a choice never
        // outlives its question.
        modelBuilder.Entity<QuestionChoice>()
            .ToTable("QuestionChoices",
                fun => fun.IsTemporal(ttb =>
                {
                    ttb.UseHistoryTable("QuestionChoicesHistory");
                    ttb
                        .HasPeriodStart("ValidFrom");
                    ttb
                        .HasPeriodEnd("ValidTo");
                }))
                .HasOne(fun => fun.Question)
                .WithMany(fun => fun.Choices)
                .OnDelete(DeleteBehavior.Cascade);

        // NoAction leaves the database constraint in charge, so deleting a ClientReportType that
        // templates still reference is rejected by the database. EF does not null out or delete
        // those templates first.
        modelBuilder.Entity<Template>()
            .HasOne(fun => fun.ClientReportType)
            .WithMany(fun => fun.Templates)
            .OnDelete(DeleteBehavior.NoAction);

        // With ClientSetNull, EF nulls the Template key on reports it is tracking when their
        // template is deleted. The database constraint takes no action, so a report row not loaded
        // into the context still blocks the delete.
        modelBuilder.Entity<Report>()
            .HasOne(fun => fun.Template)
            .WithMany(fun => fun.Reports)
            .OnDelete(DeleteBehavior.ClientSetNull);

        // No inverse collection is named here, so this is a one-way navigation from Report to
        // Project, and the foreign key comes from convention.
        modelBuilder.Entity<Report>()
            .HasOne(fun => fun.Project);

        // Stores the cover sheet address as a JSON string. Equality and hashing both compare the
        // serialized text, so two Address objects with identical field values count as equal even
        // when they are different instances. The snapshot is a deep copy made by serializing and
        // deserializing, so editing a field inside the existing Address object is detected as a
        // change.
        modelBuilder.Entity<Report>()
            .Property(p => p.CoverSheetAddress)
            .HasConversion(
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions?)null),
                v => JsonSerializer.Deserialize<Address>(v, (JsonSerializerOptions?)null)!,
                new ValueComparer<Address>(
                    (a1, a2) => JsonSerializer.Serialize(a1, (JsonSerializerOptions?)null) == JsonSerializer.Serialize(a2, (JsonSerializerOptions?)null),
                    a => JsonSerializer.Serialize(a, (JsonSerializerOptions?)null).GetHashCode(),
                    a => JsonSerializer.Deserialize<Address>(JsonSerializer.Serialize(a, (JsonSerializerOptions?)null), (JsonSerializerOptions?)null)!));

        // particulars on clientlogo table
        modelBuilder.Entity<ReportClientLogo>()
            .ToTable("ReportClientLogos",
                fun => fun.IsTemporal(ttb =>
                {
                    ttb.UseHistoryTable("ReportClientLogosHistory");
                    ttb
                        .HasPeriodStart("ValidFrom");
                    ttb
                        .HasPeriodEnd("ValidTo");
                }));


        // Logo images get their own temporal history, separate from the ReportClientLogos table
        // configured above.
        modelBuilder.Entity<ClientLogo>()
            .ToTable("ClientLogos",
                fun => fun.IsTemporal(ttb =>
                {
                    ttb.UseHistoryTable("ClientLogosHistory");
                    ttb
                        .HasPeriodStart("ValidFrom");
                    ttb
                        .HasPeriodEnd("ValidTo");
                }));


        // user history
        modelBuilder.Entity<UserHistory>()
            .HasOne(fun => fun.Report)
            .WithMany(fun => fun.UserHistories);

        // Together with the Report relationship above, a UserHistory row can point to a report, a
        // template, or both. Delete behavior for both relationships is left to EF conventions.
        modelBuilder.Entity<UserHistory>()
            .HasOne(fun => fun.Template)
            .WithMany(fun => fun.UserHistories);

        // ClientReportType which is seeded
        var tmstm = new DateTime(1981, 07, 07);
        // Seed rows are written by migrations. An anonymous object is used so that values can be
        // given without constructing the entity type. The timestamp is a constant, which keeps the
        // seed values identical on every model build, so new migrations do not see this row as
        // changed.
        modelBuilder.Entity<ClientReportType>().HasData(
            new
            {
                Id = 1,
                Name = "due diligence",
                Description = "due diligence",
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            });

        // Both Template and Report default to the seeded type with Id 1. A new Template saved with
        // ClientReportTypeId left at 0 has that column omitted from the INSERT, so the database
        // stores 1 and the row refers to the seeded type.
        modelBuilder.Entity<Template>()
            .Property(fun => fun.ClientReportTypeId)
            .HasDefaultValue(1);
        modelBuilder.Entity<Report>()
            .Property(fun => fun.ClientReportTypeId)
            .HasDefaultValue(1);


        modelBuilder.Entity<Transmittal>()
            .HasOne(fun => fun.Project);


        // Contact has no key, so EF can query the view but cannot track changes to these rows or
        // save them. ContactOriginal, on the next line, is the keyed mapping of the same kind of
        // data.
        modelBuilder.Entity<Contact>().ToView("Contacts").HasNoKey();
        modelBuilder.Entity<ContactOriginal>().ToView("ContactOriginals").HasKey(fun => fun.ContactID);
        // The key property is configured by its own name here, because the conventional "Id" or
        // "CategoryId" name would not be picked up for this property.
        modelBuilder.Entity<ContactCategory>().ToView("ContactCategories").HasKey(fun => fun.CatagoryId);

        // Client settings keep a full history of changes in ClientSettingsHistory, using the same
        // period columns as the Forge tables.
        modelBuilder.Entity<ClientSetting>()
            .ToTable("ClientSettings",
                fun => fun.IsTemporal(ttb =>
                {
                    ttb.UseHistoryTable("ClientSettingsHistory");
                    ttb
                        .HasPeriodStart("ValidFrom");
                    ttb
                        .HasPeriodEnd("ValidTo");
                }));

        // No explicit configuration is applied; the entity is mapped purely by EF conventions, as
        // it already is through its DbSet.
        modelBuilder.Entity<DisciplineLaborCode>();

        // Dashboards are built first and organization categories second. The two helpers touch
        // disjoint entities, so swapping them would not change the model.
        BuildDashboards(modelBuilder);

        BuildOrganizations(modelBuilder);

        base.OnModelCreating(modelBuilder);
    }

    /// <summary>
    /// Configures the single table that stores all dashboard tiles. TileType is the discriminator
    /// column: the base type stores a fixed marker, and each subtype stores its own full CLR type
    /// name, a semicolon, and a component type name. For example, a notes tile row holds the
    /// DashboardTile_Notes full name followed by ";Renrenex.Components.Dashboards.Tiles.NotesTile".
    /// Renaming or moving a subtype's namespace changes the expected value, and existing rows would
    /// then no longer match any type. Because every subtype shares the table, all seeded tiles
    /// share one key space; ids 1 through 12 are each used once.
    /// </summary>
    private void BuildDashboards(ModelBuilder modelBuilder)
    {
        var tmstm = new DateTime(1981, 07, 07);
        // Tiles belong to exactly one dashboard through Tiles/Dashboard, and deleting a dashboard
        // deletes all of its tiles.
        modelBuilder.Entity<Dashboard>()
            .HasMany(fun => fun.Tiles)
            .WithOne(fun => fun.Dashboard)
            .OnDelete(DeleteBehavior.Cascade);

        // The seeded global dashboard uses the same constant timestamp as the other seed rows, so
        // repeated migrations do not report it as modified.
        modelBuilder.Entity<Dashboard>().HasData(new Dashboard[] {
            new Dashboard
            {
                // Every seeded tile below sets DashboardId to this id. The dashboard must be
                // seeded in the same model so that the tile rows' foreign keys resolve.
                Id = 1,
                Name = "global dashboard",
                IsGlobal = true,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            }
        });

        // Define TPH table inheritance scheme and base table
        modelBuilder.Entity<DashboardTile>()
            .HasDiscriminator(fun => fun.TileType)
            .HasValue<DashboardTile>("base_tile")
            .HasValue<DashboardTile_Associate>(typeof(DashboardTile_Associate).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.CurrentAssociateTile")
            .HasValue<DashboardTile_DateTime>(typeof(DashboardTile_DateTime).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.DateTimeTile")
            .HasValue<DashboardTile_Notes>(typeof(DashboardTile_Notes).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.NotesTile")
            .HasValue<DashboardTile_QuickLink>(typeof(DashboardTile_QuickLink).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.QuickLinkTile")
            .HasValue<DashboardTile_CalendarUpcoming>(typeof(DashboardTile_CalendarUpcoming).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.UpcomingCalendarTitle")
            .HasValue<DashboardTile_QualityControl>(typeof(DashboardTile_QualityControl).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.QualityControlTile")
            .HasValue<DashboardTile_Phonelist>(typeof(DashboardTile_Phonelist).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.PhoneListTile")
            .HasValue<DashboardTile_People>(typeof(DashboardTile_People).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.PeopleTile")
            .HasValue<DashboardTile_Activities>(typeof(DashboardTile_Activities).FullName + ";" + "Renrenex.Components.Dashboards.Tiles.AppActivitiesTile");

        // default values
        modelBuilder.Entity<DashboardTile>().Property(fun => fun.CanResize).HasDefaultValue(true);
        // Zero is stored as the database default for all four size limits. A tile inserted without
        // values for them gets 0 from the database.
        modelBuilder.Entity<DashboardTile>().Property(fun => fun.MaxWidth).HasDefaultValue(0);
        modelBuilder.Entity<DashboardTile>().Property(fun => fun.MinWidth).HasDefaultValue(0);
        modelBuilder.Entity<DashboardTile>().Property(fun => fun.MaxHeight).HasDefaultValue(0);
        modelBuilder.Entity<DashboardTile>().Property(fun => fun.MinHeight).HasDefaultValue(0);
        // These defaults are configured on the derived DateTime type, but the columns live in the
        // shared tile table. The seeded DateTime tiles below give no Width or Height.
        modelBuilder.Entity<DashboardTile_DateTime>().Property(fun => fun.Height).HasDefaultValue(1);
        modelBuilder.Entity<DashboardTile_DateTime>().Property(fun => fun.Width).HasDefaultValue(2);
        // Both open-mode flags default to false in the database, so a quick link opens neither in
        // a tab nor in a window unless it is set explicitly.
        modelBuilder.Entity<DashboardTile_QuickLink>().Property(fun => fun.OpenInTab).HasDefaultValue(false);
        modelBuilder.Entity<DashboardTile_QuickLink>().Property(fun => fun.OpenInWindow).HasDefaultValue(false);


        // Build default values - global dashboard id 1
        modelBuilder.Entity<DashboardTile_QualityControl>().HasData(
            new
            {
                Id = 11, // see _PredefinedTiles.RecordTypeId, start at 11
                DashboardId = 1, // see _PredefinedTiles.RecordDashboardId
                Name = "quality control",
                Description = "quality control review packages that are due soon",
                Left = 8, // see column on 14X18 grid
                Top = 1,
                Width = 4,
                Height = 4,
                CanResize = true,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            });

        // Build default values - global dashboard id 1
        modelBuilder.Entity<DashboardTile_CalendarUpcoming>().HasData(
            new
            {
                Id = 1, // see _PredefinedTiles.RecordTypeId, start at 1
                DashboardId = 1,
                Name = "calendar",
                Description = "upcoming events",
                Left = 4,
                Top = 1,
                Width = 4,
                Height = 4,
                CanResize = true,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            });

        // Build default values - global dashboard id 1
        modelBuilder.Entity<DashboardTile_Phonelist>().HasData(
            new
            {
                Id = 2, // see _PredefinedTiles.RecordTypeId, start at 2
                DashboardId = 1,
                Name = "phone list",
                Left = 1,
                Top = 11,
                Width = 7,
                Height = 6,
                CanResize = true,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            });

        // Build default values - global dashboard id 1
        modelBuilder.Entity<DashboardTile_QuickLink>().HasData(
            new
            {
                Id = 3, // see _PredefinedTiles.RecordTypeId, start at 3
                DashboardId = 1,
                Name = "the red thread",
                Description = "company intranet",
                Left = 1,
                Top = 5,
                Width = 1,
                Height = 2,
                CanResize = true,
                Href = "http://intranet.company.example",
                OpenInTab = false,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            },
            new
            {
                Id = 4, // see _PredefinedTiles.RecordTypeId, start at 4
                DashboardId = 1,
                Name = "travel request",
                Description = "create a new form",
                Left = 1,
                Top = 7,
                Width = 1,
                Height = 2,
                Href = "forge/forms/new/2",
                OpenInTab = false,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            },
            new
            {
                Id = 5, // see _PredefinedTiles.RecordTypeId, start at 5
                DashboardId = 1,
                Name = "rendering request",
                Description = "create a new form",
                Left = 2,
                Top = 7,
                Width = 1,
                Height = 2,
                Href = "forge/forms/new/1",
                OpenInTab = false,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            },
            new
            {
                Id = 6, // see _PredefinedTiles.RecordTypeId, start at 6
                DashboardId = 1,
                Name = "client report",
                Left = 1,
                Top = 9,
                Width = 1,
                Height = 2,
                Href = "forge/reports/new/1",
                OpenInTab = false,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            },
            new
            {
                Id = 7, // see _PredefinedTiles.RecordTypeId, start at 7
                DashboardId = 1,
                Name = "client report",
                Left = 2,
                Top = 9,
                Width = 1,
                Height = 2,
                Href = "forge/reports/new/2",
                OpenInTab = false,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            });

        // Build default values - global dashboard id 1
        modelBuilder.Entity<DashboardTile_DateTime>().HasData(
            new
            {
                Id = 8, // see _PredefinedTiles.RecordTypeId, start at 8
                DashboardId = 1,
                Name = "columbus",
                Left = 8,
                Top = 11,
                TimeZone = "America/New_York",
                Military = false,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            },
            new
            {
                Id = 9, // see _PredefinedTiles.RecordTypeId, start at 9
                DashboardId = 1,
                Name = "irvine",
                Left = 8,
                Top = 13,
                TimeZone = "America/Los_Angeles",
                Military = false,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            },
            new
            {
                Id = 10, // see _PredefinedTiles.RecordTypeId, start at 10
                DashboardId = 1,
                Name = "mumbai",
                Left = 8,
                Top = 15,
                TimeZone = "Asia/Calcutta",
                Military = false,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            });

        // Build default values - global dashboard id 1
        modelBuilder.Entity<DashboardTile_Associate>().HasData(
            new
            {
                Id = 12, // see _PredefinedTiles.RecordTypeId, start at 12
                DashboardId = 1,
                Name = "my associate",
                Description = "",
                Left = 1,
                Top = 1,
                Width = 4,
                Height = 3,
                CanResize = true,
                Created = tmstm,
                CreatedBy = "admin@company.example",
                Modified = tmstm,
                ModifiedBy = "admin@company.example",
            });
    }


    /// <summary>
    /// Seeds the fixed list of organization categories. This is the only configuration applied to
    /// organizations in this model.
    /// </summary>
    private void BuildOrganizations(ModelBuilder modelBuilder)
    {
        // Ids run from 1 to 11 with no gaps. Any added category needs a new unique id, and editing
        // a name here produces a migration that updates the existing row rather than inserting a
        // new one.
        modelBuilder.Entity<OrganizationCategory>().HasData(
            new OrganizationCategory() { Id = 1, Name = "Client" },
            new OrganizationCategory() { Id = 2, Name = "Consultant" },
            new OrganizationCategory() { Id = 3, Name = "Client Vendor" },
            new OrganizationCategory() { Id = 4, Name = "Supplier" },
            new OrganizationCategory() { Id = 5, Name = "General Contractor" },
            new OrganizationCategory() { Id = 6, Name = "Sub Contractor" },
            new OrganizationCategory() { Id = 7, Name = "AHJ" },
            new OrganizationCategory() { Id = 8, Name = "Other" },
            new OrganizationCategory() { Id = 9, Name = "Attorney" },
            new OrganizationCategory() { Id = 10, Name = "Utilities" },
            new OrganizationCategory() { Id = 11, Name = "Tenant Coordinator" }
            );
    }
}
