/*
 * Names the kinds of difference a comparison can assign to an item.
 */
namespace BelvoTec.Studio.Controls.Comparison;

public enum DiffChangeKind
{
    Unchanged,
    Added,
    Removed,
    Modified,
    Moved,
    Conflict
}
