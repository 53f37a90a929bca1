/*
 * Loads an M file through a parser wrapper and then checks its tree, throwing on the first problem
 * found. Validate walks the modules, then each module's types, then each type's lines, and runs a
 * duplicate check at every level.
 */
using OsloBase.Core;
using OsloBase.OsloSDK;
using System;

namespace OsloBase.CoreHandler
{
    public static class MFileHandler
    {
        public static MFile LoadFromFile(MFile mfile, string fileName, IMWrapper wrapper)
        {
            // The wrapper's result replaces the instance that was passed in, and Validate runs
            // before it is returned, so a caller only gets back a file that passed every check.
            mfile = wrapper.Parse(mfile, fileName);
            Validate(mfile);
            return mfile;
        }

        public static void Validate(MFile mfile)
        {
            // A file that the wrapper has already marked Invalid fails at once, before its content
            // is looked at.
            if (mfile.Status.Equals(MStatus.Invalid))
            {
                throw new Exception("MFile is Invalid, file can't be parsed!");
            }
            // Empty content and a file with no modules are marked Invalid before the throw. A type
            // with empty content throws without changing the file's status.
            if (string.IsNullOrEmpty(mfile.Content))
            {
                mfile.Status = MStatus.Invalid;
                throw new NullReferenceException("MFile can't be empty!");
            }
            MCollection<MBase> modules = mfile.Children;

            if (!modules.Count.Equals(0))
            {
                modules.CheckDuplication("Module");
                for (int module = 0; module < mfile.Children.Count; module++)
                {
                    MCollection<MBase> types = modules[module].Children;
                    // Each module needs at least one type, so one module without types rejects the
                    // whole file.
                    if (types.Count.Equals(0))
                    {
                        mfile.Status = MStatus.Invalid;
                        throw new NullReferenceException("Invalid MFile!,\nNo valid types has been found!");
                    }
                    types.CheckDuplication("Type");
                    for (int type = 0; type < types.Count; type++)
                    {
                        if (string.IsNullOrEmpty(types[type].Content))
                        {
                            throw new NullReferenceException(types[type].Name + " Type can't be empty!");
                        }
                        MCollection<MBase> lines = types[type].Children;
                        lines.CheckDuplication("Lines");
                    }
                }
            }
            else
            {
                mfile.Status = MStatus.Invalid;
                throw new NullReferenceException("Invalid MFile!,\nNo valid modules has been found!");
            }
        }
    }
}
