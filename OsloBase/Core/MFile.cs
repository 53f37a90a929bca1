using System;
using OsloBase.CoreHandler;
using OsloBase.OsloSDK;

namespace OsloBase.Core
{
    /// <summary>
    /// <para>MFile class: one M source file and its modules.</para>
    /// </summary>
    public class MFile : MBase
    {
        /// <summary>
        /// Instantiate a new instance of MFile, loaded from the file. A file that can't be parsed or fails
        /// validation gets the Invalid status.
        /// </summary>
        /// <param name="fileName">M source file path.</param>
        /// <param name="parent">Data source holding the file.</param>
        /// <param name="wrapper">M toolset that parses the file.</param>
        public MFile(string fileName, MDataSource parent, IMWrapper wrapper)
        {
            FileName = fileName;
            Type = typeof(MFile);
            Parent = parent;
            try
            {
                MFileHandler.LoadFromFile(this, fileName, wrapper);
            }
            catch (Exception)
            {
                Status = MStatus.Invalid;
            }
        }

        public string FileName { get; set; }

        public DateTime LastWriteTime { get; set; }
    }
}
