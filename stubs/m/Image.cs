// Stand-in for the Oslo SDK's M image format, shared by the m.exe and mx.exe stand-ins: a package whose
// part /mxExportedCompilationUnit.xaml holds a compilation unit as XAML.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;

namespace OsloTools
{
    internal static class Image
    {
        private static readonly Uri PartUri = new Uri("/mxExportedCompilationUnit.xaml", UriKind.Relative);

        public static void Write(string fileName, string xaml)
        {
            using (Package package = Package.Open(fileName, FileMode.Create))
            {
                PackagePart part = package.CreatePart(PartUri, "application/xaml+xml");
                using (StreamWriter writer = new StreamWriter(part.GetStream()))
                {
                    writer.Write(xaml);
                }
            }
        }

        public static string Read(string fileName)
        {
            using (Package package = Package.Open(fileName, FileMode.Open, FileAccess.Read))
            using (StreamReader reader = new StreamReader(package.GetPart(PartUri).GetStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Splits "-name:value" options from the other arguments; a bare "-flag" gets an empty value.
        /// </summary>
        public static Dictionary<string, string> Options(string[] args, List<string> arguments)
        {
            Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                if (!arg.StartsWith("-"))
                {
                    arguments.Add(arg);
                    continue;
                }
                int colon = arg.IndexOf(':');
                options[colon < 0 ? arg.Substring(1) : arg.Substring(1, colon - 1)] = colon < 0 ? string.Empty : arg.Substring(colon + 1);
            }
            return options;
        }
    }
}
