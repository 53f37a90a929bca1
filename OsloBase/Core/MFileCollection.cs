namespace OsloBase.Core
{
    /// <summary>
    /// <para>MFileCollection class.</para>
    /// </summary>
    public class MFileCollection : MCollection<MFile>
    {
        /// <summary>
        /// Instantiate a new instance of MFileCollection.
        /// </summary>
        public MFileCollection() : base()
        {
        }
    }
}
