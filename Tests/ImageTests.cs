/*
 * Integration tests for compiling M files into .mx images, installing them into repository
 * databases and reading M back out, with each step run inside a TaskManager task as the program's
 * pages do. Compile writes the M text into the test's folder and expects the image next to it. The
 * repository tests install images into a database named per repository and extract from it with
 * ExtractM and ExtractMCode. Other tests cover compiler errors, cancelled tasks and images that
 * lack the M part.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using OsloBase.Core;
using OsloBase.CoreHandler;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;
using Xunit;

namespace Tests
{
    public class ImageTests
    {
        private const string Shop = "module Shop {\n    type Person {\n        Id : Integer32 => AutoNumber();\n        Name : Text#100;\n        Tags : {Text*};\n    } where identity Id;\n    People : {Person*};\n}\n";
        private const string Stock = "module Stock {\n    type Item {\n        Sku : Text;\n    }\n    Items : Item*;\n}\n";

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string folder = Helper.NewFolder();
        private readonly MWrapper wrapper = new MWrapper();

        /// <summary>
        /// Runs the work as the merge page does: inside a task under its own key.
        /// </summary>
        private static T InTask<T>(Func<string, T> work)
        {
            // A fresh key per call keeps tasks apart, and the work receives the same key, so
            // handler calls and CancelItem act on its own task.
            string key = Guid.NewGuid().ToString();
            return Helper.InTask(key, () => work(key));
        }

        private string Compile(string name, string source)
        {
            string mFile = Helper.WriteM(folder, name, source);
            // The compile must report success; the returned path is only where the image is
            // expected, named after the M file.
            Assert.True(InTask(key => MFileCollectionHandler.CompileMFile<Task>(wrapper, key, name + ".m", mFile, "TSql10", "image", folder)));
            return Path.Combine(folder, name + ".mx");
        }

        [Fact]
        public void CompilesInstallsAndExportsTheTypesThatWentIn()
        {
            string shopImage = Compile("shop", Shop);
            string stockImage = Compile("stock", Stock);
            MRepository repository = Helper.NewRepository();

            // The first install passes true as the fifth argument and the second passes false, so
            // stock joins shop in the same database; the next test shows that passing true again
            // leaves Shop unextractable.
            Assert.True(InTask(key => MFileCollectionHandler.InstallImageToRepository<Task>(wrapper, key, shopImage, repository, true, true)));
            Assert.True(InTask(key => MFileCollectionHandler.InstallImageToRepository<Task>(wrapper, key, stockImage, repository, false, true)));
            string exported = Path.Combine(folder, "People.mx");
            Assert.True(wrapper.ExtractM("Shop", "People", exported, repository.InitialCatalog, repository.DataSource, false, repository.UserID, repository.Password));
            string mCode = wrapper.ExtractMCode(exported, "Shop");

            // The round trip reproduces the source text exactly, except that the module takes the
            // name People given to ExtractM.
            Assert.Equal(Shop.Replace("module Shop", "module People"), mCode);
            MDataSource people = Helper.Load(Helper.WriteM(Helper.NewFolder(), "People", mCode), typeof(MFile));
            // The path runs through file People, module People, then type Person.
            Assert.Equal("Person", Helper.Find(people, "People", "People", "Person").Name);
            Assert.True(wrapper.ExtractM("Stock", "Items", Path.Combine(folder, "Items.mx"), repository.InitialCatalog, repository.DataSource, false, repository.UserID, repository.Password));
        }

        [Fact]
        public void InstallingIntoANewDatabaseDropsWhatItHeld()
        {
            MRepository repository = Helper.NewRepository();
            InTask(key => MFileCollectionHandler.InstallImageToRepository<Task>(wrapper, key, Compile("shop", Shop), repository, true, true));
            InTask(key => MFileCollectionHandler.InstallImageToRepository<Task>(wrapper, key, Compile("stock", Stock), repository, true, true));

            // Assert.Throws requires exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => wrapper.ExtractM("Shop", "People", Path.Combine(folder, "People.mx"), repository.InitialCatalog, repository.DataSource, false, repository.UserID, repository.Password));
        }

        [Fact]
        public void ASyntaxErrorReachesTheCallerWithTheCompilerMessage()
        {
            Exception exception = Assert.Throws<Exception>(() => Compile("broken", "module Shop {\n    type Person {\n        Name : Text\n    }\n}\n"));

            Assert.Contains("broken.m(4,5)", exception.Message);
            Assert.Contains("';' expected", exception.Message);
        }

        [Fact]
        public void ACancelledTaskRunsNoTool()
        {
            string mFile = Helper.WriteM(folder, "shop", Shop);
            string image = Compile("stock", Stock);

            // The task is cancelled from inside its own work before the handler runs. Because of
            // &&, the handler runs only if CancelItem returned true, and it must then return
            // false.
            Assert.False(InTask(key => TaskManager<Task>.CancelItem(key) && MFileCollectionHandler.CompileMFile<Task>(wrapper, key, "shop.m", mFile, "TSql10", "image", folder)));
            Assert.False(InTask(key => TaskManager<Task>.CancelItem(key) && MFileCollectionHandler.InstallImageToRepository<Task>(wrapper, key, image, Helper.NewRepository(), true, true)));
            // No image for shop.m appears after the cancelled compile.
            Assert.False(File.Exists(Path.Combine(folder, "shop.mx")));
        }

        [Fact]
        public void AnImageWithoutTheMPartGivesAnError()
        {
            string image = Path.Combine(folder, "other.mx");
            // A valid package whose only part is /other.xml, so it lacks the part named by
            // CompilationUnitPartName.
            using (Package package = Package.Open(image, FileMode.Create))
            {
                package.CreatePart(new Uri("/other.xml", UriKind.Relative), "text/xml");
            }

            Assert.Throws<FileFormatException>(() => wrapper.GetPartText(image, wrapper.CompilationUnitPartName));
            Assert.Throws<FileFormatException>(() => wrapper.ExtractMCode(image, "Shop"));
        }
    }
}
