using System;
using OsloBase.CoreHandler;

namespace OsloBase.Core
{
    /// <summary>
    /// <para>MBase class: a node of the model tree (data source, file, module, type block, line).</para>
    /// </summary>
    public abstract class MBase : IMBase
    {
        private readonly MCollection<MBase> children = new MCollection<MBase>();

        public string Name { get; set; }

        public Type Type { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// The content as the M source generator wrote it, which merging cuts into parts.
        /// </summary>
        public string OriginalContent { get; set; }

        public IMBase Parent { get; set; }

        public MCollection<MBase> Children
        {
            get { return children; }
        }

        public MStatus Status { get; set; }

        /// <summary>
        /// Compares this node, as the source, with the destination node.
        /// </summary>
        public int CompareTo(IMBase other)
        {
            return Compare(this, other);
        }

        /// <summary>
        /// Sets both nodes Identical when their contents are equal and Changed otherwise, then compares their
        /// children. Returns the number of differences found.
        /// </summary>
        /// <param name="source">Source node.</param>
        /// <param name="destination">Destination node.</param>
        public int Compare(IMBase source, IMBase destination)
        {
            MStatus status = string.Equals(source.Content, destination.Content) ? MStatus.Identical : MStatus.Changed;
            source.SetStatus(status);
            destination.SetStatus(status);
            return source.Children.CompareTo(destination.Children) + (status.Equals(MStatus.Identical) ? 0 : 1);
        }
    }
}
