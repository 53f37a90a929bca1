using OsloBase.Resources;

namespace OsloBase.Core
{
    /// <summary>
    /// <para>MBlockCollection class.</para>
    /// </summary>
    public class MBlockCollection : MCollection<MBlock>
    {
        /// <summary>
        /// Instantiate a new instance of MBlockCollection.
        /// </summary>
        public MBlockCollection() : base()
        {
        }
    }
}
