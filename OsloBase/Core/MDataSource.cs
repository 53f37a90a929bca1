/*
 * Represents a project's source or destination as a node whose children are M files. One
 * constructor takes a file collection that is already loaded. The other reads from disk, either
 * one path or every file in a folder that matches the M file pattern, and builds an MFile for each
 * path through the wrapper. Callers run Exists on a path before building, and IsChildrensAreEmpty
 * reports whether any loaded file has no content.
 */
using System;
using System.IO;
using OsloBase.Resources;
using OsloBase.OsloSDK;

namespace OsloBase.Core
{
    public class MDataSource : MBase
    {
        public MDataSource(string name, string sourcePath, MFileCollection files, Type type, MProject parent)
        {
            this.Name = name;
            this.Type = type;
            this.Parent = parent;
            this.SourcePath = sourcePath;
            this.Status = MStatus.None;
            foreach (MFile file in files)
            {
                this.Children.Add(file);
            }
        }
        public MDataSource(string name, string sourcePath, Type type, MProject parent, IMWrapper wrapper)
        {
            this.Name = name;
            this.SourcePath = sourcePath;
            this.Type = type;
            this.Parent = parent;
            this.Status = MStatus.None;
            string[] mFiles = null;
            // Only MFile and MFileCollection are read here; any other type leaves the node with no
            // children and status None.
            if (type.Equals(typeof(MFile)))
            {
                mFiles = new String[] { this.SourcePath };
                this.GenerateChildrens(mFiles, wrapper);
            }
            else
            {
                if (type.Equals(typeof(MFileCollection)))
                {
                    // Directory.GetFiles with no search option looks only in the top folder, not
                    // in subfolders.
                    mFiles = Directory.GetFiles(this.SourcePath, Resources.Resources.MFilePattern);
                    this.GenerateChildrens(mFiles, wrapper);
                }
            }
        }

        public string SourcePath 
        {
            get;
            set;
        }

        /// <summary>
        /// Content gathers the name of each accepted file followed by a semicolon, so files named a
        /// and b give "a;b;" when Content starts null or empty.
        /// </summary>
        private void GenerateChildrens(string[] files, IMWrapper wrapper)
        {
            for (int a = 0; a < files.Length; a++)
            {
                MFile mFile = new MFile(files[a], this, wrapper);
                if (!mFile.Status.Equals(MStatus.Invalid))
                {
                    this.Children.Add(mFile);
                    this.Content = this.Content + mFile.Name + ";";
                }
                else
                {
                    // One invalid file stops construction of the whole data source, so no partial
                    // source comes back.
                    throw new InvalidDataException(Resources.Resources.DataSourceContainsInvalidMFile);
                }
            }
            // Invalid files throw above, so this is reached only when the path list was empty,
            // such as a folder with no matching files.
            if (this.Children.Count.Equals(0))
            {
                this.Status = MStatus.Invalid;
            }
        }

        public bool IsChildrensAreEmpty 
        {
            get 
            {
                // Returns true when there are no children or when any child has null or empty
                // content; it returns false only if every child has content.
                if ((this.Children != null) && (this.Children.Count!=0))
                {
                    foreach (IMBase mFile in this.Children)
                    {
                        if (string.IsNullOrEmpty(mFile.Content)) { return true; }
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        #region statics

        /// <summary>
        /// Types other than MFile and MFileCollection, such as a repository, are not checked and
        /// are treated as existing.
        /// </summary>
        internal static bool Exists(string path, Type type)
        {
            if (type.Equals(typeof(MFile)))
            {
                if (!File.Exists(path))
                {
                    return false;
                }
            }
            else
            {
                if (type.Equals(typeof(MFileCollection)))
                {
                    if (!Directory.Exists(path))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

       

        #endregion 
    }
}
