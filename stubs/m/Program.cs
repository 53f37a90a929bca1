// Stand-in for the Oslo SDK's m.exe compiler: "m.exe file.m -out:image.mx" parses the M file and writes
// the image of its compilation unit; a syntax error goes to stderr with exit code 1. Other options (-t:,
// -p:, -v) are accepted and ignored.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.M.Parser;
using Microsoft.M.Syntax;
using Portable.Xaml;

namespace OsloTools
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            List<string> files = new List<string>();
            Dictionary<string, string> options = Image.Options(args, files);
            if (files.Count != 1 || !options.ContainsKey("out"))
            {
                Console.Error.WriteLine("usage: m.exe file.m -out:image.mx");
                return 2;
            }
            string error = null;
            SourceParser parser = new SourceParser();
            parser.ErrorRaised += (sender, e) => error = e.Message;
            ISyntaxTerm unit;
            using (StreamReader source = new StreamReader(files[0]))
            {
                unit = parser.ParseTerm(source, files[0]);
            }
            if (unit == null)
            {
                Console.Error.WriteLine(error);
                return 1;
            }
            Image.Write(options["out"], XamlServices.Save(unit));
            return 0;
        }
    }
}
