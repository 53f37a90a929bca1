/*
 * Declares the common shape of the model tree: each node has a name, a type, text content, a
 * parent, a child collection and a status. Collections add a duplicate check, and MStatus lists
 * the states a node can be in.
 */
using System;

namespace OsloBase.Core
{
    public interface IMBase : IComparable<IMBase>, System.Collections.Generic.IComparer<IMBase>
    {
        string Name
        {
            get;
            set;
        }

        Type Type
        {
            get;
            set;
        }

        string Content
        {
            get;
            set;
        }

        IMBase Parent
        {
            get;
            set;
        }

        MCollection<MBase> Children
        {
            get;
        }

        MStatus Status
        {
            get;
            set;
        }
    }

    public interface IMCollection<T> : System.Collections.Generic.IList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable, System.Collections.Generic.IComparer<IMCollection<T>>, System.IComparable<IMCollection<T>>
    {
        void CheckDuplication(string duplicatedTypeName);
    }

    public enum MStatus
    {
        /// <summary>
        /// Values run from 0 to 9, one each, so they are separate states and not bit flags that
        /// combine; compare them with equality, as the other files do.
        /// </summary>
        None = 0x0000,
        Changed = 0x0001,
        Inserted = 0x0002,
        Deleted = 0x0003,
        Identical = 0x0004,
        Invalid = 0x0005,
        Update = 0x0006,
        NotFound = 0x0007,
        Synchronized = 0x0008,
        Unknown = 0x0009
    }
}
