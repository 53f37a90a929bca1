/*
 * Rebuilds a block's child lines from its text and keeps only lines whose type is recognised.
 */
using System;
using static OsloBase.Core.MLineType;
using OsloBase.Core;
using OsloBase.Resources;

namespace OsloBase.CoreHandler
{
    static class MLineHandler
    {
        internal static void GenerateMLine(int lineId, string lineMCode, MBlock block)
        {          
            Type lineType = MLineTypeHandler.GetMlineType(lineMCode);
            if (!(lineType.Equals(typeof(Unknown))))
            {
                block.Children.Add(new MLine(lineId, lineMCode, lineType, block));
            }
        }
    }

    public static class MLineCollectionHandler
    {
        public static void GenerateMLineCollection(this MBlock block)
        {
            string blockContent = block.ToString();
            // Splitting on the newline alone leaves a carriage return at the end of each line of
            // CRLF text.
            string[] blockLines = blockContent.Split("\n".ToCharArray());
            
            block.Children.Clear();

            for (int a = 0; a < blockLines.Length; a++)
            {
                string blockLine = blockLines[a];
                if (!blockLine.Equals(string.Empty))
                {
                    // Ids are 1-based positions in the text, and skipped empty lines still use up
                    // a number: "a\n\nb" gives ids 1 and 3.
                    MLineHandler.GenerateMLine((a + 1), blockLine, block);
                }
            }
            // This runs after all lines are added, so the duplicate check sees the whole set.
            block.Children.CheckDuplication("Line");
        }
    }
}
