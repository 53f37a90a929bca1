using System.Linq;
using OsloBase.Core;
using OsloBase.OsloSDK;
using Microsoft.M.Syntax;
using Microsoft.M;

namespace Telerik.Oslo.MigrationTool.MFramework.OsloSDK
{
    /// <summary>
    /// IMParser interface representing an m parser.
    /// </summary>
    public interface IMParser : IMParserBase
    {
        //Populate m file properties
        MFile LoadMFileProperties(MFile mfile, ISyntaxTerm syntaxTerm);

        //Populate mfile structure
        MFile LoadMFileStructure(MFile mfile, ISyntaxTerm syntaxTerm);

        //Generating a well formatted and more readable m code from the syntax tree
        string GenerateMSourceCode(ISyntaxTerm syntaxTerm);

        //Generating m code by keeping the m structure intact, this is basically quite ugly
        string GenerateOriginalSource(ISyntaxTerm syntaxTerm);

        //convert a ModueleDeclaration object to an MModule
        MModule ToMModule(ModuleDeclaration imoduleDeclaration, MFile mfile);

        /// <summary>
        /// This is Valid for the block structure comming from a parser
        /// </summary>
        MBlock ToMBlock(IModuleMember member, MModule parentModule);

        /// <summary>
        /// Correct M blocks content by indenting each of its lines
        /// </summary>
        /// <param name="originalContent"></param>
        /// <returns></returns>
        string CorrectMBlockOriginalContent(string originalContent);
    }
}
