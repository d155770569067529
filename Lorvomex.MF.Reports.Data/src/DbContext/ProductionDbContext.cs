/*
 * Maps the production entities onto tables that already exist in the database whose connection
 * string DatabaseConnectionSupplier holds when the context is built. The static constructor
 * switches off database initialization before any instance is made, and each constructor call
 * reads the connection string. EF calls OnModelCreating once per context type and reuses the
 * resulting model for later instances. That method sets the MF schema and uses exact class names
 * as table names. It also wires navigation properties to their foreign-key columns and maps the HM
 * tables column by column onto renamed properties.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using Lorvomex.MF.Reports.Entities;

namespace Lorvomex.MF.Reports.Data.DbContext
{
    /// <summary>
    /// EF context over the company database chosen at login (DatabaseConnectionSupplier). The
    /// tables exist already: no initializer runs, and every table sits in the MF schema under its
    /// entity's name unless OnModelCreating says otherwise.
    /// </summary>
    public class ProductionDbContext : System.Data.Entity.DbContext
    {
        static ProductionDbContext()
        {
            // With no initializer, EF neither creates, migrates nor checks the database; the
            // default initializer would try to create a database that is missing.
            Database.SetInitializer<ProductionDbContext>(null);
        }

        /// <summary>
        /// The connection string is read at construction, so a context made after
        /// SAConnectionString changes uses the new database, while one already alive keeps its own.
        /// </summary>
        public ProductionDbContext() : base(DatabaseConnectionSupplier.SAConnectionString)
        {
        }

        /// <summary>
        /// Entities reached only through navigation properties, such as ProductionPlan,
        /// ProductionPlanDetail, ProductionPlanDemand and ProductionInventoryItemGroup, have no set
        /// here but are still in the model because OnModelCreating configures them.
        /// </summary>
        public DbSet<ProductionOrder> ProductionOrders { get; set; }
        public DbSet<ProductionOrderType> ProductionOrderTypes { get; set; }
        public DbSet<ProductionOrderOperation> ProductionOrderOperations { get; set; }
        public DbSet<ProductionOrderJob> ProductionOrderJobs { get; set; }
        public DbSet<ProductionOrderPlannedJob> ProductionOrderPlannedJobs { get; set; }
        public DbSet<ProductionOrderStartedJob> ProductionOrderStartedJobs { get; set; }
        public DbSet<ProductionOrderRelations> ProductionOrderRelations { get; set; }
        public DbSet<ProductionOrderBom> ProductionOrderBoms { get; set; }
        public DbSet<VMFPanelsOrderBom> VMFPanelsOrderBoms { get; set; }
        public DbSet<ProductionOrderTrash> ProductionOrderTrashes { get; set; }
        public DbSet<ProductionOrderAdditionalFields> ProductionOrderAdditionalFields { get; set; }
        public DbSet<ProductionAdditionalFields> ProductionAdditionalFields { get; set; }
        public DbSet<ProductionReceipt> ProductionReceipts { get; set; }
        public DbSet<ProductionInventory> ProductionInventories { get; set; }
        public DbSet<ProductionInventoryItem> ProductionInventoryItems { get; set; }
        public DbSet<ProductionProductLabel> ProductionProductLabels { get; set; }
        public DbSet<ProductionDeliveryPwRelation> ProductionDeliveryPwRelations { get; set; }
        public DbSet<ProductionMachine> ProductionMachines { get; set; }
        public DbSet<ProductionMachineCenter> ProductionMachineCenters { get; set; }
        public DbSet<ProductionSite> ProductionSites { get; set; }
        public DbSet<ProductionWorker> ProductionWorkers { get; set; }
        public DbSet<ProductionWorkerPermissions> ProductionWorkerPermissions { get; set; }
        public DbSet<ProductionNotes> ProductionNotes { get; set; }
        public DbSet<ProductionNotesOperation> ProductionNotesOperations { get; set; }
        public DbSet<ProductionPanelSettings> ProductionPanelSettings { get; set; }
        public DbSet<ProductionSysSettings> ProductionSysSettings { get; set; }
        public DbSet<VExtStockDocTypes> VExtStockDocTypes { get; set; }
        public DbSet<VExtItemsQTY> VExtItemsQTYs { get; set; }
        public DbSet<ProductionOrderAttachments> ProductionOrderAttachments { get; set; }
        public DbSet<ProductionOrderOperationAttachments> ProductionOrderOperationAttachments { get; set; }
        public DbSet<ProductionOperationAttachments> ProductionOperationAttachments { get; set; }
        public DbSet<ProductionReceiptAttachments> ProductionReceiptAttachments { get; set; }
        public DbSet<ProductionReceiptOperationAttachments> ProductionReceiptOperationAttachments { get; set; }
        public DbSet<UserRightsToDepartments> UserRightsToDepartments { get; set; }
        public DbSet<ZZ> ZZs { get; set; }
        public DbSet<KH> KHs { get; set; }
        public DbSet<SM> SMs { get; set; }
        public DbSet<DW> DWs { get; set; }
        public DbSet<PW> PWs { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Applies to every entity with no schema of its own, ProductionSites included; KH, SM,
            // ZZ, DW and PW name HM explicitly.
            modelBuilder.HasDefaultSchema("MF");
            // Table names then equal class names, e.g. ProductionOrder maps to MF.ProductionOrder;
            // DbSet property names such as ProductionOrders play no part.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // EF would send decimals as decimal(18,2) and round quantities to two places.
            modelBuilder.Properties<decimal>().Configure(c => c.HasPrecision(18, 6));

            // Optional many-to-one links with no collection on the other side: each foreign-key
            // property may be null, and an order whose PlanId is null simply has no
            // ProductionPlan.
            modelBuilder.Entity<ProductionOrder>().HasOptional(x => x.ProductionPlan).WithMany().HasForeignKey(x => x.PlanId);
            modelBuilder.Entity<ProductionOrder>().HasOptional(x => x.ProductionOrderType).WithMany().HasForeignKey(x => x.OrderTypeID);
            modelBuilder.Entity<ProductionOrder>().HasOptional(x => x.ProductionReceipt).WithMany().HasForeignKey(x => x.ReceiptID);
            modelBuilder.Entity<ProductionOrder>().HasOptional(x => x.ProductView).WithMany().HasForeignKey(x => x.ItemId);
            modelBuilder.Entity<ProductionOrder>().HasOptional(x => x.ProductionPlanDetail).WithMany().HasForeignKey(x => x.PlanDetailID);
            // Navigable from both ends: an operation's ProductionOrder and the order's
            // ProductionOrderOperations describe one OrderId link, and OrderId may be null.
            modelBuilder.Entity<ProductionOrder>().HasMany(x => x.ProductionOrderOperations).WithOptional(x => x.ProductionOrder).HasForeignKey(x => x.OrderId);
            // Required, so every additional-field row must have an OrderId; EF's cascade-delete
            // convention for required links also removes loaded additional fields when their order
            // is deleted through the context.
            modelBuilder.Entity<ProductionOrder>().HasMany(x => x.AdditionalFields).WithRequired().HasForeignKey(x => x.OrderId);
            // MapKey names the foreign-key column AdditionalFieldID without a matching property on
            // the entity, so the link is set only through AdditionalField.
            modelBuilder.Entity<ProductionOrderAdditionalFields>().HasOptional(x => x.AdditionalField).WithMany().Map(m => m.MapKey("AdditionalFieldID"));

            modelBuilder.Entity<ProductionOrderOperation>().HasOptional(x => x.ProductionMachine).WithMany().HasForeignKey(x => x.MachineId);
            modelBuilder.Entity<ProductionOrderOperation>().HasOptional(x => x.ProductionOperation).WithMany().HasForeignKey(x => x.OperationId);
            // Jobs and planned jobs both reach their order operation through an OperationID
            // column.
            modelBuilder.Entity<ProductionOrderJob>().HasOptional(x => x.OrderOperation).WithMany().HasForeignKey(x => x.OperationID);
            modelBuilder.Entity<ProductionOrderPlannedJob>().HasOptional(x => x.OrderOperation).WithMany().HasForeignKey(x => x.OperationID);
            modelBuilder.Entity<ProductionMachineCenter>().HasMany(x => x.Machines).WithOptional(x => x.MachineCenter).HasForeignKey(x => x.MachineCenterID);

            // A demand holds two links, PlanId to its plan and DetailID to its plan detail; only
            // the detail link has a navigation back from the demand.
            modelBuilder.Entity<ProductionPlan>().HasMany(x => x.PlanDemands).WithOptional().HasForeignKey(x => x.PlanId);
            modelBuilder.Entity<ProductionPlanDetail>().HasMany(x => x.PlanDemands).WithOptional(x => x.PlanDetail).HasForeignKey(x => x.DetailID);
            modelBuilder.Entity<ProductionPlanDetail>().HasOptional(x => x.MasterProduct).WithMany().HasForeignKey(x => x.MasterProductID);
            // Only SalesOrderLineID is read; a second column differing by letter case cannot exist.
            modelBuilder.Entity<ProductionPlanDemand>().Ignore(x => x.SalesOrderLineId);

            // HMID does not follow the Id or type-name-plus-Id key convention, so the key must be
            // named here.
            modelBuilder.Entity<ProductionInventoryItem>().HasKey(x => x.HMID);
            modelBuilder.Entity<ProductionInventoryItem>().HasOptional(x => x.ItemGroup).WithMany().HasForeignKey(x => x.ItemGroupId);
            modelBuilder.Entity<ProductionInventoryItemGroup>().HasOptional(x => x.DefaultProductLabel).WithMany().Map(m => m.MapKey("DefaultProductLabelID"));
            // Required with MapKey: a trash row's product comes from the ItemID column, which has
            // no property of its own.
            modelBuilder.Entity<ProductionOrderTrash>().HasRequired(x => x.Product).WithMany().Map(m => m.MapKey("ItemID"));
            // Gives the table name its exact spelling, which differs from the class name in letter
            // case.
            modelBuilder.Entity<ProductionOrderBom>().ToTable("ProductionOrderBOM");
            // Its rows reach a product through ItemID and an order operation through
            // OrderOperationID, both optional.
            modelBuilder.Entity<VMFPanelsOrderBom>().ToTable("vMFPanelsOrderBom");
            modelBuilder.Entity<VMFPanelsOrderBom>().HasOptional(x => x.Product).WithMany().HasForeignKey(x => x.ItemID);
            modelBuilder.Entity<VMFPanelsOrderBom>().HasOptional(x => x.ProductionOrderOperation).WithMany().HasForeignKey(x => x.OrderOperationID);
            modelBuilder.Entity<VExtStockDocTypes>().ToTable("vExtStockDocTypes");
            // Keyed by item and inventory together, so among tracked entities each ItemID appears
            // at most once per InventoryID.
            modelBuilder.Entity<VExtItemsQTY>().ToTable("vExtItemsQTY").HasKey(x => new { x.ItemID, x.InventoryID });

            // Keyed by setting name and by key, so a Defs constant can be passed straight to Find
            // and names one row.
            modelBuilder.Entity<ProductionPanelSettings>().HasKey(x => x.Name);
            modelBuilder.Entity<ProductionSysSettings>().HasKey(x => x.Key);
            modelBuilder.Entity<UserRightsToDepartments>().HasKey(x => new { x.UserId, x.DepartmentId });

            // A site is keyed by its ERP warehouse id (ExtSiteID), which is also the KH row's id and
            // the SM rows' magazyn; the ExtSiteID property itself stays unmapped.
            modelBuilder.Entity<ProductionSite>().ToTable("ProductionSites").HasKey(x => x.Id);
            // Id carries the ExtSiteID column, so a site found by Id 5 is the row whose ExtSiteID
            // is 5.
            modelBuilder.Entity<ProductionSite>().Property(x => x.Id).HasColumnName("ExtSiteID");
            // EF neither loads nor saves the ExtSiteID property; only Id holds the column's value.
            modelBuilder.Entity<ProductionSite>().Ignore(x => x.ExtSiteID);
            // Required-to-optional one-to-one: EF shares the primary key, so a site cannot be
            // saved without its KH, while a KH may have no site.
            modelBuilder.Entity<ProductionSite>().HasRequired(x => x.KH).WithOptional();
            // Magazyn is the foreign key: SM rows whose magazyn equals the site's Id form its SMs,
            // and an SM row with a null Magazyn belongs to no site.
            modelBuilder.Entity<ProductionSite>().HasMany(x => x.SMs).WithOptional().HasForeignKey(x => x.Magazyn);

            // HM overrides the MF default schema; the lines that follow bind the English-named
            // properties to the table's lower-case column names.
            modelBuilder.Entity<KH>().ToTable("KH", "HM");
            modelBuilder.Entity<KH>().Property(x => x.Code).HasColumnName("kod");
            modelBuilder.Entity<KH>().Property(x => x.Name).HasColumnName("nazwa");
            modelBuilder.Entity<KH>().Property(x => x.Type).HasColumnName("typ");
            modelBuilder.Entity<KH>().Property(x => x.Flag).HasColumnName("flag");

            modelBuilder.Entity<SM>().ToTable("SM", "HM");
            modelBuilder.Entity<SM>().Property(x => x.Idtw).HasColumnName("idtw");
            modelBuilder.Entity<SM>().Property(x => x.Magazyn).HasColumnName("magazyn");
            modelBuilder.Entity<SM>().Property(x => x.Stan).HasColumnName("stan");
            modelBuilder.Entity<SM>().Property(x => x.StanHandl).HasColumnName("stanHandl");

            // Base1 with Id1 and Base2 with Id2 map to baza1 with id1 and baza2 with id2, as
            // pairs.
            modelBuilder.Entity<ZZ>().ToTable("ZZ", "HM");
            modelBuilder.Entity<ZZ>().Property(x => x.Type).HasColumnName("typ");
            modelBuilder.Entity<ZZ>().Property(x => x.Base1).HasColumnName("baza1");
            modelBuilder.Entity<ZZ>().Property(x => x.Id1).HasColumnName("id1");
            modelBuilder.Entity<ZZ>().Property(x => x.Base2).HasColumnName("baza2");
            modelBuilder.Entity<ZZ>().Property(x => x.Id2).HasColumnName("id2");
            modelBuilder.Entity<ZZ>().Property(x => x.Ilosc).HasColumnName("ilosc");

            modelBuilder.Entity<DW>().ToTable("DW", "HM");
            modelBuilder.Entity<DW>().Property(x => x.Code).HasColumnName("kod");
            // DW reads idtw and magazyn into ProductId and InventoryId, the same column names that
            // SM maps to Idtw and Magazyn.
            modelBuilder.Entity<DW>().Property(x => x.ProductId).HasColumnName("idtw");
            modelBuilder.Entity<DW>().Property(x => x.InventoryId).HasColumnName("magazyn");
            modelBuilder.Entity<DW>().Property(x => x.DeliveryDate).HasColumnName("data");
            modelBuilder.Entity<DW>().Property(x => x.ProductState).HasColumnName("iloscdosp");
            modelBuilder.Entity<DW>().Property(x => x.Value).HasColumnName("cena");
            modelBuilder.Entity<DW>().Property(x => x.Number).HasColumnName("numer");

            // Only column bindings are set for PW; OnModelCreating configures no relationship for
            // it, so DeliveryId is a plain value.
            modelBuilder.Entity<PW>().ToTable("PW", "HM");
            modelBuilder.Entity<PW>().Property(x => x.InventoryDocumentId).HasColumnName("iddkmg");
            modelBuilder.Entity<PW>().Property(x => x.DeliveryId).HasColumnName("iddw");
            modelBuilder.Entity<PW>().Property(x => x.Quantity).HasColumnName("ilosc");
            modelBuilder.Entity<PW>().Property(x => x.Type).HasColumnName("typ");
            modelBuilder.Entity<PW>().Property(x => x.InventoryDocumentPositionId).HasColumnName("idmg");
        }
    }
}
