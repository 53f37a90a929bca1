namespace OsloBase.Core
{
    /// <summary>
    /// <para>MModuleCollection class.</para>
    /// </summary>
    public class MModuleCollection : MCollection<MModule>
    {
        /// <summary>
        /// Instantiate a new instance of MModuleCollection.
        /// </summary>
        public MModuleCollection() : base()
        {
        }
    }
}
