/*
 * Tests for MProject: building one from two loaded data sources, saving it as XML and reloading it
 * through MProjectCollection.LoadMProjects. Reloading comes in two modes: headers only for listing
 * a folder, or with the data sources rebuilt so they can be compared. A project whose source file
 * is gone is dropped from the list, while a project whose M file no longer parses makes the load
 * throw. The project's type is chosen from the pair of source and destination data source types.
 */
using System;
using System.IO;
using System.Linq;
using OsloBase.Core;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;
using Xunit;

namespace Tests
{
    public class ProjectTests
    {
        private const string Shop = "module Shop {\n    type Person {\n        Name : Text;\n    }\n}\n";
        private static readonly DateTime Created = new DateTime(2026, 3, 14, 15, 9, 26), Compared = new DateTime(2026, 11, 2);

        /// <summary>
        /// xUnit makes a new instance for each test, so every test saves its projects into a folder
        /// of its own.
        /// </summary>
        private readonly string folder = Helper.NewFolder();

        /// <summary>
        /// Source and destination M go into separate fresh folders and are loaded as single files;
        /// only the project file lands in the test's shared folder.
        /// </summary>
        private MProject NewProject(string name, string sourceM, string destinationM)
        {
            MDataSource source = Helper.Load(Helper.WriteM(Helper.NewFolder(), "source", sourceM), typeof(MFile));
            MDataSource destination = Helper.Load(Helper.WriteM(Helper.NewFolder(), "destination", destinationM), typeof(MFile));
            return new MProject(name, folder, Created, source, destination, "1.0.0.0", Compared);
        }

        [Fact]
        public void SavesAProjectAsXmlInItsFolder()
        {
            MProject project = NewProject("shop", Shop, Shop);

            // Save writes "<name>.oslodiffproj" into the project's folder, here
            // "shop.oslodiffproj".
            project.Save();
            string copy = Path.Combine(Helper.NewFolder(), "copy.xml");
            project.SaveAs(copy);

            string saved = File.ReadAllText(Path.Combine(folder, "shop.oslodiffproj"));
            // SaveAs to any other path must write exactly the same XML as Save.
            Assert.Equal(saved, File.ReadAllText(copy));
            Assert.Contains("<name>shop</name>", saved);
            Assert.Contains("<SourcePath>" + project.Source.SourcePath + "</SourcePath>", saved);
            // Two MFile sources give the type name "MSourceFile to MSourceFile".
            Assert.Equal("MSourceFile to MSourceFile", project.TypeName);
        }

        [Fact]
        public void ListsTheFolderProjectsWithoutTheirData()
        {
            NewProject("shop", Shop, Shop).Save();

            MProjectCollection projects = new MProjectCollection();
            projects.LoadMProjects(folder, false, new MWrapper());

            MProject project = projects.Single();
            Assert.Equal("shop", project.Name);
            Assert.Equal("MSourceFile to MSourceFile", project.TypeName);
            Assert.Equal("1.0.0.0", project.Version);
            Assert.Equal(Created.Date, project.CreationDate);
            Assert.Equal(Compared, project.LastCompareDate);
            Assert.Null(project.Source);
        }

        [Fact]
        public void LoadsOneProjectWithItsDataReadyToCompare()
        {
            // The destination differs only in Name's type, Text becoming Integer32, so the compare
            // below has one field to mark.
            MProject saved = NewProject("shop", Shop, Shop.Replace("Text", "Integer32"));
            saved.Save();

            MProjectCollection projects = new MProjectCollection();
            // Passing one project's file name instead of a folder loads just that project, and
            // true rebuilds its data sources from their saved paths.
            projects.LoadMProjects(saved.FileName, true, new MWrapper());

            MProject project = projects.Single();
            Assert.Equal(saved.Source.SourcePath, project.Source.SourcePath);
            Assert.Equal(typeof(MFile), project.Destination.Type);
            project.Source.CompareTo(project.Destination);
            // After CompareTo, the destination's Name line under file "destination", module Shop
            // and type Person has status Changed.
            Assert.Equal(MStatus.Changed, Helper.Find(project.Destination, "destination", "Shop", "Person", "Name").Status);
        }

        [Fact]
        public void LeavesOutAProjectWhoseSourceFileWasDeleted()
        {
            MProject gone = NewProject("gone", Shop, Shop);
            gone.Save();
            NewProject("kept", Shop, Shop).Save();
            // Only the source M file of "gone" is deleted; its project file stays in the folder.
            File.Delete(gone.Source.SourcePath);

            MProjectCollection projects = new MProjectCollection();
            projects.LoadMProjects(folder, false, new MWrapper());

            // A project whose source file is gone is silently skipped, even in the header-only
            // mode.
            Assert.Equal(new[] { "kept" }, projects.Select(project => project.Name));
        }

        [Fact]
        public void LoadingAProjectWhoseMFileBecameInvalidThrows()
        {
            MProject project = NewProject("shop", Shop, Shop);
            project.Save();
            // An unclosed module makes the destination unparseable, so rebuilding the data throws
            // rather than skipping the project.
            File.WriteAllText(project.Destination.SourcePath, "module Shop {");

            Assert.Throws<InvalidDataException>(() => new MProjectCollection().LoadMProjects(project.FileName, true, new MWrapper()));
        }

        /// <summary>
        /// All nine pairs of the three kinds MFile, MFileCollection and MRepository, each mapped to
        /// its own nested type of MProjectTypes.
        /// </summary>
        [Theory]
        [InlineData(typeof(MFile), typeof(MFile), typeof(MProjectTypes.MFileToMFile))]
        [InlineData(typeof(MFile), typeof(MFileCollection), typeof(MProjectTypes.MFileToMFileCollection))]
        [InlineData(typeof(MFileCollection), typeof(MFileCollection), typeof(MProjectTypes.MFileCollectionToMFileCollection))]
        [InlineData(typeof(MFileCollection), typeof(MFile), typeof(MProjectTypes.MFileCollectionToMFile))]
        [InlineData(typeof(MRepository), typeof(MRepository), typeof(MProjectTypes.RepositoryToRepository))]
        [InlineData(typeof(MFile), typeof(MRepository), typeof(MProjectTypes.MFileToRepository))]
        [InlineData(typeof(MRepository), typeof(MFile), typeof(MProjectTypes.RepositoryToMFile))]
        [InlineData(typeof(MRepository), typeof(MFileCollection), typeof(MProjectTypes.RepositoryToMFileCollection))]
        [InlineData(typeof(MFileCollection), typeof(MRepository), typeof(MProjectTypes.MFileCollectionToRepository))]
        public void TakesItsTypeFromThePairOfDataSourceTypes(Type sourceType, Type destinationType, Type projectType)
        {
            // This constructor takes the two data source types instead of loaded sources, so no
            // files are needed.
            MProject project = new MProject("p", folder, Created, sourceType, destinationType, "1.0.0.0", Compared);

            Assert.Equal(projectType, project.Type);
            // TypeName is the static Name property of the chosen nested type.
            Assert.Equal(projectType.GetProperty("Name").GetValue(null), project.TypeName);
            // Exactly one nested type may carry this name, so a saved TypeName maps back to one
            // project type.
            Assert.Single(typeof(MProjectTypes).GetNestedTypes(), type => project.TypeName.Equals(type.GetProperty("Name").GetValue(null)));
        }
    }
}
