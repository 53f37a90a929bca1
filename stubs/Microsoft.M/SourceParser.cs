// Stand-in for the Oslo SDK's M parser. It reads modules holding type declarations (fields
// "Name : Type;", an optional "where ...;" after the body) and extents ("People : Person*;" or
// "People : {Person*};"), skips "//" comments, and raises ErrorRaised on a syntax error.
using System;
using System.IO;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.M.Syntax;

namespace Microsoft.M.Parser
{
    public class SourceParser
    {
        private string text;
        private int position;

        /// <summary>
        /// Raised once for the first syntax error; ParseTerm then returns null.
        /// </summary>
        public event EventHandler<BuildErrorEventArgs> ErrorRaised;

        /// <summary>
        /// Parses the M source into a CompilationUnit.
        /// </summary>
        public ISyntaxTerm ParseTerm(TextReader source, string fileName)
        {
            text = source.ReadToEnd();
            position = 0;
            CompilationUnit unit = new CompilationUnit { FileName = fileName };
            try
            {
                while (SkipSpace())
                {
                    unit.Modules.Add(ParseModule());
                }
            }
            catch (SyntaxErrorException exception)
            {
                string before = text.Substring(0, Math.Min(position, text.Length));
                int line = before.Split('\n').Length;
                int column = before.Length - before.LastIndexOf('\n');
                if (ErrorRaised != null)
                {
                    ErrorRaised(this, new BuildErrorEventArgs(null, "M0001", fileName, line, column, line, column,
                        string.Format("{0}({1},{2}): error M0001: {3}", fileName, line, column, exception.Message), null, "SourceParser"));
                }
                return null;
            }
            return unit;
        }

        private ModuleDeclaration ParseModule()
        {
            Expect("module");
            ModuleDeclaration module = new ModuleDeclaration { Name = new Identifier { Value = ReadName(true) } };
            Expect("{");
            while (!Accept("}"))
            {
                if (Accept("type"))
                {
                    module.Members.Add(ParseType());
                }
                else
                {
                    string name = ReadName(false);
                    Expect(":");
                    module.Members.Add(new ExtentDeclaration { Name = name, Type = ReadText() });
                }
            }
            return module;
        }

        private TypeDeclaration ParseType()
        {
            TypeDeclaration type = new TypeDeclaration { Name = ReadName(false) };
            Expect("{");
            while (!Accept("}"))
            {
                string name = ReadName(false);
                Expect(":");
                type.Fields.Add(new FieldDeclaration { Name = name, Type = ReadText() });
            }
            if (Accept("where"))
            {
                type.Where = ReadText();
            }
            return type;
        }

        /// <summary>
        /// Skips white space and comments; false at the end of the source.
        /// </summary>
        private bool SkipSpace()
        {
            while (position < text.Length)
            {
                if (char.IsWhiteSpace(text[position]))
                {
                    position++;
                }
                else if (string.CompareOrdinal(text, position, "//", 0, 2) == 0)
                {
                    while (position < text.Length && text[position] != '\n')
                    {
                        position++;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the token when it comes next; a keyword only when no name character follows it.
        /// </summary>
        private bool Accept(string token)
        {
            SkipSpace();
            int end = position + token.Length;
            if (string.CompareOrdinal(text, position, token, 0, token.Length) != 0
                || (char.IsLetter(token[0]) && end < text.Length && IsNameCharacter(text[end])))
            {
                return false;
            }
            position = end;
            return true;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
            {
                throw new SyntaxErrorException("'" + token + "' expected");
            }
        }

        private string ReadName(bool dotted)
        {
            SkipSpace();
            int start = position;
            while (position < text.Length && (IsNameCharacter(text[position]) || (dotted && text[position] == '.')))
            {
                position++;
            }
            if (position == start || char.IsDigit(text[start]))
            {
                throw new SyntaxErrorException("a name expected");
            }
            return text.Substring(start, position - start);
        }

        /// <summary>
        /// Reads a type or a clause up to its ';', each run of white space made one space; braces
        /// inside it, such as a collection type "{Person*}", must pair.
        /// </summary>
        private string ReadText()
        {
            StringBuilder value = new StringBuilder();
            int depth = 0;
            while (SkipSpace() && (depth > 0 || text[position] != ';'))
            {
                if (text[position] == '{')
                {
                    depth++;
                }
                else if (text[position] == '}' && depth-- == 0)
                {
                    break;
                }
                if (char.IsWhiteSpace(text[position - 1]))
                {
                    value.Append(' ');
                }
                value.Append(text[position++]);
            }
            string result = value.ToString().Trim();
            if (position >= text.Length || text[position] != ';' || result.Length == 0)
            {
                throw new SyntaxErrorException("';' expected");
            }
            position++;
            return result;
        }

        private static bool IsNameCharacter(char character)
        {
            return char.IsLetterOrDigit(character) || character == '_';
        }

        private class SyntaxErrorException : Exception
        {
            public SyntaxErrorException(string message) : base(message)
            {
            }
        }
    }
}
