using System.Collections.Generic;
using System.Data;
using System.Linq;
using OsloBase.CoreHandler;

namespace OsloBase.Core
{
    /// <summary>
    /// <para>MCollection class: the children of a model node.</para>
    /// </summary>
    public class MCollection<T> : List<T>, IMCollection<T> where T : class, IMBase
    {
        /// <summary>
        /// Instantiate a new instance of MCollection.
        /// </summary>
        public MCollection() : base()
        {
        }

        /// <summary>
        /// Throws when two items share a name.
        /// </summary>
        /// <param name="duplicatedTypeName">Kind of the items, named in the message.</param>
        public void CheckDuplication(string duplicatedTypeName)
        {
            IGrouping<string, T> duplicate = this.GroupBy(item => item.Name).FirstOrDefault(group => group.Count() > 1);
            if (duplicate != null)
            {
                throw new DuplicateNameException(string.Format("{0} {1} is duplicated!", duplicatedTypeName, duplicate.Key));
            }
        }

        /// <summary>
        /// Compares these items, as the source, with the destination items.
        /// </summary>
        public int CompareTo(IMCollection<T> other)
        {
            return Compare(this, other);
        }

        /// <summary>
        /// Pairs each source item with the destination item of the same name and type and compares the pair.
        /// A source item left unpaired is Inserted, a destination item left unpaired is Deleted, each with all
        /// it holds. Returns the number of differences found.
        /// </summary>
        /// <param name="source">Source items.</param>
        /// <param name="destination">Destination items.</param>
        public int Compare(IMCollection<T> source, IMCollection<T> destination)
        {
            // The single files of two M file data sources pair whatever their names.
            bool singleFiles = source.Count == 1 && destination.Count == 1 && IsSingleFile(source[0]) && IsSingleFile(destination[0]);
            int differences = 0;
            foreach (T sourceItem in source)
            {
                T destinationItem = destination.FirstOrDefault(item => singleFiles || IsPair(sourceItem, item));
                if (destinationItem == null)
                {
                    SetUnpairedStatus(sourceItem, MStatus.Inserted);
                    differences++;
                }
                else
                {
                    differences += sourceItem.CompareTo(destinationItem);
                }
            }
            foreach (T destinationItem in destination.Where(item => !singleFiles && !source.Any(sourceItem => IsPair(sourceItem, item))))
            {
                SetUnpairedStatus(destinationItem, MStatus.Deleted);
                differences++;
            }
            return differences;
        }

        private static bool IsPair(T source, T destination)
        {
            return source.Name == destination.Name && source.Type == destination.Type
                && (source is MFile || MBaseHandler.HasTheSameParent(source, destination));
        }

        private static bool IsSingleFile(T item)
        {
            return item is MFile && item.Parent != null && typeof(MFile).Equals(item.Parent.Type);
        }

        private static void SetUnpairedStatus(IMBase item, MStatus status)
        {
            item.SetStatus(status);
            foreach (MBase child in item.Children)
            {
                SetUnpairedStatus(child, status);
            }
        }
    }
}
