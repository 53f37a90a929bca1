/*
 * Repository operations the wrapper provides: installing a compiled image, extracting M code from
 * tables or packages, and loading M files from a database into a collection. Server and credential
 * details are passed as separate arguments to each call.
 */
using OsloBase.Core;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;

namespace OsloBase.OsloSDK
{
    public interface IMRepository
    {
        bool InstallImageToRepository(string mxFile, string databaseName, string serverName, bool integratedSecurity, string userName, string password, bool createNew, bool forceReplace);
        bool ExtractM(string schema, string tableName, string outFile, string databaseName, string serverName, bool integratedSecurity, string userName, string password);
        string ExtractMCode(string schemafilePath, string schema);
        string GetM(string packageFile, string schema);
        string GetPartText(string packageFile, string fileNameToGet);
        MFileCollection LoadMFiles<T>(string connectionStr, string initialCatalog, string dataSource, bool integratedSecurity, string userID, string password, ContentType contentType, string syncKey) where T : TaskBase;
    }
}
