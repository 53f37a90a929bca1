// Stand-in for the Oslo SDK's M source generator: writes a syntax tree back as M source, a module's
// members one level deeper, every declaration on its own lines and ending with a new line.
using System.CodeDom.Compiler;
using Microsoft.M.Syntax;

namespace Microsoft.M
{
    public class SourceGenerator
    {
        /// <summary>
        /// Writes the term as M source through the writer, at the writer's current indentation.
        /// </summary>
        public void WriteTerm(ISyntaxTerm term, IndentedTextWriter writer)
        {
            if (term is CompilationUnit)
            {
                foreach (ModuleDeclaration module in ((CompilationUnit)term).Modules)
                {
                    WriteTerm(module, writer);
                }
            }
            else if (term is ModuleDeclaration)
            {
                ModuleDeclaration module = (ModuleDeclaration)term;
                writer.WriteLine("module " + module.Name.Value + " {");
                writer.Indent++;
                foreach (IModuleMember member in module.Members)
                {
                    WriteTerm(member, writer);
                }
                writer.Indent--;
                writer.WriteLine("}");
            }
            else if (term is TypeDeclaration)
            {
                TypeDeclaration type = (TypeDeclaration)term;
                writer.WriteLine("type " + type.Name + " {");
                writer.Indent++;
                foreach (FieldDeclaration field in type.Fields)
                {
                    WriteTerm(field, writer);
                }
                writer.Indent--;
                writer.WriteLine(string.IsNullOrEmpty(type.Where) ? "}" : "} where " + type.Where + ";");
            }
            else if (term is FieldDeclaration)
            {
                writer.WriteLine(((FieldDeclaration)term).Name + " : " + ((FieldDeclaration)term).Type + ";");
            }
            else if (term is ExtentDeclaration)
            {
                writer.WriteLine(((ExtentDeclaration)term).Name + " : " + ((ExtentDeclaration)term).Type + ";");
            }
        }
    }
}
