/*
 * Tests for comparing two data sources: M text is written to fresh temporary files and loaded as
 * MDataSource trees, and CompareTo sets a status on every node of both trees. Inserted marks what
 * only the source has, Deleted what only the destination has, Changed a node whose counterpart
 * differs, and Identical a match. GetMBlocks is checked for filtering types by status, and the
 * last test checks SetStatus's precedence on a single module.
 */
using System.Collections.Generic;
using System.Linq;
using OsloBase.Core;
using OsloBase.CoreHandler;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;
using Xunit;

namespace Tests
{
    public class CompareTests
    {
        /// <summary>
        /// Compared with Version2, Person differs (Age changes type, Email is only here and Phone
        /// only there), and Order is the same. Invoice and module Billing exist only here, and
        /// Legacy and module Archive exist only in Version2.
        /// </summary>
        private const string Version1 =
            "module Shop {\n    type Person {\n        Name : Text;\n        Age : Integer32;\n        Email : Text;\n    }\n"
            + "    type Order {\n        Id : Integer32;\n    }\n    type Invoice {\n        Id : Integer32;\n    }\n}\n"
            + "module Billing {\n    type Account {\n        Id : Integer32;\n    }\n}\n";

        private const string Version2 =
            "module Shop {\n    type Person {\n        Name : Text;\n        Age : Text;\n        Phone : Text;\n    }\n"
            + "    type Order {\n        Id : Integer32;\n    }\n    type Legacy {\n        Id : Integer32;\n    }\n}\n"
            + "module Archive {\n    type Box {\n        Id : Integer32;\n    }\n}\n";

        [Fact]
        public void ComparesTwoDataSourcesAndFiltersTheirTypesByStatus()
        {
            string folder = Helper.NewFolder();
            MDataSource source = Helper.Load(Helper.WriteM(folder, "v1", Version1), typeof(MFile));
            MDataSource destination = Helper.Load(Helper.WriteM(folder, "v2", Version2), typeof(MFile));

            source.CompareTo(destination);

            MWrapper wrapper = new MWrapper();
            // GetMBlocks returns the types with the given status, in file order across modules, as
            // Invoice before Account shows.
            Assert.Equal(new[] { "Person" }, wrapper.GetMBlocks(source, MStatus.Changed).Select(block => block.Name));
            Assert.Equal(new[] { "Order" }, wrapper.GetMBlocks(source, MStatus.Identical).Select(block => block.Name));
            Assert.Equal(new[] { "Invoice", "Account" }, wrapper.GetMBlocks(source, MStatus.Inserted).Select(block => block.Name));
            // Types found only in the destination are Deleted on the destination side, and the
            // destination gets no Inserted types.
            Assert.Equal(new[] { "Legacy", "Box" }, wrapper.GetMBlocks(destination, MStatus.Deleted).Select(block => block.Name));
            Assert.Empty(wrapper.GetMBlocks(destination, MStatus.Inserted));
        }

