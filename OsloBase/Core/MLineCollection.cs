namespace OsloBase.Core
{
    /// <summary>
    /// <para>MLineCollection class.</para>
    /// </summary>
    public class MLineCollection : MCollection<MLine>
    {
        /// <summary>
        /// Instantiate a new instance of MLineCollection.
        /// </summary>
        public MLineCollection() : base()
        {
        }
    }
}
