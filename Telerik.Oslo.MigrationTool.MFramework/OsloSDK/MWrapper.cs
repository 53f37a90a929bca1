using System;
using System.Collections.Generic;
using System.Linq;
using OsloBase.Core;
using OsloBase.OsloSDK;
using Microsoft.M.Syntax;
using System.Diagnostics;
using System.IO;
using Microsoft.M.Parser;
using System.Data;
using System.IO.Packaging;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Telerik.Oslo.MigrationTool.Common;
using Telerik.Oslo.MigrationTool.Common.Configuration;
using System.Text.RegularExpressions;
using Microsoft.M;
using Portable.Xaml;
using System.CodeDom.Compiler;
using Microsoft.Build.Framework;

namespace Telerik.Oslo.MigrationTool.MFramework.OsloSDK
{
    #region MWrapper
    /// <summary>
    /// OsloSDK Wrapper for the m tool
    /// </summary>
    public class MWrapper : IOsloSDK, IMWrapper, OsloBase.OsloSDK.IOsloSDK
    {
        #region IOsloSDK Members


        public string BinPath
        {
            get {
                string binPath = IOHandler.GetBinRealPath("Program Files\\Microsoft Oslo\\1.0\\bin\\");
                if(!Directory.Exists(binPath))
                {
                    throw new NullReferenceException("Oslo SDK is not installed, please install it to continue");
                }
                return binPath;
            }
        }

        public string CompilationUnitPartName
        {
            get { return "mxExportedCompilationUnit.xaml"; }
        }

        /// <summary>
        /// Compile M file by m tool to generate m images
        /// </summary>
        /// <param name="mFileFullPath"></param>
        /// <param name="tsqlOutput"></param>
        /// <param name="imageOutput"></param>
        /// <param name="outputPath"></param>
        /// <returns></returns>
        public bool CompileMFile(string fileName, string mFileFullPath, string tsqlOutput, string imageOutput, string outputPath)
        {

            string binPath = this.BinPath;
            Process process = new Process();
            process.StartInfo.FileName = binPath + "m.exe";
            process.StartInfo.Arguments += " \"" + EscapeArgument(mFileFullPath) + "\"";
            process.StartInfo.Arguments += " -out:\"" + EscapeArgument(outputPath) + @"\" + Path.GetFileNameWithoutExtension(fileName) + ".mx\"";
            process.StartInfo.Arguments += " -t:\"" + EscapeArgument(tsqlOutput) + "\"";
            process.StartInfo.Arguments += " -p:\"" + EscapeArgument(imageOutput) + "\"";
            process.StartInfo.Arguments += " -v";
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.BeginOutputReadLine();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();

            if (process.ExitCode != 0)
            {
                process.Close();
                throw(new Exception(error));
            }
            process.Close();
            return true;
        }

        /// <summary>
        /// Installs the resulting m images to a repository
        /// </summary>
        /// <param name="mxFile"></param>
        /// <param name="databaseName"></param>
        /// <param name="serverName"></param>
        /// <param name="integratedSecurity"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="createNew"></param>
        /// <param name="forceReplace"></param>
        /// <returns></returns>
        public bool InstallImageToRepository(string mxFile, string databaseName, string serverName, bool integratedSecurity, string userName, string password, bool createNew, bool forceReplace)
        {
            string binPath = this.BinPath;
            Process process = new Process();
            process.StartInfo.FileName = binPath + "mx.exe";
            process.StartInfo.Arguments += String.Format(" install \"{0}\" -server:\"{1}\" -recurse:*.mx -database:\"{2}\"", EscapeArgument(mxFile), EscapeArgument(serverName), EscapeArgument(databaseName)) + (integratedSecurity ? " -t:SSPI" : String.Format(" -u:\"{0}\" -p:\"{1}\" -t:None", EscapeArgument(userName), EscapeArgument(password))) + (createNew ? " -create" : string.Empty) + (forceReplace ? " -f" : string.Empty);
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.BeginOutputReadLine();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();

            if (process.ExitCode == 0)
            {
                process.Close();
                return true;
            }
            process.Close();

            throw (new Exception(error));
        }

