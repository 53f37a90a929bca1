// Stand-in for the Oslo SDK's mx.exe repository tool, over a folder-backed store beside it
// (Repository\<server>\<database>\): each installed module is kept as <module>.xaml, its compilation
// unit, and <module>.tables, the names of its extents (the module's tables).
//   mx.exe install image.mx -server:S -database:D [-create]   adds the image's modules to the store; -create
//                                                             starts the database afresh
//   mx.exe export -module:M -ex:E -out:image.mx -d:D -s:S     writes the image of module M, which holds extent E
// Authentication options (-u:, -p:, -t:), -recurse: and -f are accepted and ignored. Errors go to stderr with exit code 1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.M.Syntax;
using Portable.Xaml;

namespace OsloTools
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            List<string> arguments = new List<string>();
            Dictionary<string, string> options = Image.Options(args, arguments);
            try
            {
                if (arguments.Count == 2 && arguments[0] == "install")
                {
                    Install(arguments[1], Database(options["server"], options["database"]), options.ContainsKey("create"));
                    return 0;
                }
                if (arguments.Count == 1 && arguments[0] == "export")
                {
                    Export(Database(options["s"], options["d"]), options["module"], options["ex"], options["out"]);
                    return 0;
                }
                Console.Error.WriteLine("usage: mx.exe install image.mx -server:S -database:D [-create] | export -module:M -ex:E -out:image.mx -d:D -s:S");
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("error: " + exception.Message);
            }
            return 1;
        }

        private static string Database(string server, string database)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Repository", server, database);
        }

        private static void Install(string image, string database, bool create)
        {
            CompilationUnit unit = (CompilationUnit)XamlServices.Parse(Image.Read(image));
            if (create && Directory.Exists(database))
            {
                Directory.Delete(database, true);
            }
            Directory.CreateDirectory(database);
            foreach (ModuleDeclaration module in unit.Modules)
            {
                CompilationUnit moduleUnit = new CompilationUnit { FileName = unit.FileName };
                moduleUnit.Modules.Add(module);
                File.WriteAllText(Path.Combine(database, module.Name.Value + ".xaml"), XamlServices.Save(moduleUnit));
                File.WriteAllLines(Path.Combine(database, module.Name.Value + ".tables"), module.Members.OfType<ExtentDeclaration>().Select(extent => extent.Name));
            }
        }

        private static void Export(string database, string module, string extent, string image)
        {
            string tables = Path.Combine(database, module + ".tables");
            if (!File.Exists(tables) || !File.ReadAllLines(tables).Contains(extent))
            {
                throw new InvalidOperationException(string.Format("the database holds no table {0}.{1}", module, extent));
            }
            Image.Write(image, File.ReadAllText(Path.Combine(database, module + ".xaml")));
        }
    }
}
