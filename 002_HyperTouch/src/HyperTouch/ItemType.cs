/*
 * Defines the kinds of item the program handles.
 */
namespace HyperTouch
{
    public enum ItemType
    {
        /// <summary>
        /// Zero, so a default value is executable.
        /// </summary>
        executable = 0,
        contact,
        bookmark,
        plugin,
        widget,
        folder
    }

}
