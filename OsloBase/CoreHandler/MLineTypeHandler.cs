/*
 * Classifies one line of M source by comparing it with the marker texts in MLineType, and returns
 * the type of the marker struct that matches.
 */
using OsloBase.Core;
using System;

namespace OsloBase.CoreHandler
{
    /// <summary>
    /// <para>MLineTypeHandler class.</para>
    /// </summary>
    internal static class MLineTypeHandler
    {
        /// <summary>
        /// Returns MLine.Type based by Mcode content.
        /// </summary>
        /// <param name="lineMCode">Mcode line content.</param>
        /// <returns>MLine.Type instance.</returns>
        internal static Type GetMlineType(string lineMCode)
        {
            // Order matters here. The start-of-line tests for schema name, block start and block
            // end run first, so a line that begins with a block marker is not classified as a
            // parameter even if it contains the separator.
            if (lineMCode.StartsWith(MLineType.MSchemaName.Text))
            {
                return typeof(MLineType.MSchemaName);
            }
            else if (lineMCode.StartsWith(MLineType.BlockStart.Text))
            {
                return typeof(MLineType.BlockStart);
            }
            else if (lineMCode.StartsWith(MLineType.BlockEnd.Text))
            {
                return typeof(MLineType.BlockEnd);
            }
            else
            {
                // A line holding both the parameter separator and the identity text is reported as
                // Parameter, because the identity test runs only after this one fails.
                if (lineMCode.Contains(MLineType.Parameter.Text))
                {
                    return typeof(MLineType.Parameter);
                }
                else
                {
                    if (lineMCode.Contains(MLineType.Identity.Text))
                    {
                        return typeof(MLineType.Identity);
                    }
                    else
                    {
                        // A line that matches none of the tests falls back to Unknown.
                        return typeof(MLineType.Unknown);
                    }
                }
            }
        }
    }
}