        /// <summary>
        /// Extracts m from a repository
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="tableName"></param>
        /// <param name="outFile"></param>
        /// <param name="databaseName"></param>
        /// <param name="serverName"></param>
        /// <param name="integratedSecurity"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public bool ExtractM(string schema, string tableName, string outFile, string databaseName, string serverName, bool integratedSecurity, string userName, string password)
        {
            Process process = new Process();
            process.StartInfo.FileName = BinPath + "mx.exe";
            process.StartInfo.Arguments += String.Format(" export -module:\"{0}\" -ex:\"{1}\" -out:\"{2}\" -d:\"{3}\"", EscapeArgument(schema), EscapeArgument(tableName), EscapeArgument(outFile), EscapeArgument(databaseName)) + (integratedSecurity ? " -t:SSPI" : String.Format(" -u:\"{0}\" -p:\"{1}\" -t:None", EscapeArgument(userName), EscapeArgument(password))) + String.Format(" -s:\"{0}\"", EscapeArgument(serverName));

            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.WaitForExit();
            if (process.ExitCode == 0)
            {
                process.Close();

                return true;
            }
            else
            {
                process.Close();

                throw new Exception("Invalid Data Source, Data Source can not be parsed!");
            }
        }

        /// <summary>
        /// Extracts M code from a schema file
        /// </summary>
        /// <param name="schemafilePath"></param>
        /// <param name="schema"></param>
        /// <returns></returns>
        public string ExtractMCode(string schemafilePath, string schema)
        {
            if (!string.IsNullOrEmpty(schemafilePath))
            {
                return GetM(schemafilePath, schema);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the M code from a package file
        /// </summary>
        /// <param name="packageFile"></param>
        /// <param name="schema"></param>
        /// <returns></returns>
        public string GetM(string packageFile, string schema)
        {
            string mContent = String.Empty;
            using (StringWriter output = new StringWriter())
            {
                using (IndentedTextWriter writer = new IndentedTextWriter(output, "    "))
                {
                    string mText = GetPartText(packageFile,CompilationUnitPartName);

                    CompilationUnit cu = (CompilationUnit)XamlServices.Parse(mText);

                    SourceGenerator generator = new SourceGenerator();

                    generator.WriteTerm(cu, writer);

                    writer.Flush();
                    writer.Close();

                }
                mContent = output.ToString();
                output.Close();
                mContent = Regex.Replace(mContent, String.Format(@"([\w\W]*?module[\w\W]*?)({0})([\w\W]*?)", schema), String.Format(@"$1{0}$3", Path.GetFileNameWithoutExtension(packageFile)));
            }
            return mContent;
        }

        /// <summary>
        /// Gets m from a packagefile
        /// </summary>
        /// <param name="packageFile"></param>
        /// <param name="fileNameToGet"></param>
        /// <returns></returns>
        public string GetPartText(string packageFile, string fileNameToGet)
        {
            string text = null;
            using (Package pkg = System.IO.Packaging.Package.Open(packageFile, FileMode.Open, FileAccess.Read))
            {
                if (!pkg.PartExists(new Uri("/" + fileNameToGet, UriKind.Relative)))
                {
                    throw new FileFormatException("Error: The image file is not a valid M image and does not contain M code.");
                }
                PackagePart content = pkg.GetPart(new Uri("/" + fileNameToGet, UriKind.Relative));
                using (StreamReader reader = new StreamReader(content.GetStream()))
                {
                    text = reader.ReadToEnd();
                    reader.Close();
                }
                pkg.Close();
            }
            return text;
        }


        /// <summary>
        /// loads M files
        /// </summary>
        /// <param name="connectionStr"></param>
        /// <param name="initialCatalog"></param>
        /// <param name="dataSource"></param>
        /// <param name="integratedSecurity"></param>
        /// <param name="userID"></param>
        /// <param name="password"></param>
        /// <param name="contentType"></param>
        /// <param name="syncKey"></param>
        /// <returns></returns>
        public MFileCollection LoadMFiles<T>(string connectionStr, string initialCatalog, string dataSource, bool integratedSecurity, string userID, string password, ContentType contentType, string syncKey) where T : TaskBase
        {
            string fileName = string.Empty;

            DataTable mTables = IOHandler.GetDBTables(connectionStr, ConfigHandler.IgnoredTablesHandler.TableCollection.ToList());
            MFileCollection mfileCollection = new MFileCollection();

            if(mTables != null)
            {
                foreach(DataRow row in mTables.Rows)
                {
                    if (TaskManager<T>.IsReady(syncKey))
                    {
                        fileName = string.Format("{0}{1}{2}{3}", AppDomain.CurrentDomain.BaseDirectory, "Temp\\", contentType == ContentType.Source ? "Source\\" : "Destination\\", row[2].ToString());

                        if (ExtractM(row[1].ToString(), row[2].ToString(), fileName + ".mx", initialCatalog, dataSource, integratedSecurity, userID, password))
                        {
                            IOHandler.WriteContentToFile(fileName + ".m", ExtractMCode(fileName + ".mx", row[1].ToString()));
                            mfileCollection.Add(new MFile(fileName + ".m", null, new MWrapper()));

                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return mfileCollection;
        }

        /// <summary>
        /// parses an M file
        /// </summary>
        /// <param name="mfile"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public OsloBase.Core.MFile Parse(MFile mfile, string fileName)
        {
            using (var source = new StreamReader(fileName))
            {
                var parser = new SourceParser();
                parser.ErrorRaised += new EventHandler<BuildErrorEventArgs>(FileSourceParser_ErrorRaised);
                ISyntaxTerm syntaxTerm = parser.ParseTerm(source, fileName);
                source.Close();
                mfile = LoadMFileProperties(mfile, syntaxTerm);
                mfile = LoadMFileStructure(mfile, syntaxTerm);
            }
            return mfile;
        }

        /// <summary>
        /// Load m File properties
        /// </summary>
        /// <param name="mfile"></param>
        /// <param name="syntaxTerm"></param>
        /// <returns></returns>
        public MFile LoadMFileProperties(MFile mfile, ISyntaxTerm syntaxTerm)
        {
            // returns the FileName property of the Compilation unit which represents the generated m file path
            CompilationUnit cu = (CompilationUnit)syntaxTerm;

            mfile.Content = GenerateMSourceCode(syntaxTerm);

            //Simply return the parsed file path as is
            mfile.FileName = cu.FileName;
            //Simply return the parsed file name without the .m extension
            mfile.Name = Path.GetFileNameWithoutExtension(mfile.FileName);
            mfile.Type = mfile.GetType();
            mfile.LastWriteTime = File.GetLastWriteTime(mfile.FileName);

            return mfile;
        }

        /// <summary>
        /// Load m File structure
        /// </summary>
        /// <param name="mfile"></param>
        /// <param name="syntaxTerm"></param>
        /// <returns></returns>
        public MFile LoadMFileStructure(MFile mfile, ISyntaxTerm syntaxTerm)
        {
            CompilationUnit cu = (CompilationUnit)syntaxTerm;

            List<ModuleDeclaration> moduleCollection = cu.Modules.ToList();
            //Check to see if the compilation unit has any modules
            if (moduleCollection.Count > 0)
            {
                //for each module name
                for (var moduleIndex = 0; moduleIndex < moduleCollection.Count; moduleIndex++)
                {
                    //Get members (for m data sources) or schemas ( for m repositories)
                    var members = moduleCollection[moduleIndex].Members.ToList();
                    
                    //a new m module for each module declaration
                    MModule module = new MModule(moduleCollection[moduleIndex].Name.Value, typeof(OsloBase.Core.MModule), mfile);

                    //loading the m module source
                    module.Content = GenerateMSourceCode(moduleCollection[moduleIndex]);
                    module.OriginalContent = GenerateOriginalSource(moduleCollection[moduleIndex]);


                    //check to see if the module has any members
                    if (members.Count > 0)
                    {
                        //foreach member in the members list
                        for (var i = 0; i < members.Count; i++)
                        {
                            //get the member instance
                            IModuleMember member = moduleCollection[moduleIndex].Members.ToList()[i];

                            //if the member is a TypeDeclaration
                            if (member.GetType().Equals(typeof(TypeDeclaration)))
                            {
                                //instantiate an m block with appropriate information for the m interaction
                                MBlock mblock = this.ToMBlock(member, module);

                                //for M data sources: skip blocks that are just type declarations, these are stubs to create functions.
                                if (mblock.Children.Count > 3)
                                {
                                    module.Children.Add(mblock);

                                    module.Status = MStatus.Update;
                                }
                                else
                                {
                                    mblock.Status = MStatus.NotFound;
                                    if (module.Children.Count == 0)
                                    {
                                        module.Status = MStatus.NotFound;
                                    }
                                }
                            }
                        }
                        if (module.Status != MStatus.NotFound)
                        {
                            mfile.Children.Add(module);
                        }
                    }
                }
            }

            return mfile;
        }

        /// <summary>
        /// Generates M source code from syntax tree
        /// </summary>
        /// <param name="syntaxTerm"></param>
        /// <returns></returns>
        public string GenerateMSourceCode(ISyntaxTerm syntaxTerm)
        {
            var originalCode = GenerateOriginalSource(syntaxTerm);
            return PrepareInitialMCode(originalCode);
        }

        /// <summary>
        /// Generates M source code as is, from a syntax tree
        /// </summary>
        /// <param name="syntaxTerm"></param>
        /// <returns></returns>
        public string GenerateOriginalSource(ISyntaxTerm syntaxTerm)
        {
            //Generate source code
            StringWriter output = new StringWriter();
            IndentedTextWriter writer = new IndentedTextWriter(output, "    ");
            SourceGenerator generator = new SourceGenerator();
            generator.WriteTerm(syntaxTerm, writer);
            return output.ToString();
        }

        /// <summary>
        /// Corrects an MBlock original content replacing new lines with tabs and new lines
        /// </summary>
        /// <param name="originalContent"></param>
        /// <returns></returns>
        public string CorrectMBlockOriginalContent(string originalContent)
        {
            var lines = originalContent.Split("\n".ToCharArray());
            string mBlockContent = string.Empty;
            for (int i = 0; i < lines.Length -1; i++)
            {
                mBlockContent += "    " + lines[i];
                if (i != lines.Length - 2)
                {
                    mBlockContent += "\n";
                }
            }
            return mBlockContent;
        }

        /// <summary>
        /// converts an IModuleMember to an MModule
        /// </summary>
        /// <param name="imoduleDeclaration"></param>
        /// <param name="mfile"></param>
        /// <returns></returns>
        public MModule ToMModule(ModuleDeclaration imoduleDeclaration, MFile mfile)
        {
            string name = imoduleDeclaration.Name.Value;

            return new MModule(name, typeof(MModule), mfile);
        }

        /// <summary>
        /// converts an IModuleMember to an MBlock
        /// </summary>
        /// <param name="member"></param>
        /// <param name="parentModule"></param>
        /// <returns></returns>
        public MBlock ToMBlock(IModuleMember member, MModule parentModule)
        {
            string name = member.ToString();
            Type type = member.GetType();
            string content = GenerateMSourceCode(member);
            string originalContent = GenerateOriginalSource(member);
            originalContent = CorrectMBlockOriginalContent(originalContent);
            return new MBlock(name, type, content, originalContent, parentModule);
        }

        /// <summary>
        /// Optimizes initial m code by replacing characters for a uniform strcuture
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string PrepareInitialMCode(string code)
        {
            code = code.Replace("\r", string.Empty).Replace(") ", " ").Replace(": ({", "{").Replace(" {", "\n{");
            return code;
        }

        /// <summary>
        /// Loads an MBlockCollection by filtering MBlock Status
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="filterStatus"></param>
        /// <returns></returns>
        public MBlockCollection GetMBlocks(MDataSource dataSource, MStatus filterStatus)
        {
            MBlockCollection mblocks = new MBlockCollection();
            for (int i = 0; i < dataSource.Children.Count; i++)
            {
                for (int j = 0; j < dataSource.Children[i].Children.Count; j++)
                {
                    MModule mModule = (MModule)dataSource.Children[i].Children[j];

                    //take mblocks which are related only with a type declaretion based on the TypeDeclaration tipe
                    var enumresult = mModule.Children.Where(block => (block.Status == filterStatus && block.Type.Equals(typeof(TypeDeclaration)))).Select(block => (MBlock)block);
                    for (int m = 0; m < enumresult.ToList().Count; m++)
                    {
                        mblocks.Add(enumresult.ToList()[m]);
                    }
                }
            }

            return mblocks;
        }

        /// <summary>
        /// M source file parser error handler
        /// </summary>
        private void FileSourceParser_ErrorRaised(object sender, BuildErrorEventArgs e)
        {
            throw new Exception("Invalid Data Source, Data Source can not be parsed!");
        }
        #endregion IOsloSDK Members

        /// <summary>
        /// Escapes a value that is placed between double quotes on a command line
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

    }
    #endregion MWrapper
}
