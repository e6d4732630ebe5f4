using System.Drawing;

namespace HyperTouch
{
    /// <summary>
    /// One launcher entry: a program, contact, bookmark or folder at an index of its parent's
    /// pages (a null parent is the top level), with its rendered icon and name.
    /// </summary>
    public class item
    {
        public string name;
        public string fullname;
        public string path;
        public string pathLow;
        /// <summary>Frame colour as "r:g:b".</summary>
        public string rgb;
        public string shortenName;
        /// <summary>Path of a picture drawn as the icon, or "".</summary>
        public string image = "";
        public ItemType type;
        public ItemStatus status;
        public int index;
        public int X;
        public int Y;
        public int stringOffset;
        /// <summary>0 none, 1 missed calls, 2 unread messages, 3 unread mail, 4 appointments.</summary>
        public int badge;
        public item parent;
        public Bitmap bmIcon;
        public Bitmap bmName;
        public Icon icn;
        public ImageHelper.IImaging.IImage PngIcon;
        public bool removable;
    }
}
