using OsloBase.CoreHandler;
using System;

namespace OsloBase.Core
{
    /// <summary>
    /// <para>MBlock class.</para>
    /// </summary>
    public class MBlock : MBase
    {
        /// <summary>
        /// Instantiate a new instance of MBlock.
        /// </summary>
        /// <param name="name">Block name value.</param>
        /// <param name="type">Block type value.</param>
        /// <param name="content">MBlock content.</param>
        /// <param name="originalContent">Original MBlock content.</param>
        /// <param name="parent">Parent value.</param>
        public MBlock(string name, Type type, string content, string originalContent, MModule parent) 
        {
            Name = name.Replace("Type: ", string.Empty);
            Type = type;
            Content = content;
            Parent = parent;
            OriginalContent = originalContent;
            MLineCollectionHandler.GenerateMLineCollection(this);
        }
        /// <summary>
        /// MBlock description.
        /// </summary>
        public override string ToString()
        {
            return Content;
        }
    }
}
