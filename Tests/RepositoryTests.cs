/*
 * Tests that install compiled M modules into repository databases on SQL Server and load them
 * back. Install compiles each source to an image and installs it. Loading runs each repository
 * read under the "Loading" task key, and every table comes back as its own M file in the Temp
 * folder for its content type. Further tests reload a repository-to-repository project and compare
 * it, list the server's databases and a database's tables minus ignored names, and check that
 * MRepository keeps its connection string and its separate details in agreement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using OsloBase.Core;
using OsloBase.CoreHandler;
using OsloBase.OsloSDK;
using Telerik.Oslo.MigrationTool.Common;
using Telerik.Oslo.MigrationTool.Common.Configuration;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Repositories on the SQL Server stand-in, loaded as the program loads them: under the "Loading" key.
    /// </summary>
    public class RepositoryTests
    {
        /// <summary>
        /// Shop declares two extents of Person, People and Staff, and Stock declares Items, so both
        /// modules together give three tables.
        /// </summary>
        private const string Shop = "module Shop {\n    type Person {\n        Name : Text;\n    }\n    People : Person*;\n    Staff : Person*;\n}\n";
        private const string Stock = "module Stock {\n    type Item {\n        Sku : Text;\n    }\n    Items : Item*;\n}\n";

        /// <summary>
        /// One wrapper serves compiling, installing and loading within a test.
        /// </summary>
        private readonly MWrapper wrapper = new MWrapper();

        public RepositoryTests()
        {
            // The folders that the program makes when it starts, named as it names them.
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + ContentType.Source);
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + ContentType.Destination);
        }

        /// <summary>
        /// Each source becomes "m&lt;i&gt;.m", compiled with the "TSql10" target into
        /// "m&lt;i&gt;.mx" in the same folder and installed into one new repository; the flag built
        /// from i == 0 is true only for the first source.
        /// </summary>
        private MRepository Install(params string[] sources)
        {
            MRepository repository = Helper.NewRepository();
            string folder = Helper.NewFolder();
            for (int i = 0; i < sources.Length; i++)
            {
                string mFile = Helper.WriteM(folder, "m" + i, sources[i]);
                wrapper.CompileMFile("m" + i, mFile, "TSql10", "image", folder);
                wrapper.InstallImageToRepository(Path.Combine(folder, "m" + i + ".mx"), repository.InitialCatalog, repository.DataSource, false, repository.UserID, repository.Password, i == 0, true);
            }
            return repository;
        }

        /// <summary>
        /// Wraps work in the "Loading" task so that CancelItem("Loading") inside the work reaches
        /// the running load.
        /// </summary>
        private static T Loading<T>(Func<T> work)
        {
            return Helper.InTask("Loading", work);
        }

        [Fact]
        public void LoadsARepositoryDataSourceOneFilePerTable()
        {
            MRepository repository = Install(Shop, Stock);

            MDataSource source = Loading(() => MDataSourceHandler.ExtractMDataSource(typeof(MRepository), repository.ConnectionString, "shop", null, ContentType.Source, wrapper));

            Assert.Equal(typeof(MRepository), source.Type);
            // One file per table across both modules: People and Staff from Shop, Items from
            // Stock, sorted because the order is not asserted.
            Assert.Equal(new[] { "Items", "People", "Staff" }, source.Children.Select(file => file.Name).OrderBy(name => name));
            // Each table's file holds one module named after the table, here People, with the
            // Person type inside it.
            Assert.Equal("Person", Helper.Find(source, "People", "People", "Person").Name);
            // ContentType.Source sends the per-table files into Temp\Source under the base
            // directory.
            string people = AppDomain.CurrentDomain.BaseDirectory + "Temp\\Source\\People.m";
            Assert.Equal(people, ((MFile)source.Children.Single(file => file.Name == "People")).FileName);
            Assert.Contains("module People", File.ReadAllText(people));
        }

        [Fact]
        public void ACancelledLoadReturnsNoFiles()
        {
            MRepository repository = Install(Shop);

            MDataSource source = Loading(() => TaskManager<Task>.CancelItem("Loading")
                ? MDataSourceHandler.ExtractMDataSource(typeof(MRepository), repository.ConnectionString, "shop", null, ContentType.Destination, wrapper) : null);

            Assert.Empty(source.Children);
        }

        [Fact]
        public void ReloadsARepositoryToRepositoryProjectWithItsData()
        {
            // The second repository differs only in Person.Name's type, giving the compare one
            // change.
            MRepository first = Install(Shop), second = Install(Shop.Replace("Name : Text", "Name : Integer32"));
            MDataSource source = Loading(() => MDataSourceHandler.ExtractMDataSource(typeof(MRepository), first.ConnectionString, first.InitialCatalog, null, ContentType.Source, wrapper));
            MDataSource destination = Loading(() => MDataSourceHandler.ExtractMDataSource(typeof(MRepository), second.ConnectionString, second.InitialCatalog, null, ContentType.Destination, wrapper));
            MProject saved = new MProject("repositories", Helper.NewFolder(), DateTime.Now, source, destination, "1.0.0.0", DateTime.Now);
            saved.Save();

            MProjectCollection projects = new MProjectCollection();
            // Reloading with data reads the repositories again, so it also runs under the
            // "Loading" key; the lambda returns projects only because Loading needs a value.
            Loading(() => { projects.LoadMProjects(saved.FileName, true, wrapper); return projects; });

            MProject project = projects.Single();
            Assert.Equal(MProjectTypes.RepositoryToRepository.Name, project.TypeName);
            // For a repository the saved SourcePath is a connection string, so parsing it back
            // gives the first repository's catalog.
            Assert.Equal(first.InitialCatalog, new MRepository { ConnectionString = project.Source.SourcePath }.InitialCatalog);
            project.Source.CompareTo(project.Destination);
            // Staff is one of the two tables built from Person, so its Name line is marked Changed
            // like People's.
            Assert.Equal(MStatus.Changed, Helper.Find(project.Destination, "Staff", "Staff", "Person", "Name").Status);
        }

        [Fact]
        public void ListsTheServerDatabasesLessTheIgnoredOnes()
        {
            MRepository repository = Install(Stock);
            // A server-level connection string with no Initial Catalog, so every database on the
            // server can be listed.
            string server = "Password=secret;Persist Security Info=True;User ID=migration;Data Source=" + Helper.Server;

            // GetDBs returns the server's database names less the configured ignored ones; master
            // is expected among those left out.
            string[] databases = IOHandler.GetDBs(server, ConfigHandler.IgnoredDBsHandler.DBCollection.ToList());

            Assert.Contains(repository.InitialCatalog, databases);
            Assert.DoesNotContain("master", databases);
            using (SqlConnection connection = new SqlConnection(server))
            {
                connection.Open();
                // The major version is the number before the first dot of ServerVersion, and it
                // must be at least 10.
                Assert.True(Convert.ToInt32(connection.ServerVersion.Split('.')[0]) >= 10);
            }
        }

        [Fact]
        public void LeavesOutTheIgnoredTables()
        {
            MRepository repository = Install(Shop);

            // Ignoring Staff leaves only the People table of Shop.
            DataTable tables = IOHandler.GetDBTables(repository.ConnectionString, new List<string> { "Staff" });

            // Column 1 holds the schema, named after the module, and column 2 holds the table,
            // named after the extent.
            Assert.Equal("Shop", tables.Rows.Cast<DataRow>().Single()[1]);
            Assert.Equal("People", tables.Rows.Cast<DataRow>().Single()[2]);
        }

        [Fact]
        public void KeepsTheConnectionDetailsInStepWithTheConnectionString()
        {
            // Setting ConnectionString fills the separate details; with a user and password,
            // IntegratedSecurity reads false.
            MRepository sql = new MRepository { ConnectionString = "Data Source=srv;Initial Catalog=db;User ID=u;Password=p" };
            MRepository windows = new MRepository { DataSource = "srv", InitialCatalog = "db", IntegratedSecurity = true };

            Assert.Equal(new object[] { "srv", "db", false, "u", "p" }, new object[] { sql.DataSource, sql.InitialCatalog, sql.IntegratedSecurity, sql.UserID, sql.Password });
            Assert.True(new MRepository { ConnectionString = windows.ConnectionString }.IntegratedSecurity);
            // A connection string built for integrated security carries no user or password, and
            // parsing it back gives IntegratedSecurity true.
            Assert.Equal("Data Source=srv;Initial Catalog=db;Integrated Security=True", windows.ConnectionString);
        }
    }
}
