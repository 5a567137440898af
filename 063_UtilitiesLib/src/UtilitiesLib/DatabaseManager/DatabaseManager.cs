/*
 * Keeps one NHibernate session factory per SQLite file path and hands out sessions from it. A
 * database is registered by building its factory from assemblies: the build automaps
 * IDatabaseObject types with the DatabaseConventions and updates the file's schema before the
 * factory is cached. Later calls that pass only the path reuse the cached factory, and a path that
 * was never registered throws. SetupDefaultDatabase registers a file under the common application
 * data folder and remembers its path for GetDefaultDatabaseSession. The cache and the default path
 * are static, so the singleton and any instance made with the public constructor share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;

using FluentNHibernate.Automapping;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Helpers;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Tool.hbm2ddl;

using UtilitiesLib.Logs;

namespace UtilitiesLib.DatabaseManager
{
    public sealed class DatabaseManager
    {
        private const string s_LogSource = "Database";
        /// <summary>
        /// File name, before the extension, used when SetupDefaultDatabase is given no name.
        /// </summary>
        private static readonly string s_DefaultDatabaseFileName = Utilities.ProductTerminologies.SoftwareNameWithoutSpaces;
        private static string s_CompanyFolderName = Utilities.ProductTerminologies.CompanyShortName;
        private const string s_DefaultDatabaseFileExtension = ".sqlite";
        /// <summary>
        /// Root for default databases: the machine-wide common application data folder joined with
        /// s_CompanyFolderName.
        /// </summary>
        private static readonly string s_DefaultRootFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), s_CompanyFolderName);

        // Singleton
        private static DatabaseManager m_DatabaseManager;
        private static readonly object padlock = new object();
        /// <summary>
        /// Creates the instance lazily under padlock, so concurrent first calls get the same
        /// object.
        /// </summary>
        public static DatabaseManager Instance
        {
            get
            {
                lock (padlock)
                {
                    if (m_DatabaseManager == null)
                    {
                        m_DatabaseManager = new DatabaseManager();
                    }
                    return m_DatabaseManager;
                }
            }
        }

        /// <summary>
        /// Keyed by the path string exactly as passed, using the default ordinal comparer, so two
        /// spellings of one file make two entries. A factory is added here only after its schema
        /// update and build have succeeded.
        /// </summary>
        private static Dictionary<string, ISessionFactory> m_ExistingSessionFactories = new Dictionary<string, ISessionFactory>();
        /// <summary>
        /// Null until SetupDefaultDatabase runs.
        /// </summary>
        private static string m_DefaultDatabasePath;

        // Constructor
        public DatabaseManager() { }

        /// <summary>
        /// With assemblies null or empty, the path must already be registered; otherwise
        /// KeyNotFoundException is thrown.
        /// </summary>
        public ISession OpenSession(string path, List<Assembly> assemblies = null)
        {
            ISessionFactory sessionFactory = GetOrCreateSessionFactory(path, assemblies);
            return sessionFactory.OpenSession();
        }

        /// <summary>
        /// Registers a database to this application so that it can be retrieved using the class' constructor.
        /// Can only have one registration per file.
        /// </summary>
        public void RegisterDatabase(string databasePath, Assembly parentAssembly)
        {
            // If the path is already cached, the existing factory is kept and the assemblies are
            // ignored.
            CreateSessionFactory(databasePath, parentAssembly);
        }

        public void RegisterDatabase(string databasePath, IEnumerable<Assembly> assemblies)
        {
            // For a path that is not registered yet, an empty sequence throws KeyNotFoundException
            // instead of registering.
            GetOrCreateSessionFactory(databasePath, assemblies);
        }

        public bool DeregisterDatabase(string databasePath)
        {
            if (m_ExistingSessionFactories.TryGetValue(databasePath, out ISessionFactory factory))
            {
                // The factory is closed and disposed before it is removed; afterwards the same
                // path can be registered again with other assemblies.
                factory.Close();
                factory.Dispose();
                m_ExistingSessionFactories.Remove(databasePath);
                return true;
            }
            return false;
        }

        public ISession GetDefaultDatabaseSession()
        {
            // SetupDefaultDatabase must have run first; before that the path is null and the
            // dictionary lookup throws ArgumentNullException.
            ISessionFactory sessionFactory = GetOrCreateSessionFactory(m_DefaultDatabasePath);
            return sessionFactory.OpenSession();
        }

        /// <summary>
        /// Creates a database in the shared application data folder with the given name.
        /// </summary>
        /// <param name="fileName">The name of the database to create. Default file extension is .sqlite</param>
        /// <param name="parentAssembly"></param>
        public static void SetupDefaultDatabase(string fileName, Assembly parentAssembly)
        {
            if (!Directory.Exists(s_DefaultRootFilePath))
            {
                Directory.CreateDirectory(s_DefaultRootFilePath);
            }
            // Example: fileName "Shop" gives the common application data folder, then
            // s_CompanyFolderName, then Shop.sqlite.
            m_DefaultDatabasePath = Path.Combine(s_DefaultRootFilePath, fileName + s_DefaultDatabaseFileExtension);
            // Calling this again with another name moves the default to the new file, while the
            // old file stays registered.
            Instance.RegisterDatabase(m_DefaultDatabasePath, parentAssembly);
        }

        /// <summary>
        /// Creates a database in the shared application data folder with the default name. Default file extension is .sqlite
        /// </summary>
        public static void SetupDefaultDatabase(Assembly parentAssembly)
        {
            SetupDefaultDatabase(s_DefaultDatabaseFileName, parentAssembly);
        }

        /// <summary>
        /// Creates a session factory to enable referencing the database.
        /// </summary>
        private ISessionFactory GetOrCreateSessionFactory(string databaseName, IEnumerable<Assembly> referencedAssemblies = null)
        {
            // The cache is checked first, so assemblies are needed only the first time a path is
            // used.
            if (m_ExistingSessionFactories.TryGetValue(databaseName, out ISessionFactory sessionFactory))
            {
                return sessionFactory;
            }

            // Count() enumerates the sequence; for the lazy sequence from CreateSessionFactory,
            // this is where the referenced assemblies are actually loaded.
            if (referencedAssemblies == null || referencedAssemblies.Count() == 0)
                throw new KeyNotFoundException("Requested database has not been registered.");

            AutomappingConfiguration config = new AutomappingConfiguration();
            try
            {
                // ExposeConfiguration runs BuildSchema on the finished configuration before the
                // factory is built, so the file's tables are brought up to date first. IgnoreBase
                // keeps the generic DatabaseObject<> base from being mapped as an entity of its
                // own. DefaultCascade.All cascades saves, updates and deletes to associated
                // objects.
                ISessionFactory factory = Fluently.Configure()
                    .Database(SQLiteConfiguration.Standard.UsingFile(databaseName))
                    .Mappings(m => m.AutoMappings.Add(AutoMap.Assemblies(config, referencedAssemblies)
                    .IgnoreBase(typeof(DatabaseObject<>))
                    .Conventions.Add(DefaultCascade.All(), new PrimaryKeyConvention(), new EnumConvention(), new UniqueConvention(), new NotNullableConvention())))
                    .ExposeConfiguration(BuildSchema)
                    .BuildSessionFactory();
                // This line is reached only after a successful build, so a failed configuration
                // leaves nothing cached and the next call tries again.
                m_ExistingSessionFactories.Add(databaseName, factory);
                return factory;
            }
            catch (FluentNHibernate.Cfg.FluentConfigurationException exception)
            {
                // Logs the exception's potential reasons, or "empty" when there are none, then
                // rethrows the original exception with its stack trace.
                var reasons = string.Empty;
                if (exception.PotentialReasons != null && exception.PotentialReasons.Count > 0)
                {
                    reasons = string.Join(", ", exception.PotentialReasons);
                }
                Logger.Log($"The FluentConfigurationException object's potential reasons are: {(string.IsNullOrEmpty(reasons) ? "empty" : reasons)}", s_LogSource, ApplicationLogType.Error);

                throw;
            }
        }

        /// <summary>
        /// Creates a session factory to enable referencing the database.
        /// </summary>
        private ISessionFactory CreateSessionFactory(string databaseName, Assembly parentAssembly)
        {
            // Builds a lazy sequence of every assembly that parentAssembly references, plus the
            // parent itself; nothing is loaded unless the path is not cached yet.
            IEnumerable<Assembly> assemblies = parentAssembly.GetReferencedAssemblies().Select(x => Assembly.Load(x)).Concat(new List<Assembly>() { parentAssembly });
            return GetOrCreateSessionFactory(databaseName, assemblies);
        }

        /// <summary>
        /// Creates tables in the database for the classes referenced. If there already is tables the new tables are appended.
        /// </summary>
        private static void BuildSchema(Configuration config)
        {
            Logger.Log("Building schema using class mappings " + string.Join(", ", config.ClassMappings.Select(x => x.EntityName)), s_LogSource, ApplicationLogType.Information);
            // done it this way to enable removal, update etc of existing schema
            try
            {
                // SchemaUpdate applies changes to the existing file instead of recreating it, so
                // rows already stored are kept.
                SchemaUpdate schemaUpdate = new SchemaUpdate(config);
                // The first argument, false, keeps the script off standard output; the second,
                // true, applies the changes to the database.
                schemaUpdate.Execute(false, true);
                // SchemaUpdate collects its errors instead of throwing them. They are turned into
                // one HibernateException whose message joins all the messages and whose inner
                // exception is the first error.
                if (schemaUpdate.Exceptions != null && schemaUpdate.Exceptions.Count > 0)
                {
                    throw new NHibernate.HibernateException("Schema update failed: " + string.Join("; ", schemaUpdate.Exceptions.Select(x => x.Message)), schemaUpdate.Exceptions[0]);
                }
            }
            catch (NHibernate.HibernateException hibernateException)
            {
                ExceptionLogger.ReportAndLogException(hibernateException, true);
                // The rethrow stops the factory from being built, so nothing is cached for this
                // path.
                throw;
            }

            Logger.Log("Database has been initialised successfully.", s_LogSource, ApplicationLogType.Information);
        }
    }
}
