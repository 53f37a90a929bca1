using OsloBase.CoreHandler;
using System;

namespace OsloBase.Core
{
    /// <summary>
    /// <para>MModule class.</para>
    /// </summary>
    public class MModule : MBase
    {
        /// <summary>
        /// Instantiate a new instance of MModule.
        /// </summary>
        /// <param name="name">Module name value.</param>
        /// <param name="type">Module type value.</param>
        /// <param name="parent">Parent value.</param>
        public MModule(string name, Type type, MFile parent)
        {
            Name = name;
            Type = type;
            Parent = parent;
        }
    }
}
