namespace OsloBase.OsloSDK
{
    /// <summary>
    /// The M toolset that the model handlers are given: IOsloSDK under the name they use.
    /// </summary>
    public interface IMWrapper : IOsloSDK
    {
    }
}
