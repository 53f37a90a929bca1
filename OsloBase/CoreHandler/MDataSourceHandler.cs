/*
 * Builds a data source of the requested kind. A repository is opened from a connection string and
 * loaded through the wrapper. Files and folders go to the constructor that reads paths, and any
 * other type gives null.
 */
using System;
using OsloBase.Core;
using OsloBase.OsloSDK;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;

namespace OsloBase.CoreHandler
{
    public static class MDataSourceHandler
    {
        public static MDataSource ExtractMDataSource(Type sourceType, string sourcePath, string name, MProject parent,ContentType contentType, IMWrapper wrapper)
        {
            if (sourceType.Equals(typeof(MRepository)))
            {
                MRepository repository = new MRepository();
                repository.ConnectionString = sourcePath;
                MFileCollection mFileCollection = MFileCollectionHandler.LoadMFilesFromRepository<Task>(repository, "Loading", contentType, wrapper);
                // A data source backed by a repository always gets a null parent, whatever parent
                // was passed in.
                return new MDataSource(name, sourcePath, mFileCollection, typeof(MRepository), null);
            }
            else if (sourceType.Equals(typeof(MFile)) || sourceType.Equals(typeof(MFileCollection)))
            {
                return new MDataSource(name, sourcePath, sourceType, parent, wrapper);
            }
            return null;
        }
    }
}
