/*
 * Classifies M source lines into categories. Each nested struct is an empty marker:
 * MLineTypeHandler returns its type object, and its static Text gives the resource text that a
 * line is compared with. The structs hold no instance data, so only typeof and Text mean anything.
 */
using OsloBase.Resources;

namespace OsloBase.Core
{
    /// <summary>
    /// MLineType class.
    /// </summary>
    internal static class MLineType
    {
        /// <summary>
        /// BlockStart struct.
        /// </summary>
        internal struct BlockStart
        {
            internal static string Text
            {
                // Block start is compared with the start of the line, and only after the schema
                // name test fails.
                get { return OsloBase.Resources.Resources.MSourceCodeStart; }
            }
        }

        /// <summary>
        /// BlockEnd struct.
        /// </summary>
        internal struct BlockEnd
        {
            internal static string Text
            {
                // This is also compared with the start of the line, and it is tested only after
                // block start fails to match.
                get { return OsloBase.Resources.Resources.MSourceCodeEnd; }
            }
        }

        /// <summary>
        /// MSchemaName struct.
        /// </summary>
        internal struct MSchemaName
        {
            internal static string Text
            {
                // Schema name is tested before every other category, so it wins whenever a line
                // starts with this text.
                get { return OsloBase.Resources.Resources.MSourceTypeReplacement; }
            }
        }

        /// <summary>
        /// Parameter struct.
        /// </summary>
        internal struct Parameter
        {
            internal static string Text
            {
                // The parameter separator is matched anywhere in the line, not only at its start.
                get { return OsloBase.Resources.Resources.MSourceParameterTypeSeprator; }
            }
        }

        /// <summary>
        /// Identity struct.
        /// </summary>
        internal struct Identity
        {
            internal static string Text
            {
                get { return OsloBase.Resources.Resources.MSourceIdentityReplacement; }
            }
        }

        /// <summary>
        /// Unknown struct.
        /// </summary>
        internal struct Unknown
        {
            internal static string Text
            {
                // The handler returns Unknown as the fallback and never compares its Text with a
                // line.
                get { return string.Empty; }
            }
        }
    }
}
