/*
 * Thin gates between callers and the wrapper for loading from a repository, installing an image
 * and compiling an M file, each tied to a sync key and a task type.
 */
using OsloBase.Core;
using OsloBase.OsloSDK;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;

namespace OsloBase.CoreHandler
{
    public static class MFileCollectionHandler
    {
        public static MFileCollection LoadMFilesFromRepository<T>(MRepository repository, string syncKey , ContentType contentType, IMWrapper wrapper) where T : TaskBase
        {
            // The wrapper must also implement IMRepository, or the cast throws
            // InvalidCastException. The connection string is passed along with the separate
            // catalog, server and credential fields.
            return ((IMRepository)wrapper).LoadMFiles<T>(repository.ConnectionString, repository.InitialCatalog, repository.DataSource, repository.IntegratedSecurity, repository.UserID, repository.Password, contentType, syncKey);     
        }

        public static bool InstallImageToRepository<T>(IMWrapper wrapper, string syncKey, string mxFile, MRepository repository, bool createNew, bool forceReplace) where T : TaskBase
        {
            // When the task manager reports the key as not ready, false is returned without
            // calling the wrapper, so callers cannot tell this apart from a failed install.
            if (TaskManager<T>.IsReady(syncKey))
            {
                return wrapper.InstallImageToRepository(mxFile, repository.InitialCatalog, repository.DataSource, repository.IntegratedSecurity, repository.UserID, repository.Password, createNew, forceReplace);
            }
            return false;
        }

        public static bool CompileMFile<T>(IMWrapper wrapper, string syncKey, string fileName, string mFileFullPath, string tsqlOutput, string imageOutput, string outputPath) where T : TaskBase
        {
            // The same readiness gate as the install; false can mean either not ready or a failed
            // compile.
            if (TaskManager<T>.IsReady(syncKey))
            {
                return wrapper.CompileMFile(fileName, mFileFullPath, tsqlOutput, imageOutput, outputPath);
            }
            return false;
        }
    }
}
