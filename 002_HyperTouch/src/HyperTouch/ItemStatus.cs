/*
 * Defines the states an item can hold, including checking and checked states for moving or
 * deleting.
 */
namespace HyperTouch
{
    public enum ItemStatus
    {
        /// <summary>
        /// Zero, so a default value means normal.
        /// </summary>
        normal = 0,
        checkingForMove,
        checkedForMove,
        checkingForDelete,
        checkedForDelete
    }
}
