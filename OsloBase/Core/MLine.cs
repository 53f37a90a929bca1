/*
 * Holds one numbered line of a block with its kind and parent; a null kind becomes Unknown, and
 * Content always keeps the full text.
 */
using System;

namespace OsloBase.Core
{
    public class MLine : MBase
    {
        public MLine(int id, string content, Type type, MBlock parent)
        {
            this.ID = id;

            if (type == null)
               this.Type = typeof(MLineType.Unknown);
            else
               this.Type = type;

            this.Parent = parent;

            if (this.Type.Equals(typeof(MLineType.Parameter)))
            {
                string[] parts = content.Split(":".ToCharArray());

                // Split returns the whole text when there is no colon, so "Width:10" gives Name
                // "Width" and "Width" also gives "Width".
                Name = parts[0];
                Content = content;
            }
            else
            {
               Name = content;
               Content = content;
            }
        }

        private int id;
        public int ID
        {
           get
           {
               return id;
           }

           set
           {
               id = value;
           }
        }
    }
}
