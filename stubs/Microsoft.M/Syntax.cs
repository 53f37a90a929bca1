// Stand-in for the Oslo SDK's Microsoft.M syntax tree: the terms that the M parser stand-in builds and
// that round-trip through XAML (public parameterless constructors, settable properties, list collections).
using System.Collections.Generic;

namespace Microsoft.M.Syntax
{
    /// <summary>
    /// A node of the M syntax tree.
    /// </summary>
    public interface ISyntaxTerm
    {
    }

    /// <summary>
    /// A declaration that stands in a module: a type or an extent.
    /// </summary>
    public interface IModuleMember : ISyntaxTerm
    {
    }

    /// <summary>
    /// A name, such as a module's dotted name.
    /// </summary>
    public class Identifier
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// A parsed M source: its file name and its modules.
    /// </summary>
    public class CompilationUnit : ISyntaxTerm
    {
        public string FileName { get; set; }

        public List<ModuleDeclaration> Modules { get; } = new List<ModuleDeclaration>();
    }

    /// <summary>
    /// module Name { members }
    /// </summary>
    public class ModuleDeclaration : ISyntaxTerm
    {
        public Identifier Name { get; set; }

        public List<IModuleMember> Members { get; } = new List<IModuleMember>();
    }

    /// <summary>
    /// type Name { fields } with an optional where clause after the body.
    /// </summary>
    public class TypeDeclaration : IModuleMember
    {
        public string Name { get; set; }

        public List<FieldDeclaration> Fields { get; } = new List<FieldDeclaration>();

        public string Where { get; set; }

        public override string ToString()
        {
            return "Type: " + Name;
        }
    }

    /// <summary>
    /// Name : Type; inside a type's body.
    /// </summary>
    public class FieldDeclaration : ISyntaxTerm
    {
        public string Name { get; set; }

        public string Type { get; set; }
    }

    /// <summary>
    /// Name : Type*; inside a module: the extent that a repository stores as a table.
    /// </summary>
    public class ExtentDeclaration : IModuleMember
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public override string ToString()
        {
            return "Extent: " + Name;
        }
    }
}
