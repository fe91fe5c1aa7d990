using Common;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using MySqlConnector;

namespace DataLayer
{
    /// <summary>
    /// The local database, one set per table the providers use. The program registers one of the
    /// three contexts below by the provider settings; the static providers open the same one
    /// through Create.
    /// </summary>
    public abstract class SuperInventoryContext : DbContext
    {
        /// <summary>
        /// Null means the connection the settings name.
        /// </summary>
        protected string ConnectionString { get; }

        protected SuperInventoryContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public DbSet<BarcodeEntity> Barcodes { get; set; }
        public DbSet<BatchNumberEntity> BatchNumbers { get; set; }
        public DbSet<AlternateUnitEntity> AlternateUnits { get; set; }
        public DbSet<UnitEntity> Units { get; set; }
        public DbSet<ProductCategoryEntity> ProductCategories { get; set; }
        public DbSet<ProductSubCategoryEntity> ProductSubCategories { get; set; }
        public DbSet<ProductCodeEntity> ProductCodes { get; set; }
        public DbSet<ProductEntity> Products { get; set; }
        public DbSet<CompanyInformationEntity> CompanyInformation { get; set; }
        public DbSet<SentMessageEntity> SentMessages { get; set; }
        public DbSet<BalanceSheetEntity> BalanceSheet { get; set; }
        public DbSet<TransactionHeadEntity> TransactionHeads { get; set; }
        public DbSet<TransactionBodyEntity> TransactionBodies { get; set; }
        public DbSet<TransactionSettingEntity> TransactionSettings { get; set; }
        public DbSet<PartyDocumentEntity> PartyDocuments { get; set; }
        public DbSet<TransactionDocumentEntity> TransactionDocuments { get; set; }
        public DbSet<TransactionProductCodeEntity> TransactionProductCodes { get; set; }
        public DbSet<PartnerEntity> Partners { get; set; }
        public DbSet<UserEntity> Users { get; set; }
        public DbSet<ClientEntity> Clients { get; set; }

        /// <summary>
        /// The same choice App.xaml.cs makes: SQL Server, else SQLite (the default), else MySQL.
        /// </summary>
        public static SuperInventoryContext Create(string connectionString = null)
        {
            if (CommonInfo.UseSqlServerProvider)
                return new SqlServerInventoryContext(connectionString);
            if (!CommonInfo.UseSqlLiteProvider && CommonInfo.UseMySQLProvider)
                return new MySQLInventoryContext(connectionString);
            return new SqlLiteInventoryContext(connectionString);
        }
    }

    /// <summary>
    /// The database file is (folder)\(database name).db: the folder of the "Server=" line and the
    /// name of this machine's database settings file, else SystemFilesPath and the DatabaseName setting.
    /// </summary>
    public class SqlLiteInventoryContext : SuperInventoryContext
    {
        public SqlLiteInventoryContext(string connectionString = null) : base(connectionString) { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            string folder = CommonInfo.SystemFilePath, databaseName = null;
            CommonFunc.ReadDbSettings(ref folder, ref databaseName, CommonInfo.DB_SETTING_FILE_PATH);
            var connection = new SqliteConnectionStringBuilder(ConnectionString ?? "Data Source=" + Path.Combine(folder, CommonInfo.GetDatabaseName() + ".db"));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(connection.DataSource)));
            optionsBuilder.UseSqlite(connection.ConnectionString);
        }
    }

    /// <summary>
    /// The database of that name on the ServerName server, with Windows sign-in.
    /// </summary>
    public class SqlServerInventoryContext : SuperInventoryContext
    {
        public SqlServerInventoryContext(string connectionString = null) : base(connectionString) { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlServer(ConnectionString ?? "Server=" + CommonInfo.ServerName + ";Database=" + CommonInfo.GetDatabaseName() + ";Trusted_Connection=True;TrustServerCertificate=True");
        }
    }

    /// <summary>
    /// The server of the mySqlConnectionString connection string, with the database of that name.
    /// </summary>
    public class MySQLInventoryContext : SuperInventoryContext
    {
        public MySQLInventoryContext(string connectionString = null) : base(connectionString) { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            string connectionString = ConnectionString ?? new MySqlConnectionStringBuilder(new FileConfig().MySqlConnectionString) { Database = CommonInfo.GetDatabaseName() }.ConnectionString;
            optionsBuilder.UseMySql(connectionString, MySqlServerVersion.LatestSupportedServerVersion);
        }
    }
}