        [Fact]
        public void GivesEveryFileModuleTypeAndFieldTheStatusOfItsCounterpart()
        {
            string folder = Helper.NewFolder();
            MDataSource source = Helper.Load(Helper.WriteM(folder, "v1", Version1), typeof(MFile));
            MDataSource destination = Helper.Load(Helper.WriteM(folder, "v2", Version2), typeof(MFile));

            source.CompareTo(destination);
            // Statuses of both trees in pre-order, kept to show that a second CompareTo leaves
            // every status as it was.
            List<MStatus> firstRun = Statuses(source).Concat(Statuses(destination)).ToList();
            source.CompareTo(destination);

            // The single files of two M file data sources pair although their names differ.
            Assert.Equal(MStatus.Changed, Helper.Find(source, "v1").Status);
            // A module is Changed when one of its types is changed.
            Assert.Equal(MStatus.Changed, Helper.Find(destination, "v2", "Shop").Status);
            Assert.Equal(MStatus.Changed, Helper.Find(source, "v1", "Shop", "Person", "Age").Status);
            Assert.Equal(MStatus.Changed, Helper.Find(destination, "v2", "Shop", "Person", "Age").Status);
            Assert.Equal(MStatus.Identical, Helper.Find(source, "v1", "Shop", "Person", "Name").Status);
            // The opening brace is a line node of its own, found by its trimmed text.
            Assert.Equal(MStatus.Identical, Helper.Find(source, "v1", "Shop", "Person", "{").Status);
            Assert.Equal(MStatus.Inserted, Helper.Find(source, "v1", "Shop", "Person", "Email").Status);
            Assert.Equal(MStatus.Deleted, Helper.Find(destination, "v2", "Shop", "Person", "Phone").Status);
            Assert.Equal(MStatus.Identical, Helper.Find(destination, "v2", "Shop", "Order", "Id").Status);
            Assert.Equal(MStatus.Inserted, Helper.Find(source, "v1", "Shop", "Invoice", "Id").Status);
            Assert.Equal(MStatus.Deleted, Helper.Find(destination, "v2", "Shop", "Legacy").Status);
            Assert.Equal(MStatus.Inserted, Helper.Find(source, "v1", "Billing").Status);
            Assert.Equal(MStatus.Inserted, Helper.Find(source, "v1", "Billing", "Account", "Id").Status);
            Assert.Equal(MStatus.Deleted, Helper.Find(destination, "v2", "Archive", "Box").Status);
            Assert.Equal(firstRun, Statuses(source).Concat(Statuses(destination)));
        }

        [Fact]
        public void PairsTheFilesOfTwoFoldersByName()
        {
            // Folder collections pair files by name: stock pairs with stock, while shop and
            // archive have no namesake and stay unpaired even though their contents overlap.
            string sourceFolder = Helper.NewFolder(), destinationFolder = Helper.NewFolder();
            const string Stock = "module Stock {\n    type Item {\n        Sku : Text;\n    }\n}\n";
            Helper.WriteM(sourceFolder, "stock", Stock);
            Helper.WriteM(sourceFolder, "shop", Version1);
            Helper.WriteM(destinationFolder, "stock", Stock);
            Helper.WriteM(destinationFolder, "archive", Version2);
            MDataSource source = Helper.Load(sourceFolder, typeof(MFileCollection));
            MDataSource destination = Helper.Load(destinationFolder, typeof(MFileCollection));

            source.CompareTo(destination);

            Assert.Equal(MStatus.Identical, Helper.Find(source, "stock", "Stock", "Item", "Sku").Status);
            Assert.Equal(MStatus.Inserted, Helper.Find(source, "shop").Status);
            Assert.Equal(MStatus.Inserted, Helper.Find(source, "shop", "Shop", "Order").Status);
            Assert.Equal(MStatus.Deleted, Helper.Find(destination, "archive", "Archive").Status);
        }

        [Fact]
        public void SetStatusLetsIdenticalBeatChangedAndChangedBeatInsertedOrDeleted()
        {
            MModule module = new MModule("Shop", typeof(MModule), null);
            module.Children.Add(new MLine(1, "    Name : Text;", typeof(MLineType.Parameter), null));

            // Inserted set on the module reaches its line as well.
            module.SetStatus(MStatus.Inserted);
            Assert.Equal(MStatus.Inserted, module.Children[0].Status);
            // Changed replaces Inserted, and the Deleted that follows does not replace Changed.
            // The line keeps Inserted, so Changed is not pushed down to children.
            module.SetStatus(MStatus.Changed);
            module.SetStatus(MStatus.Deleted);
            Assert.Equal(MStatus.Changed, module.Status);
            Assert.Equal(MStatus.Inserted, module.Children[0].Status);
            // Identical replaces Changed and is not replaced by a later Changed.
            module.SetStatus(MStatus.Identical);
            module.SetStatus(MStatus.Changed);
            Assert.Equal(MStatus.Identical, module.Status);
        }

        /// <summary>
        /// Flattens a tree's statuses in pre-order: the node first, then each child's subtree in
        /// order.
        /// </summary>
        private static IEnumerable<MStatus> Statuses(MBase node)
        {
            return new[] { node.Status }.Concat(node.Children.SelectMany(Statuses));
        }
    }
}
