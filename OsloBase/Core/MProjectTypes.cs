/*
 * Supplies a name for each of the nine source-to-target pairings among files, file collections and
 * repositories. Each name is the static Name of an empty nested struct, and it is read from the
 * resource table. In the resource keys an MFile appears as MSourceFile and an MFileCollection as
 * MSourceFolder, so the struct names and the keys they read use different words for the same
 * pairing.
 */
using OsloBase.Resources;

namespace OsloBase.Core
{
    /// <summary>
    /// MProjectTypes class.
    /// </summary>
    public static class MProjectTypes
    {
        #region MFile

        /// <summary>
        /// MFileToMFile.
        /// </summary>
        public struct MFileToMFile
        {
            public static string Name
            {
                // Pairs a file with another file and reads the file-to-file key.
                get { return Resources.Resources.MSourceFileToMSourceFile; }
            }
        }

        /// <summary>
        /// MFileToMFileCollection.
        /// </summary>
        public struct MFileToMFileCollection
        {
            public static string Name
            {
                // Here the target is a collection, which the key calls a folder.
                get { return Resources.Resources.MSourceFileToMSourceFolder; }
            }
        }

        /// <summary>
        /// MFileCollectionToMFileCollection.
        /// </summary>
        public struct MFileCollectionToMFileCollection
        {
            public static string Name
            {
                // Pairs two collections and reads the folder-to-folder key.
                get { return Resources.Resources.MSourceFolderToMSourceFolder; }
            }
        }

        /// <summary>
        /// MFileCollectionToMFile.
        /// </summary>
        public struct MFileCollectionToMFile
        {
            public static string Name
            {
                get { return Resources.Resources.MSourceFolderToMSourceFile; }
            }
        }

        /// <summary>
        /// MFileCollectionToRepository.
        /// </summary>
        public struct MFileCollectionToRepository
        {
            public static string Name
            {
                // Pairs a collection with a repository; the reverse direction has its own struct
                // and key.
                get { return Resources.Resources.MSourceFolderToRepository; }
            }
        }

        /// <summary>
        /// RepositoryToMFileCollection.
        /// </summary>
        public struct RepositoryToMFileCollection
        {
            public static string Name
            {
                get { return Resources.Resources.RepositoryToMSourceFolder; }
            }
        }

        /// <summary>
        /// RepositoryToRepository.
        /// </summary>
        public struct RepositoryToRepository
        {
            public static string Name
            {
                // Pairs two repositories; this key uses no file or folder wording.
                get { return Resources.Resources.RepositoryToRepository; }
            }
        }

        /// <summary>
        /// RepositoryToMFile.
        /// </summary>
        public struct RepositoryToMFile
        {
            public static string Name
            {
                get { return Resources.Resources.RepositoryToMSourceFile; }
            }
        }

        /// <summary>
        /// MFileToRepository.
        /// </summary>
        public struct MFileToRepository
        {
            public static string Name
            {
                // Pairs a single file with a repository and reads the file-to-repository key.
                get { return Resources.Resources.MSourceFileToRepository; }
            }
        }
        #endregion
    }
}
