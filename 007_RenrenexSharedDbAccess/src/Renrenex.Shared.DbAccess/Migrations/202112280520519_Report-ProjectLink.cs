/*
 * Records one Entity Framework Core migration for SQL Server, together with the full model it
 * leaves behind. Up adds a non-unique index on the ProjectNumber column of Reports, and Down
 * removes that same index, so the two must name the same index and table to stay exact inverses.
 * BuildTargetModel rebuilds the whole entity model by string names in three passes. The first pass
 * sets columns, keys, indexes and the table or view mapping for each entity; the second adds
 * relationships; the third adds the principal-side navigations. Entities mapped with ToView are
 * read from existing views and are not created by migrations, while those mapped with ToTable are
 * real tables, several of them temporal with history tables.
 */
namespace Renrenex.Shared.DbAccess.Migrations
{
    using System;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Microsoft.EntityFrameworkCore.Migrations;
    
    /// <summary>
    /// The DbContext attribute ties this migration to RenrenexDbContext. The Migration attribute
    /// gives the id that the migrations history table stores once the migration has run. Migrations
    /// are applied in the order of their ids, which sort by their numeric prefix, so this id fixes
    /// where the index change falls among the others.
    /// </summary>
    [DbContext(typeof(RenrenexDbContext))]
    [Migration("20211228052051_Report-ProjectLink")]
    public class ReportProjectLink : Migration
    {
        /// <summary>
        /// Applies the change as a single call that adds an index. No columns or constraints are
        /// touched, so existing rows in Reports keep their data and only the index structure is
        /// built over them.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates a non-unique index named IX_Reports_ProjectNumber on Reports(ProjectNumber),
            // so lookups and joins by project number can seek instead of scanning the table. The
            // column is nvarchar(9) in the model, so each key entry is at most 9 characters at two
            // bytes each, which is 18 bytes and well within SQL Server's index key size; an
            // nvarchar(max) column could not be an index key at all. Duplicates are allowed
            // because many reports may point at one project.
            migrationBuilder.CreateIndex("IX_Reports_ProjectNumber", "Reports", "ProjectNumber");
        }
        /// <summary>
        /// Reverses Up so the database can be rolled back past this migration. It must remove
        /// exactly what Up added and nothing more.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the index using the same name and table that Up used; if either string
            // differed, the drop would target an index that does not exist. Dropping the index
            // leaves the rows in Reports unchanged.
            migrationBuilder.DropIndex("IX_Reports_ProjectNumber", "Reports");
        }
        /// <summary>
        /// Builds the model as it stands once this migration has run. Entity types, properties and
        /// navigations are named by strings rather than CLR types, so this model does not depend on
        /// how the entity classes later change. Later passes reopen the same entity with another
        /// Entity call by name, which adds to that entity's configuration rather than replacing it.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // These are model-wide annotations. 128 is the longest identifier SQL Server accepts,
            // so generated names for keys and indexes are kept within it. ProductVersion records
            // which tool release produced the model. The identity-column strategy makes integer
            // keys generated on add become IDENTITY columns unless an entity sets otherwise.
            modelBuilder.HasAnnotation("Relational:MaxIdentifierLength", 128).HasAnnotation("ProductVersion", "6.0.0-preview.7.21378.4").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
            // Address is mapped to the Addresses view, so migrations neither create nor change it;
            // the columns below only tell EF Core how to read it. It is the principal for Contact,
            // TransmittalRecipient and TransmittalRemark, which all point at AddressID.
            modelBuilder.Entity("Renrenex.Shared.Address", delegate(EntityTypeBuilder b)
            {
                // AddressID is the key and carries the identity annotation. Because Address is a
                // view mapping, no IDENTITY column is created from this line.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("AddressID"), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Address1"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Address2"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Address3"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("City"), "nvarchar(max)");
                // datetime2 is used for every DateTime in this model. It covers the full range of
                // .NET DateTime, so no value is lost on the way in or out.
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Email"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Extension"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Fax"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Mobile"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Notes"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Pager"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Phone"), "nvarchar(max)");
                // RegionID is a plain int with no relationship configured. Region's key is the
                // pair (Abbreviation, Type), which a single int column could not reference anyway.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("RegionID"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Zip"), "nvarchar(max)");
                b.HasKey("AddressID");
                RelationalEntityTypeBuilderExtensions.ToView(b, "Addresses");
            });
            // ApplicationEvent is stored in a table named AppEvents because ToTable overrides the
            // name the conventions would pick. It has no relationship to any other entity.
            modelBuilder.Entity("Renrenex.Shared.ApplicationEvent", delegate(EntityTypeBuilder b)
            {
                // ValueGeneratedOnAdd with the identity strategy means SQL Server assigns Id on
                // insert. EF Core sends no value for Id and takes the generated one back.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                // IsRequired makes CreatedBy NOT NULL. Event and Message are left nullable, so an
                // event row can be saved with either of them empty.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Event"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Message"), "nvarchar(max)");
                b.HasKey("Id");
                RelationalEntityTypeBuilderExtensions.ToTable(b, "AppEvents");
            });
            // Attachment maps to the FileAttachments table. It can belong to a Question, a Report,
            // both or neither, since both foreign keys below are nullable.
            modelBuilder.Entity("Renrenex.Shared.Attachment", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                // Deleted and DeletedBy are nullable while Created and Modified are not, so every
                // row has creation and change times but may have no deletion time.
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Extention"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("IsHidden"), "bit");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("NumberOfPages"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Path"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("QuestionId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("ReportId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("SafeFileName"), "nvarchar(max)");
                // Size is a long stored as bigint, so a value such as 3,000,000,000, beyond int's
                // limit of about 2.1 billion, still fits.
                RelationalPropertyBuilderExtensions.HasColumnType<long>(b.Property<long>("Size"), "bigint");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Status"), "int");
                b.HasKey("Id");
                // These two indexes back the QuestionId and ReportId foreign keys configured
                // further down. EF Core adds an index for each foreign key column by convention,
                // so finding the attachments of one question or report does not scan the table.
                b.HasIndex("QuestionId");
                b.HasIndex("ReportId");
                RelationalEntityTypeBuilderExtensions.ToTable(b, "FileAttachments");
            });
            // City is read from the Cities view and keyed by the pair (StateCode, Name). Two
            // cities may therefore share a name as long as their state codes differ.
            modelBuilder.Entity("Renrenex.Shared.City", delegate(EntityTypeBuilder b)
            {
                // StateCode and Name are nvarchar(450) rather than nvarchar(max) because they form
                // the key. 450 characters at two bytes each is 900 bytes, which fits in an index
                // key, while nvarchar(max) cannot be a key column.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("StateCode"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("AreaCode"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("County"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("GMTOffset"), "int");
                // Latitude and Longitude map double to float, SQL Server's 8-byte floating-point
                // type, so no precision is lost between the two.
                RelationalPropertyBuilderExtensions.HasColumnType<double>(b.Property<double>("Latitude"), "float");
                RelationalPropertyBuilderExtensions.HasColumnType<double>(b.Property<double>("Longitude"), "float");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ZipCode"), "nvarchar(max)");
                b.HasKey("StateCode", "Name");
                RelationalEntityTypeBuilderExtensions.ToView(b, "Cities");
            });
            // Client comes from the Clients view and is keyed by Code alone. Status here is text,
            // unlike the int Status columns on Attachment and Report.
            modelBuilder.Entity("Renrenex.Shared.Client", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Code"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Status"), "nvarchar(max)");
                b.HasKey("Code");
                RelationalEntityTypeBuilderExtensions.ToView(b, "Clients");
            });
            // ClientLogo is a temporal table. SQL Server keeps each row's earlier states in
            // ClientLogosHistory, stamped with the period columns ValidFrom and ValidTo.
            modelBuilder.Entity("Renrenex.Shared.ClientLogo", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                // ClientCode and ConceptCode are required text, but no relationship to Client or
                // Concept is configured. The database therefore does not tie them to any row in
                // those views.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ClientCode").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ConceptCode").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("FileName").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                // ValidFrom and ValidTo are marked ValueGeneratedOnAddOrUpdate because SQL Server
                // writes the period columns itself on every insert and update. EF Core leaves them
                // to the database instead of sending values.
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidFrom").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidFrom");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidTo").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidTo");
                b.HasKey("Id");
                // ToTable with a null schema maps to ClientLogos in the database's default schema.
                // The second ToTable call then configures that same table rather than naming a new
                // one.
                RelationalEntityTypeBuilderExtensions.ToTable(b, "ClientLogos", (string)null);
                RelationalEntityTypeBuilderExtensions.ToTable(b, delegate(TableBuilder tb)
                {
                    // IsTemporal makes the table system-versioned. When a row is updated or
                    // deleted, its previous state moves to the history table with its ValidTo
                    // closed, while the current row keeps ValidTo at the maximum datetime2 value.
                    SqlServerTableBuilderExtensions.IsTemporal(tb, delegate(TemporalTableBuilder ttb)
                    {
                        // ClientLogosHistory receives the old row states. SQL Server requires a
                        // history table to have the same columns as its current table.
                        ttb.UseHistoryTable("ClientLogosHistory");
                        // HasPeriodStart and HasPeriodEnd tie the two DateTime properties above to
                        // the period start and end, and keep the column names ValidFrom and
                        // ValidTo in both tables.
                        ttb.HasPeriodStart("ValidFrom").HasColumnName("ValidFrom");
                        ttb.HasPeriodEnd("ValidTo").HasColumnName("ValidTo");
                    });
                });
            });
            // Concept comes from the Concepts view and is keyed by (ClientCode, Code). A concept
            // code only has to be unique within one client: code X under client A and code X under
            // client B are two different rows.
            modelBuilder.Entity("Renrenex.Shared.Concept", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ClientCode"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Code"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Status"), "nvarchar(max)");
                b.HasKey("ClientCode", "Code");
                RelationalEntityTypeBuilderExtensions.ToView(b, "Concepts");
            });
            // Contact comes from the Contacts view and is tied one-to-one to Address through
            // AddressID. The unique index below is what makes the link one-to-one rather than
            // many-to-one, since no two contacts may hold the same AddressID.
            modelBuilder.Entity("Renrenex.Shared.Contact", delegate(EntityTypeBuilder b)
            {
                // ContactID is the key and, like AddressID on Address, carries the identity
                // annotation. It belongs to a view mapping, so the column is only read.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("ContactID"), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Address1"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Address2"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Address3"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("AddressID"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Category"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("City"), "nvarchar(max)");
                // ClientCode and ConceptCode here are nvarchar(max) and are not linked to Client
                // or Concept by any relationship in this model.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ClientCode"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ConceptCode"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Email"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Extension"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("FirstName"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("LastName"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Mobile"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("NickName"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Notes"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Phone"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Salutation"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("State"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("StateAbv"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Title"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Zip"), "nvarchar(max)");
                b.HasKey("ContactID");
                b.HasIndex("AddressID").IsUnique(true);
                RelationalEntityTypeBuilderExtensions.ToView(b, "Contacts");
            });
            // Entitlement is a table row placed under one EntitlementFolder through the required
            // FolderId. It also carries its own required ClientCode, ConceptCode and
            // ProjectNumber.
            modelBuilder.Entity("Renrenex.Shared.Entitlement", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ClientCode").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ConceptCode").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("FileName").IsRequired(true), "nvarchar(max)");
                // FolderId is a non-nullable int, which makes the link to EntitlementFolder
                // required. An entitlement cannot be saved without a folder, and the cascade set
                // further down deletes entitlements together with their folder.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("FolderId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                // ProjectNumber is required but nvarchar(max) and has no relationship to Project.
                // Report.ProjectNumber, by contrast, is bounded and indexed.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProjectNumber").IsRequired(true), "nvarchar(max)");
                b.HasKey("Id");
                b.HasIndex("FolderId");
                RelationalEntityTypeBuilderExtensions.ToTable(b, "Entitlements");
            });
            // EntitlementFolder forms a tree through the nullable ParentId. A folder whose
            // ParentId is null is a root, and every other folder points at its parent in the same
            // table.
            modelBuilder.Entity("Renrenex.Shared.EntitlementFolder", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ClientCode").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ConceptCode").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("FullPath").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("ParentId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProjectNumber").IsRequired(true), "nvarchar(max)");
                b.HasKey("Id");
                // The index on ParentId serves reads of a folder's Children through the
                // self-reference set up further down.
                b.HasIndex("ParentId");
                RelationalEntityTypeBuilderExtensions.ToTable(b, "EntitlementFolders");
            });
            // Project comes from the Projects view and is keyed by ProjectNumber as nvarchar(450).
            // Report points at it through its own ProjectNumber, which is the column the index in
            // Up covers.
            modelBuilder.Entity("Renrenex.Shared.Project", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProjectNumber"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Address"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("BillingContact"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("City"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ClientCode"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ConceptCode"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Country"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("County"), "nvarchar(max)");
                // Created is nullable here, unlike the Created columns of the tables, so a project
                // row may come back with no creation time.
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("FolderDescription"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("FolderName"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("PoNumber"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProfitCenter"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProjectSize"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProjectType"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("SiteType"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("State"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Status"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("StoreNumber"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Zip"), "nvarchar(max)");
                b.HasKey("ProjectNumber");
                RelationalEntityTypeBuilderExtensions.ToView(b, "Projects");
            });
            // ProjectTask is keyed by (ProjectNumber, Number), so the same task number can repeat
            // across projects. No relationship to Project is configured, so the shared
            // ProjectNumber is not navigable in the model.
            modelBuilder.Entity("Renrenex.Shared.ProjectTask", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProjectNumber"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Number"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("BillingContact"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("IsRate"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Status"), "nvarchar(max)");
                // poNumber keeps its lower-case first letter as the column name because no
                // HasColumnName changes it. Reads depend on the view exposing a column by that
                // name.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("poNumber"), "nvarchar(max)");
                b.HasKey("ProjectNumber", "Number");
                RelationalEntityTypeBuilderExtensions.ToView(b, "ProjectTasks");
            });
            // Question is a temporal table arranged as a tree. ParentId points at another question
            // and SectionId places the question in a Section, and both are nullable.
            modelBuilder.Entity("Renrenex.Shared.Question", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                // The bool flags here are bit columns, which SQL Server stores as 0 or 1 and EF
                // Core reads as false or true.
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("AllowNotApplicable"), "bit");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Comments"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("IncludeInExecutiveSummary"), "bit");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Inquiry").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("IsRequired"), "bit");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("NotApplicable"), "bit");
                // OriginalQuestionId is a non-nullable int with no relationship configured, so the
                // database does not check that it names an existing question.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("OriginalQuestionId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("ParentId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("SectionId"), "int");
                // SortOrder is an ordinary int with no uniqueness rule, so two questions may hold
                // the same order value.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("SortOrder"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Type"), "int");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidFrom").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidFrom");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidTo").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidTo");
                b.HasKey("Id");
                b.HasIndex("ParentId");
                b.HasIndex("SectionId");
                // Questions follows the same temporal pattern as ClientLogos, with
                // QuestionsHistory receiving earlier row states.
                RelationalEntityTypeBuilderExtensions.ToTable(b, "Questions", (string)null);
                RelationalEntityTypeBuilderExtensions.ToTable(b, delegate(TableBuilder tb)
                {
                    SqlServerTableBuilderExtensions.IsTemporal(tb, delegate(TemporalTableBuilder ttb)
                    {
                        ttb.UseHistoryTable("QuestionsHistory");
                        ttb.HasPeriodStart("ValidFrom").HasColumnName("ValidFrom");
                        ttb.HasPeriodEnd("ValidTo").HasColumnName("ValidTo");
                    });
                });
            });
            // QuestionChoice belongs to a Question through the nullable QuestionId. It is temporal
            // as well, with its own history table.
            modelBuilder.Entity("Renrenex.Shared.QuestionChoice", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Answer"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Choice"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                // OriginalChoiceId matches OriginalQuestionId in form: a plain int without a
                // relationship.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("OriginalChoiceId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Property"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("QuestionId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("SortOrder"), "int");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidFrom").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidFrom");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidTo").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidTo");
                b.HasKey("Id");
                b.HasIndex("QuestionId");
                RelationalEntityTypeBuilderExtensions.ToTable(b, "QuestionChoices", (string)null);
                RelationalEntityTypeBuilderExtensions.ToTable(b, delegate(TableBuilder tb)
                {
                    SqlServerTableBuilderExtensions.IsTemporal(tb, delegate(TemporalTableBuilder ttb)
                    {
                        ttb.UseHistoryTable("QuestionChoicesHistory");
                        ttb.HasPeriodStart("ValidFrom").HasColumnName("ValidFrom");
                        ttb.HasPeriodEnd("ValidTo").HasColumnName("ValidTo");
                    });
                });
            });
            // Region comes from the Regions view and is keyed by (Abbreviation, Type). One
            // abbreviation can appear once per Type value, so the same abbreviation under Type 1
            // and under Type 2 forms two rows.
            modelBuilder.Entity("Renrenex.Shared.Region", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Abbreviation"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Type"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name"), "nvarchar(max)");
                b.HasKey("Abbreviation", "Type");
                RelationalEntityTypeBuilderExtensions.ToView(b, "Regions");
            });
            // Report is the entity this migration changes. It is a temporal table whose required
            // ProjectNumber links it to Project, with an optional TemplateId link to Template.
            modelBuilder.Entity("Renrenex.Shared.Report", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Client"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Concept"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ExecutiveSummary"), "nvarchar(max)");
                // LastTemplateSync is non-nullable while Published is nullable, so of these two
                // dates only Published can be left empty.
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("LastTemplateSync"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                // HasMaxLength(250) and the nvarchar(250) type agree. SQL Server rejects a longer
                // Name on insert or update with a truncation error rather than saving part of it.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name").IsRequired(true).HasMaxLength(250), "nvarchar(250)");
                // ProjectNumber is capped at nine characters, which keeps every entry in the new
                // index key at 18 bytes or less.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProjectNumber").IsRequired(true).HasMaxLength(9), "nvarchar(9)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Published"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("SortOrder"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Status"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("TemplateId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidFrom").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidFrom");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidTo").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidTo");
                // Version is an ordinary int column with no concurrency or generation setting in
                // this model.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Version"), "int");
                b.HasKey("Id");
                // This is the index Up creates. Listing it here keeps this model and the database
                // in agreement once Up has run.
                b.HasIndex("ProjectNumber");
                // The TemplateId index backs the optional Template link. Since Up adds only the
                // ProjectNumber index, this one was already part of the model before this
                // migration.
                b.HasIndex("TemplateId");
                RelationalEntityTypeBuilderExtensions.ToTable(b, "Reports", (string)null);
                RelationalEntityTypeBuilderExtensions.ToTable(b, delegate(TableBuilder tb)
                {
                    SqlServerTableBuilderExtensions.IsTemporal(tb, delegate(TemporalTableBuilder ttb)
                    {
                        ttb.UseHistoryTable("ReportsHistory");
                        ttb.HasPeriodStart("ValidFrom").HasColumnName("ValidFrom");
                        ttb.HasPeriodEnd("ValidTo").HasColumnName("ValidTo");
                    });
                });
            });
            // ReportClientLogo holds at most one logo per report. ReportId is required and its
            // index is unique, so a second row with the same ReportId fails on insert.
            modelBuilder.Entity("Renrenex.Shared.ReportClientLogo", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("FileName"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("MIME"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("ReportId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidFrom").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidFrom");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidTo").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidTo");
                b.HasKey("Id");
                b.HasIndex("ReportId").IsUnique(true);
                RelationalEntityTypeBuilderExtensions.ToTable(b, "ReportClientLogos", (string)null);
                RelationalEntityTypeBuilderExtensions.ToTable(b, delegate(TableBuilder tb)
                {
                    SqlServerTableBuilderExtensions.IsTemporal(tb, delegate(TemporalTableBuilder ttb)
                    {
                        ttb.UseHistoryTable("ReportClientLogosHistory");
                        ttb.HasPeriodStart("ValidFrom").HasColumnName("ValidFrom");
                        ttb.HasPeriodEnd("ValidTo").HasColumnName("ValidTo");
                    });
                });
            });
            // Section can belong to a Report, a Template, both or neither, since ReportId and
            // TemplateId are both nullable. It is temporal, with SectionsHistory as its history
            // table.
            modelBuilder.Entity("Renrenex.Shared.Section", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Comments"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ExecutiveSummary"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name").IsRequired(true), "nvarchar(max)");
                // OriginalSectionId follows the same form as OriginalQuestionId and
                // OriginalChoiceId: a non-nullable int with no relationship.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("OriginalSectionId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("ReportId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("SectionType"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("SortOrder"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("TemplateId"), "int");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidFrom").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidFrom");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidTo").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidTo");
                b.HasKey("Id");
                b.HasIndex("ReportId");
                b.HasIndex("TemplateId");
                RelationalEntityTypeBuilderExtensions.ToTable(b, "Sections", (string)null);
                RelationalEntityTypeBuilderExtensions.ToTable(b, delegate(TableBuilder tb)
                {
                    SqlServerTableBuilderExtensions.IsTemporal(tb, delegate(TemporalTableBuilder ttb)
                    {
                        ttb.UseHistoryTable("SectionsHistory");
                        ttb.HasPeriodStart("ValidFrom").HasColumnName("ValidFrom");
                        ttb.HasPeriodEnd("ValidTo").HasColumnName("ValidTo");
                    });
                });
            });
            // State comes from the States view and is keyed by Code. No entity in this model has a
            // relationship to it.
            modelBuilder.Entity("Renrenex.Shared.State", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Code"), "nvarchar(450)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name"), "nvarchar(max)");
                b.HasKey("Code");
                RelationalEntityTypeBuilderExtensions.ToView(b, "States");
            });
            // Template is a temporal table. Reports and Sections both point back at it through
            // nullable TemplateId columns.
            modelBuilder.Entity("Renrenex.Shared.Template", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id").ValueGeneratedOnAdd(), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy").IsRequired(true), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(b.Property<DateTime?>("Deleted"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("DeletedBy"), "nvarchar(max)");
                // nvarchar(n) stops at 4000 characters, so a 50,000-character limit can only be
                // held as nvarchar(max). The 50000 is recorded in the model but not in the column
                // type.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Description").IsRequired(true).HasMaxLength(50000), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("IncludeCoverSheet"), "bit");
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("IncludeExecutiveSummary"), "bit");
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("IsPublished"), "bit");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy").IsRequired(true), "nvarchar(max)");
                // Name is limited to 50 characters in both the model and the nvarchar(50) column,
                // so a 51-character name is rejected by SQL Server on save.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name").IsRequired(true).HasMaxLength(50), "nvarchar(50)");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidFrom").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidFrom");
                RelationalPropertyBuilderExtensions.HasColumnName<DateTime>(RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("ValidTo").ValueGeneratedOnAddOrUpdate(), "datetime2"), "ValidTo");
                b.HasKey("Id");
                RelationalEntityTypeBuilderExtensions.ToTable(b, "Templates", (string)null);
                RelationalEntityTypeBuilderExtensions.ToTable(b, delegate(TableBuilder tb)
                {
                    SqlServerTableBuilderExtensions.IsTemporal(tb, delegate(TemporalTableBuilder ttb)
                    {
                        ttb.UseHistoryTable("TemplatesHistory");
                        ttb.HasPeriodStart("ValidFrom").HasColumnName("ValidFrom");
                        ttb.HasPeriodEnd("ValidTo").HasColumnName("ValidTo");
                    });
                });
            });
            // Transmittal comes from the Transmittals view, keyed by TransmittalID. It is the
            // parent of TransmittalRecipient and TransmittalRemark rows.
            modelBuilder.Entity("Renrenex.Shared.Transmittal", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("TransmittalID"), "int").HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Account"), "nvarchar(max)");
                // AccountID is a plain int beside the Account text column, with no relationship
                // configured for it.
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("AccountID"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Concept"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ConceptCode"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Created"), "datetime2");
                // Unlike in the table entities, CreatedBy and ModifiedBy are not required here, so
                // the view may return nulls for them.
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CreatedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Division"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("EnteredBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("FaxPages"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("JobNumber"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(b.Property<DateTime>("Modified"), "datetime2");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ModifiedBy"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Project"), "nvarchar(max)");
                // decimal(18,4) allows 18 digits with 4 after the point, leaving 14 before it, so
                // the largest value is 99,999,999,999,999.9999.
                RelationalPropertyBuilderExtensions.HasColumnType<decimal>(b.Property<decimal>("ProposalAmount"), "decimal(18,4)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ProposalNum"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ShippedByCRAP"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("SignatureLine"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Type"), "int");
                b.HasKey("TransmittalID");
                RelationalEntityTypeBuilderExtensions.ToView(b, "Transmittals");
            });
            // TransmittalRecipient joins a Transmittal to an Address. Its key is the pair
            // (TransmittalID, AddressID), so one address appears at most once per transmittal.
            modelBuilder.Entity("Renrenex.Shared.TransmittalRecipient", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("TransmittalID"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("AddressID"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("BCC"), "bit");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("CompanyName"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Firstname"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Lastname"), "nvarchar(max)");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("PrintRequestID"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Shipper"), "nvarchar(max)");
                b.HasKey("TransmittalID", "AddressID");
                // AddressID gets its own index because, as the second part of the key, it cannot
                // use the key's index for lookups by address alone. TransmittalID leads the key,
                // so it needs no separate index.
                b.HasIndex("AddressID");
                RelationalEntityTypeBuilderExtensions.ToView(b, "TransmittalRecipients");
            });
            // TransmittalRemark has the same key shape as TransmittalRecipient, so each
            // transmittal holds at most one remark text per address.
            modelBuilder.Entity("Renrenex.Shared.TransmittalRemark", delegate(EntityTypeBuilder b)
            {
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("TransmittalID"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("AddressID"), "int");
                RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Remarks"), "nvarchar(max)");
                b.HasKey("TransmittalID", "AddressID");
                b.HasIndex("AddressID");
                RelationalEntityTypeBuilderExtensions.ToView(b, "TransmittalRemarks");
            });
            // The second pass sets up relationships. Attachment gets two optional many-to-one
            // links, and because no OnDelete is recorded and the keys are nullable, EF Core's
            // default for optional links applies, which does not cascade.
            modelBuilder.Entity("Renrenex.Shared.Attachment", delegate(EntityTypeBuilder b)
            {
                b.HasOne("Renrenex.Shared.Question", "Question").WithMany("Attachments").HasForeignKey("QuestionId");
                b.HasOne("Renrenex.Shared.Report", "Report").WithMany("Attachments").HasForeignKey("ReportId");
                // The Navigation calls register the dependent-side properties Question and Report
                // alongside the foreign keys.
                b.Navigation("Question");
                b.Navigation("Report");
            });
            modelBuilder.Entity("Renrenex.Shared.Contact", delegate(EntityTypeBuilder b)
            {
                // The null navigation means Contact has no property leading to its Address; only
                // Address.Contact exists. In a one-to-one link either side could hold the key, so
                // HasForeignKey names Contact as the dependent with AddressID as its key. The link
                // is required and deletes cascade from Address to Contact.
                b.HasOne("Renrenex.Shared.Address", null).WithOne("Contact").HasForeignKey("Renrenex.Shared.Contact", "AddressID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired(true);
            });
            modelBuilder.Entity("Renrenex.Shared.Entitlement", delegate(EntityTypeBuilder b)
            {
                // The link is required with cascade: deleting a folder deletes its entitlements,
                // and an entitlement whose FolderId names no folder cannot be saved.
                b.HasOne("Renrenex.Shared.EntitlementFolder", "Folder").WithMany("Entitlements").HasForeignKey("FolderId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired(true);
                b.Navigation("Folder");
            });
            modelBuilder.Entity("Renrenex.Shared.EntitlementFolder", delegate(EntityTypeBuilder b)
            {
                // The self-reference has no OnDelete, so deleting a parent folder does not cascade
                // to its children in the database. SQL Server does not allow a cascading
                // self-referencing foreign key, since it would form a cycle of cascade paths.
                b.HasOne("Renrenex.Shared.EntitlementFolder", "Parent").WithMany("Children").HasForeignKey("ParentId");
                b.Navigation("Parent");
            });
            modelBuilder.Entity("Renrenex.Shared.Question", delegate(EntityTypeBuilder b)
            {
                // This is the same optional, non-cascading self-reference as on EntitlementFolder,
                // here between a question and its sub-questions.
                b.HasOne("Renrenex.Shared.Question", "Parent").WithMany("Questions").HasForeignKey("ParentId");
                // Deleting a Section cascades to its Questions even though SectionId is nullable,
                // because OnDelete is set here explicitly.
                b.HasOne("Renrenex.Shared.Section", "Section").WithMany("Questions").HasForeignKey("SectionId")
                    .OnDelete(DeleteBehavior.Cascade);
                b.Navigation("Parent");
                b.Navigation("Section");
            });
            modelBuilder.Entity("Renrenex.Shared.QuestionChoice", delegate(EntityTypeBuilder b)
            {
                // Deleting a Question cascades to its Choices. Attachments of the same question
                // are not deleted, since that link keeps the default.
                b.HasOne("Renrenex.Shared.Question", "Question").WithMany("Choices").HasForeignKey("QuestionId")
                    .OnDelete(DeleteBehavior.Cascade);
                b.Navigation("Question");
            });
            modelBuilder.Entity("Renrenex.Shared.Report", delegate(EntityTypeBuilder b)
            {
                // WithMany() without a name means Project has no collection of reports, so
                // Report.Project is the only navigation. Each report must name a project, and many
                // reports may share one; the new ProjectNumber index serves finding them.
                b.HasOne("Renrenex.Shared.Project", "Project").WithMany().HasForeignKey("ProjectNumber")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired(true);
                // Template is optional and has no OnDelete, so deleting a template does not remove
                // its reports, while the Section link below does cascade from Template.
                b.HasOne("Renrenex.Shared.Template", "Template").WithMany("Reports").HasForeignKey("TemplateId");
                b.Navigation("Project");
                b.Navigation("Template");
            });
            modelBuilder.Entity("Renrenex.Shared.ReportClientLogo", delegate(EntityTypeBuilder b)
            {
                // This uses the same one-to-one pattern as Contact. ReportClientLogo has no
                // navigation back, Report.ClientLogo is the inverse, and deleting a report deletes
                // its logo row.
                b.HasOne("Renrenex.Shared.Report", null).WithOne("ClientLogo").HasForeignKey("Renrenex.Shared.ReportClientLogo", "ReportId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired(true);
            });
            modelBuilder.Entity("Renrenex.Shared.Section", delegate(EntityTypeBuilder b)
            {
                // Report to Section keeps the default for optional links, while Template to
                // Section cascades. Removing a template deletes its sections, but removing a
                // report does not.
                b.HasOne("Renrenex.Shared.Report", "Report").WithMany("Sections").HasForeignKey("ReportId");
                b.HasOne("Renrenex.Shared.Template", "Template").WithMany("Sections").HasForeignKey("TemplateId")
                    .OnDelete(DeleteBehavior.Cascade);
                b.Navigation("Report");
                b.Navigation("Template");
            });
            modelBuilder.Entity("Renrenex.Shared.TransmittalRecipient", delegate(EntityTypeBuilder b)
            {
                // Both parents are required and cascade, so deleting either the Address or the
                // Transmittal removes the recipient row from EF Core's tracked set. All three
                // entities are view mappings, so these rules shape EF Core's handling rather than
                // any constraint migrations create.
                b.HasOne("Renrenex.Shared.Address", "Address").WithMany("TransmittalRecipients").HasForeignKey("AddressID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired(true);
                b.HasOne("Renrenex.Shared.Transmittal", "Transmittal").WithMany("Recipients").HasForeignKey("TransmittalID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired(true);
                b.Navigation("Address");
                b.Navigation("Transmittal");
            });
            modelBuilder.Entity("Renrenex.Shared.TransmittalRemark", delegate(EntityTypeBuilder b)
            {
                // This is the same pair of required, cascading links as on TransmittalRecipient,
                // with Address.TransmittalRemarks and Transmittal.Remarks as the inverses.
                b.HasOne("Renrenex.Shared.Address", "Address").WithMany("TransmittalRemarks").HasForeignKey("AddressID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired(true);
                b.HasOne("Renrenex.Shared.Transmittal", "Transmittal").WithMany("Remarks").HasForeignKey("TransmittalID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired(true);
                b.Navigation("Address");
                b.Navigation("Transmittal");
            });
            // The third pass sets principal-side navigations. Each name here must match a WithOne
            // or WithMany inverse given above; for Address these are Contact,
            // TransmittalRecipients and TransmittalRemarks.
            modelBuilder.Entity("Renrenex.Shared.Address", delegate(EntityTypeBuilder b)
            {
                b.Navigation("Contact");
                b.Navigation("TransmittalRecipients");
                b.Navigation("TransmittalRemarks");
            });
            modelBuilder.Entity("Renrenex.Shared.EntitlementFolder", delegate(EntityTypeBuilder b)
            {
                // Children and Entitlements are the collection ends of the folder self-reference
                // and of Entitlement.Folder.
                b.Navigation("Children");
                b.Navigation("Entitlements");
            });
            modelBuilder.Entity("Renrenex.Shared.Question", delegate(EntityTypeBuilder b)
            {
                // Questions is the collection end of Question.Parent, so a question lists its
                // sub-questions here alongside its Choices and Attachments.
                b.Navigation("Attachments");
                b.Navigation("Choices");
                b.Navigation("Questions");
            });
            modelBuilder.Entity("Renrenex.Shared.Report", delegate(EntityTypeBuilder b)
            {
                // ClientLogo is a single reference because of the one-to-one link, while
                // Attachments and Sections are collections. Project has no entry here because its
                // link was configured with WithMany() and no inverse name.
                b.Navigation("Attachments");
                b.Navigation("ClientLogo");
                b.Navigation("Sections");
            });
            modelBuilder.Entity("Renrenex.Shared.Section", delegate(EntityTypeBuilder b)
            {
                // Questions is the inverse of Question.Section.
                b.Navigation("Questions");
            });
            modelBuilder.Entity("Renrenex.Shared.Template", delegate(EntityTypeBuilder b)
            {
                // Reports and Sections are the inverses of the TemplateId links on Report and
                // Section.
                b.Navigation("Reports");
                b.Navigation("Sections");
            });
            modelBuilder.Entity("Renrenex.Shared.Transmittal", delegate(EntityTypeBuilder b)
            {
                // Recipients and Remarks are the inverses of TransmittalRecipient.Transmittal and
                // TransmittalRemark.Transmittal, which completes the model.
                b.Navigation("Recipients");
                b.Navigation("Remarks");
            });
        }
    }
}
