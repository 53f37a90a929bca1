/*
 * Marks whether loaded content is a project's source or its destination side.
 */
namespace OsloBase.OsloSDK
{
    public enum ContentType
    {
        Source,
        Destination
    }
}
