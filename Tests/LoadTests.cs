/*
 * Tests that M source files load into an MDataSource tree of files, modules, type blocks and
 * lines, each node carrying its name, kind and text. Single files load through MFile and folders
 * through MFileCollection. The remaining tests check the loader's pieces: which sources it refuses
 * with InvalidDataException, how MLineTypeHandler classifies one line, how CheckDuplication
 * reports a repeated name, and that every block's original text sits inside its module's original
 * text.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.M.Syntax;
using OsloBase.Core;
using OsloBase.CoreHandler;
using Xunit;

namespace Tests
{
    public class LoadTests
    {
        private const string Shop = "module Shop {\n    // people and their orders\n    type Person {\n        Name : Text;\n        Age : Integer32;\n    } where identity Name;\n    type Order {\n        Id : Integer32;\n    }\n    type Stub {\n    }\n    People : Person*;\n}\n";

        [Fact]
        public void LoadsOneMFileAsADataSource()
        {
            string path = Helper.WriteM(Helper.NewFolder(), "shop", Shop);

            MDataSource source = Helper.Load(path, typeof(MFile));

            MFile file = (MFile)source.Children.Single();
            Assert.Equal("shop", file.Name);
            Assert.Equal(path, file.FileName);
            // The file node keeps the file system's last write time, so a stale load can be told
            // from a fresh one.
            Assert.Equal(File.GetLastWriteTime(path), file.LastWriteTime);
            Assert.Contains("type Order", file.Content);
            MBase module = file.Children.Single();
            Assert.Equal("Shop", module.Name);
            Assert.Equal(new[] { "Person", "Order" }, module.Children.Select(block => block.Name));
            MBase person = module.Children[0];
            Assert.Equal(typeof(TypeDeclaration), person.Type);
            Assert.Contains("Age : Integer32;", person.Content);
            // Person's lines in order: the header kind, a block start, one Parameter for each of
            // Name and Age, and a block end for the closing line that carries the where clause.
            Assert.Equal(new[] { "MSchemaName", "BlockStart", "Parameter", "Parameter", "BlockEnd" }, person.Children.Select(line => line.Type.Name));
        }

        [Fact]
        public void LoadsAFolderOfMFiles()
        {
            string folder = Helper.NewFolder();
            Helper.WriteM(folder, "shop", Shop);
            Helper.WriteM(folder, "stock", "module Stock {\n    type Item {\n        Sku : Text;\n    }\n}\n");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not M");

            MDataSource source = Helper.Load(folder, typeof(MFileCollection));

            // Sorted before comparing because the assertion does not rely on the order in which
            // the folder's files come back.
            Assert.Equal(new[] { "shop", "stock" }, source.Children.Select(file => file.Name).OrderBy(name => name));
            Assert.Equal("Item", Helper.Find(source, "stock", "Stock", "Item").Name);
        }

        /// <summary>
        /// Each source must be refused: a missing ';', an empty file, a type with no fields, a
        /// module holding only an extent, the same module twice, the same type twice in one module,
        /// and the same field twice in one type.
        /// </summary>
        [Theory]
        [InlineData("module Shop {\n    type Person {\n        Name : Text\n    }\n}\n")]
        [InlineData("")]
        [InlineData("module Shop {\n    type Empty {\n    }\n}\n")]
        [InlineData("module Shop {\n    People : Text*;\n}\n")]
        [InlineData("module Shop {\n    type Person {\n        Name : Text;\n    }\n}\nmodule Shop {\n    type Order {\n        Id : Text;\n    }\n}\n")]
        [InlineData("module Shop {\n    type Person {\n        Name : Text;\n    }\n    type Person {\n        Age : Text;\n    }\n}\n")]
        [InlineData("module Shop {\n    type Person {\n        Name : Text;\n        Name : Integer32;\n    }\n}\n")]
        public void RefusesAFileThatCannotBeParsedOrIsNotAValidModel(string source)
        {
            string path = Helper.WriteM(Helper.NewFolder(), "bad", source);

            InvalidDataException exception = Assert.Throws<InvalidDataException>(() => Helper.Load(path, typeof(MFile)));
            // Every refused case gives this same message, whatever the cause.
            Assert.Equal("One or more files contain MFile invalid structures.", exception.Message);
        }

        [Theory]
        [InlineData("type Person", "MSchemaName")]
        [InlineData("{", "BlockStart")]
        [InlineData("} where identity Name;", "BlockEnd")]
        [InlineData("    Name : Text;", "Parameter")]
        [InlineData("    Identity Id;", "Identity")]
        [InlineData("    // a note", "Unknown")]
        public void GivesEachLineItsKind(string line, string kind)
        {
            // GetMlineType judges one line of text on its own; a comment line such as "// a note"
            // falls to Unknown.
            Assert.Equal(kind, MLineTypeHandler.GetMlineType(line).Name);
        }

        [Fact]
        public void CheckDuplicationNamesTheKindAndTheRepeatedName()
        {
            // Two Parameter lines that share the name Name, the same clash as the last case of the
            // theory above.
            MCollection<MBase> lines = new MCollection<MBase>
            {
                new MLine(1, "    Name : Text;", typeof(MLineType.Parameter), null),
                new MLine(2, "    Name : Integer32;", typeof(MLineType.Parameter), null)
            };

            // The message holds both the label passed to CheckDuplication and the repeated name.
            DuplicateNameException exception = Assert.Throws<DuplicateNameException>(() => lines.CheckDuplication("Line"));
            Assert.Contains("Line", exception.Message);
            Assert.Contains("Name", exception.Message);
            lines.RemoveAt(1);
            // With the second line removed, no name repeats and the same call must not throw.
            lines.CheckDuplication("Line");
        }

        [Fact]
        public void EachTypeStandsInsideItsModuleOriginalContent()
        {
            MDataSource source = Helper.Load(Helper.WriteM(Helper.NewFolder(), "shop", Shop), typeof(MFile));

            MBase module = Helper.Find(source, "shop", "Shop");
            // A block's OriginalContent is a substring of its module's OriginalContent, so a block
            // can be located in the module text.
            Assert.All(module.Children, block => Assert.Contains(block.OriginalContent, module.OriginalContent));
            // Person's original text runs past its closing brace to take in the where clause.
            Assert.Contains("where identity Name;", module.Children[0].OriginalContent);
        }
    }
}
