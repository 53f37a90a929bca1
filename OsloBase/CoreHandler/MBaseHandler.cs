/*
 * Applies status changes to M objects and compares the parents of two objects. SetStatus lets
 * Identical replace any status, and it stops Changed from replacing Identical. Inserted or Deleted
 * is applied only over statuses other than Changed and Identical, and is then copied to direct
 * children unless the object is a data source, project or file.
 */
using OsloBase.Core;

namespace OsloBase.CoreHandler
{
    /// <summary>
    /// <para>MBaseHandler class.</para>
    /// </summary>
    internal static class MBaseHandler
    {
        /// <summary>
        /// Implements changes in MInstance object based on last status.
        /// </summary>
        /// <param name="status">New status.</param>
        internal static void SetStatus(this IMBase objectM, MStatus status)
        {
            // A status other than these four leaves the object unchanged.
            if (status.Equals(MStatus.Identical))
            {
                objectM.Status = MStatus.Identical;
            }
            else if (status.Equals(MStatus.Changed))
            {
                // Example: an Identical object stays Identical when Changed arrives, while an
                // Inserted object becomes Changed.
                if (!objectM.Status.Equals(MStatus.Identical))
                {
                    objectM.Status = MStatus.Changed;
                }
            }
            else if (status.Equals(MStatus.Inserted) || status.Equals(MStatus.Deleted))
            {
                if (!objectM.Status.Equals(MStatus.Changed) && !objectM.Status.Equals(MStatus.Identical))
                {
                    objectM.Status = status;
                    // For other types, each direct child gets the new status by plain assignment.
                    // Grandchildren are not updated here, and the child does not go through
                    // SetStatus's own rules.
                    if (!(objectM.Type.Equals(typeof(MDataSource)) || objectM.Type.Equals(typeof(MProject)) || objectM.Type.Equals(typeof(MFile))))
                    {
                        for (int item = 0; item < objectM.Children.Count; item++)
                        {
                            objectM.Children[item].Status = objectM.Status;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validate if both objects have the same parent.
        /// </summary>
        /// <param name="source">Source object.</param>
        /// <param name="destination">Destination object.</param>
        /// <returns>Returns Boolean result true or false.</returns>
        internal static bool HasTheSameParent(IMBase source, IMBase destination)
        {
            bool response = true;

            // A source without a parent counts as sharing the destination's parent.
            if (source.Parent != null)
            {
                // The parent types must match. The names must also match, unless the source parent
                // is a project, data source, file or module. Example: two blocks under modules
                // with different names still return true.
                if ((source.Parent.Name.Equals(destination.Parent.Name)
                    || source.Parent.Type.Equals(typeof(MProject))
                    || source.Parent is MDataSource
                    || source.Parent.Type.Equals(typeof(MFile))
                    || source.Parent.Type.Equals(typeof(MModule)))
                    && source.Parent.Type.Equals(destination.Parent.Type))
                {
                    response = true;
                }
                else
                {
                    response = false;
                }
            }
            return response;
        }
    }
}
