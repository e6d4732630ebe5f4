/*
 * Declares the view tags, where TopItemList is the only one and equals zero.
 */
using System.Windows.Forms;

namespace HyperTouch
{
    internal enum ViewTags { TopItemList = 0 };
}
