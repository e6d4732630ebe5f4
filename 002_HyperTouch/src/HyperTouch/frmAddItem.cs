/*
 * Shows a full-screen, touch-scrolled list of things that can be added to the parent
 * HyperTouchMain screen, and hands the chosen entries to it. ItemAddType picks the source:
 * executables and shortcuts found by recursive folder scans, contacts from the contact database,
 * or .url bookmark files. The caller sets ItemAddType and the parent, index, item-parent and
 * one-spot values before the form is shown. OnLoad builds the drawing resources, the item array
 * and the ScrollManager, and the first OnActivated loads the entries. OnPaint draws into an
 * offscreen bitmap, and mouse events either scroll through the ScrollManager (whose callback moves
 * CurrentY) or toggle selection. Watchers for an incoming call and for unread messages close the
 * form when they fire.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Calvenor.Physics;
using Microsoft.WindowsMobile.Status;
using IconHelper;
using EDB;



namespace HyperTouch
{
    /// <summary>
    /// The form is the picker; the nested item class holds one candidate row.
    /// </summary>
    class frmAddItem : Form
    {
        private IContainer components;

        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;

        /// <summary>
        /// Read by loadItems, OnPaint and exploreDirectory to choose the source, the row layout and
        /// the file filter. Its integer value is also sent as a string to parent.setupItemAt, so it
        /// must be set before the first activation.
        /// </summary>
        public ItemType ItemAddType;
        /// <summary>
        /// One row: Name is shown, and FullName is the source file path (or the contact name).
        /// ExecPath is a quoted exe path, a shortcut target, a URL, "1" for Options, or a phone
        /// number. Y records the slot index at creation.
        /// </summary>
        private class item
        {
            public string Name;
            public string FullName;
            public string ExecPath;
            public Icon Icn;
            public Bitmap bmIcn;
            public byte[] ImageData;
            public int Y;
            public bool Selected;
        }
        /// <summary>
        /// Created with 10000 slots in myInit. Only the first programIndex slots are filled, and
        /// every loop stops at programIndex.
        /// </summary>
        item[] items;
        /// <summary>
        /// Count of filled slots, which is also the next free slot that setupItem writes.
        /// </summary>
        int programIndex;

        /// <summary>
        /// Offscreen drawing surface. It is borrowed from the parent when there is one, so
        /// releaseResource disposes it only when this form loaded its own copy.
        /// </summary>
        Bitmap bmVirtual;
        SolidBrush brsMain;
        SolidBrush brsBack;
        Font fntMain;

        /// <summary>
        /// Scroll offset in pixels, so row i is drawn at i*ItemIntervalY - CurrentY. A drag changes
        /// it directly and a fling changes it through valueNotified.
        /// </summary>
        int CurrentY;

        HyperTouchMain parent;
        Pen penMain;

        /// <summary>
        /// Program-index slot where the first added item is placed. The parent turns it into a page
        /// and a position, and multi-add increments it once per item.
        /// </summary>
        int createIndex;
        /// <summary>
        /// Passed through unchanged to parent.setupItemAt for every added item.
        /// </summary>
        HyperTouch.item itemParent;

        /// <summary>
        /// When true, a tap asks at once to add that single row, and the menu add refuses more than
        /// one selection.
        /// </summary>
        bool OneSpotOnly;
        /// <summary>
        /// Frees this form's drawing objects, item icons and system-state watchers before the base
        /// dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            releaseResource();
            clearItems();
            if (_incomingCallState != null) _incomingCallState.Dispose();
            if (_incomingSmsState != null) _incomingSmsState.Dispose();
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "돌아가기";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "항목 추가";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 696);
            this.Menu = this.mainMenu1;
            this.Name = "frmFileDialog";
            this.Text = "항목선택";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Makes loadItems run only on the first activation and not each time the form regains
        /// focus.
        /// </summary>
        bool FirstTime = true;
        /// <summary>
        /// Row height in pixels.
        /// </summary>
        int ItemIntervalY = 90;

        /// <summary>
        /// Total drag distance in pixels above which a release counts as a fling rather than a tap.
        /// </summary>
        int MoveThreshold = 20;
        /// <summary>
        /// Leaves parent null, so setRef must supply it before activation, because loadItems and
        /// OnPaint use parent.
        /// </summary>
        public frmAddItem()
        {
            parent = null;
            InitializeComponent();
        }

        public frmAddItem(HyperTouchMain p)
        {
            parent = p;
            InitializeComponent();
        }
        /// <summary>
        /// Creates the font, brushes and pen used by OnPaint. OnLoad calls it before anything is
        /// drawn.
        /// </summary>
        void setupResource()
        {
            fntMain = new Font(
              FontFamily.GenericSerif,
              12,
              FontStyle.Bold);
            brsMain = new SolidBrush(Color.LightGray);
            brsBack = new SolidBrush(Color.DarkOrange);
            penMain = new Pen(Color.DarkGray);
            // With a parent, its bitmap is reused; without one, an embedded JPEG resource is
            // decoded into a bitmap this form owns.
            if (parent != null)
                bmVirtual = parent.bmVirtual;
            else
            {
                System.Reflection.Assembly oAssemble = System.Reflection.Assembly.GetExecutingAssembly();
                using (System.IO.Stream ms = oAssemble.GetManifestResourceStream("HyperTouch.images.480x800.jpg"))
                {
                    bmVirtual = new Bitmap(ms);
                }
            }
        }
        /// <summary>
        /// Disposes each resource and nulls it, so a second call does nothing. It never disposes
        /// the parent's shared bitmap.
        /// </summary>
        void releaseResource()
        {
            if (bmVirtual != null && (parent == null || bmVirtual != parent.bmVirtual))
            {
                bmVirtual.Dispose();
                bmVirtual = null;
            }
            if (fntMain != null)
                fntMain.Dispose();
            fntMain = null;
            if (brsMain != null)
                brsMain.Dispose();
            brsMain = null;
            if (brsBack != null)
                brsBack.Dispose();
            brsBack = null;
            if (penMain != null)
                penMain.Dispose();
            penMain = null;
        }

        /// <summary>
        /// Fixes the form to 480x660 at the top of the screen. OnPaint's 660-pixel cull and the
        /// scroll limits assume that height.
        /// </summary>
        void myInit()
        {
            Width = 480;
            Height = 660;
            Top = 0;
            
            // The capacity must match the 10000 limit checked in setupItem.
            items = new item[10000];

            // valueNotified is the only hook the manager uses to move the list. Position, speed,
            // friction and destination are set on each fling in OnMouseUp.
            sm = new ScrollManager(0, 0, 0, 0.0f,valueNotified);
        }

        /// <summary>
        /// Until this is true, OnPaint shows the parent's loading screen instead of the list.
        /// </summary>
        bool ItemLoaded;
        /// <summary>
        /// Fills items for the current ItemAddType, then lets OnPaint draw the list. The scans
        /// repaint and pump messages as they go, so rows appear while loading.
        /// </summary>
        void loadItems()
        {
            if (ItemAddType == ItemType.executable)
            {
                // Slot 0 is always a built-in Options entry with ExecPath "1". Its icon is the PNG
                // in named_icons if that file exists, otherwise the executing assembly's icon.
                items[0] = new item();
                if (File.Exists(parent.WorkingDirectory + "\\images\\named_icons\\Options.png"))
                {
                    FileStream fs = new FileStream(parent.WorkingDirectory + "\\images\\named_icons\\Options.png", FileMode.Open);
                    items[0].bmIcn = new Bitmap(fs);
                    fs.Close();
                }
                else
                {
                    items[0].Icn = Utils.GetFileIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }
                items[0].Name = "Options";
                items[0].FullName = "hypertouch";
                items[0].ExecPath = "1";
                // Slot 0 is taken here, so the scanned files start at slot 1.
                items[0].Y = programIndex;
                programIndex++;

                // The working directory is scanned first and the Start Menu second, both
                // recursively, so rows keep that order.
                DirectoryInfo current = new DirectoryInfo(parent.WorkingDirectory);
                exploreDirectory(current);
                current = new DirectoryInfo(parent.StartMenuDirectory);
                exploreDirectory(current);
            }
            else if (ItemAddType == ItemType.contact)
            {
                exploreContacts();
            }
            else if (ItemAddType == ItemType.bookmark)
            {
                // Bookmarks come only from this fixed folder and its subfolders.
                DirectoryInfo current = new DirectoryInfo("\\windows\\즐겨찾기");
                exploreDirectory(current);
            }
            ItemLoaded = true;
            Invalidate();
        }

        /// <summary>
        /// The setters below must all run before the form is shown; OnMouseUp and menuItem2_Click
        /// read the values they store.
        /// </summary>
        public void setRef(HyperTouchMain p)
        {
            parent = p;
        }

        public void setIndex(int idx)
        {
            createIndex = idx;
        }

        public void setItemParent(HyperTouch.item parent)
        {
            itemParent = parent;
        }

        public void setOneSpot(bool yn)
        {
            OneSpotOnly = yn;
        }
        /// <summary>
        /// setupResource must run before myInit and before any paint. The two watchers are created
        /// here and disposed in Dispose.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            setupResource();
            myInit();

            // Both watchers are wired to the same handler, so either an incoming caller number or
            // a change in unread messages closes the picker.
            _incomingCallState = new SystemState(SystemProperty.PhoneIncomingCallerNumber);
            _incomingCallState.Changed += new ChangeEventHandler(_incomingCallState_Changed);
            _incomingSmsState = new SystemState(SystemProperty.MessageUnread);
            _incomingSmsState.Changed += new ChangeEventHandler(_incomingCallState_Changed);
        }
        void _incomingCallState_Changed(object sender, ChangeEventArgs args)
        {
            Close();
        }
        protected override void OnClosed(EventArgs e)
        {
            
        }
        /// <summary>
        /// On the first activation only, it clears the parent's _ScreenCleared flag and loads items
        /// synchronously on the UI thread.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            if (FirstTime)
            {
                FirstTime = false;
                parent._ScreenCleared = false;

                loadItems();
            }//end of if-statement
        }
        /// <summary>
        /// Draws only the rows that intersect the 660-pixel view into bmVirtual, then copies the
        /// whole bitmap to the screen in one call.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!ItemLoaded)
            {
                parent.drawLoading(e, "loading", ItemAddType.ToString());
                return;
            }
            Graphics gTemp = Graphics.FromImage(bmVirtual);
            gTemp.Clear(Color.Black);


            for (int i = 0; i < programIndex; i++)
            {
                // Example: with CurrentY 200, row 3 starts at 270 - 200 = 70. A row at -90 or
                // above 660 is fully off screen and skipped.
                int interval = i * ItemIntervalY - CurrentY;
                if (interval <= -ItemIntervalY)
                    continue;
                if (interval >= 660)
                    continue;
                // A selected row gets a 50-pixel orange band starting 20 pixels into the row.
                if (items[i].Selected)
                    gTemp.FillRectangle(brsBack, 0, interval + 20, 480, 50);

                if (ItemAddType == ItemType.executable)
                {
                    // A system icon is drawn at its own size. A PNG icon has its top-left 90x90
                    // pixels scaled into a 65x65 box.
                    if (items[i].Icn != null)
                        gTemp.DrawIcon(items[i].Icn, 5, interval + 10);
                    else if (items[i].bmIcn != null)
                        gTemp.DrawImage(items[i].bmIcn, new Rectangle(5, interval + 10, 65, 65), new Rectangle(0, 0, 90, 90), GraphicsUnit.Pixel);
                    gTemp.DrawString(
                        items[i].Name,
                        fntMain,
                        brsMain,
                        90,
                        interval + 27);
                }
                else if (ItemAddType == ItemType.contact)
                {
                    // Contacts show the name followed by the phone number stored in ExecPath.
                    gTemp.DrawString(
                        items[i].Name + " " + items[i].ExecPath,
                        fntMain,
                        brsMain,
                        5,
                        interval + 27);
                }
                else if (ItemAddType == ItemType.bookmark)
                {
                    // Bookmarks show the name with the URL on a second line.
                    gTemp.DrawString(
                        items[i].Name + "\n" + items[i].ExecPath,
                        fntMain,
                        brsMain,
                        5,
                        interval + 27);
                }

                // Separator on the bottom edge of each row.
                gTemp.DrawLine(penMain, 0, interval + ItemIntervalY, 480, interval + ItemIntervalY);
            }
            // The Graphics over bmVirtual is disposed only after the bitmap has been copied to the
            // screen.
            e.Graphics.DrawImage(bmVirtual, 0, 0);
            gTemp.Dispose();
        }
        /// <summary>
        /// Left empty because OnPaint covers the whole client area with bmVirtual.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Appends one row at programIndex and silently drops it once 10000 rows exist. Only
        /// executables get an icon and only contacts keep image bytes; bookmarks get neither.
        /// </summary>
        void setupItem(string Name, string FullName, string exePath, byte[] bytes)
        {
            if (programIndex >= 10000)
                return;

            items[programIndex] = new item();
            items[programIndex].Name = Name;
            items[programIndex].FullName = FullName;
            items[programIndex].ExecPath = exePath;
            items[programIndex].Y = programIndex;
            if ( ItemAddType == ItemType.executable)
            {
                items[programIndex].Icn = Utils.GetFileIcon(FullName);
            }
            if (ItemAddType == ItemType.contact)
            {
                items[programIndex].ImageData = bytes;
            }
            items[programIndex].Selected = false;
            programIndex++;
        }

        /// <summary>
        /// Each icon's native handle is destroyed before the managed Icon is disposed. Afterwards
        /// items is null, so nothing may paint or hit-test, which is why only Dispose calls this.
        /// </summary>
        void clearItems()
        {
            if (items == null)
                return;
            for (int i = 0; i < programIndex; i++)
            {
                if (items[i] != null)
                {
                    if (items[i].Icn != null)
                    {
                        IconHelper.WinApi.DestroyIcon(items[i].Icn.Handle);
                        items[i].Icn.Dispose();
                        items[i].Icn = null;
                    }
                    if (items[i].bmIcn != null)
                    {
                        items[i].bmIcn.Dispose();
                        items[i].bmIcn = null;
                    }
                }
            }
            items = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Contacts are sorted with MyComparer and added with FullName set to the name, ExecPath to
        /// the phone number and the blob as image data. Every tenth row repaints and pumps
        /// messages.
        /// </summary>
        void exploreContacts()
        { 
            ContactHelper ch = new ContactHelper();
            ArrayList arrContacts = new ArrayList();
            ch.ReadContactDatabase(ref arrContacts);
            arrContacts.Sort(new ContactHelper.MyComparer());
            foreach (ContactHelper.Contact c in arrContacts)
            {
                setupItem(c.name, c.name, c.phone, c.blob);
                if (programIndex % 10 == 0)
                {
                    this.Invalidate();
                    Application.DoEvents();
                }
            }
        }
        /// <summary>
        /// Depth-first: all subfolders are scanned before this folder's own files, so deeper files
        /// come before their parent folder's files. A failure shows a message and abandons only
        /// this folder's remaining work, while the caller's loop continues.
        /// </summary>
        void exploreDirectory(DirectoryInfo current)
        {
            if (current == null)
            {
                MessageBox.Show("시작메뉴 폴더의 위치가 올바르지 않습니다");
                return;
            }
            DirectoryInfo[] children;
            DirectoryInfo folder = null;
            try
            {
                children = current.GetDirectories();
                foreach (DirectoryInfo d in children)
                {
                    folder = d;
                    DirectoryInfo newdir = new DirectoryInfo(d.FullName);
                    exploreDirectory(newdir);
                }
            }
            catch (Exception e)
            {
                // folder is the last subfolder entered; "null" means listing the subfolders itself
                // failed.
                string name;
                if (folder != null)
                    name = folder.Name + "(" + folder.FullName + ")";
                else
                    name = "null";
                MessageBox.Show(name + " 탐색중 오류가 발생하였습니다." + "\n" + e.Message);
                return;
            }

            // Tracks the file being processed so the outer catch can name it.
            FileInfo file = null;
            try
            {
                FileInfo[] files = current.GetFiles();
                foreach (FileInfo f in files)
                {
                    file = f;
                    string name = null, execPath = null;
                    if (ItemAddType == ItemType.executable)
                    {
                        // Only .exe and .lnk files, compared case-insensitively, and no hidden
                        // files.
                        if (f.Extension.ToLower() != ".lnk" && f.Extension.ToLower() != ".exe")
                            continue;

                        if ((f.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                            continue;

                        // The default target is the full path in double quotes. For a .lnk it is
                        // replaced by the shortcut's target, and unresolvable shortcuts are
                        // skipped.
                        execPath = "\"" + f.FullName + "\"";
                        if (f.Extension.ToLower() == ".lnk")
                        {
                            StringBuilder sb = new StringBuilder(f.FullName);
                            System.Text.StringBuilder psb = Welritro.ShortcutHelper.GetExeFilePath(sb);
                            if (psb == null)
                                continue;
                            execPath = psb.ToString();
                        }

                        // Skips the file if any item in the parent's pool with a non-empty name
                        // has exactly this fullname (case-sensitive).
                        bool foundDuplication = false;
                        for (int i = 0; i < parent.items.count; i++)
                        {
                            HyperTouch.item foundItem = parent.items.getFromPool(i);
                            if (foundItem == null)
                                continue;
                            if (foundItem.name == "")
                                continue;
                            if( foundItem.fullname == f.FullName)
                            {
                                foundDuplication = true;
                                break;
                            }
                        }
                        if (foundDuplication)
                            continue;

                        // Hides the launcher itself. The test only matches a target in the quoted
                        // lowercase form built above.
                        if (execPath.ToLower() == "\"" + Path.Combine(parent.WorkingDirectory, "hypertouch.exe").ToLower() + "\"")
                            continue;

                        name = Utils.GetDisplayName(f.FullName);
                    }
                    else if (ItemAddType == ItemType.bookmark)
                    {
                        // Bookmarks must be non-hidden .url files. The name drops the last 4
                        // characters, so "News.url" becomes "News".
                        if (f.Extension.ToLower() != ".url")
                            continue;
                        if ((f.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                            continue;
                        name = f.Name.Substring(0, f.Name.Length - 4);

                        // Reads until a line starts with "URL=" or the file ends. An empty file
                        // gives null and is skipped, as is a file whose last line read is not a
                        // URL line.
                        StreamReader sr = f.OpenText();
                        string sline = null;
                        do
                        {
                            sline = sr.ReadLine();
                        } while (!sr.EndOfStream && sline.StartsWith("URL=") == false);
                        sr.Close();
                        if (sline == null || sline.StartsWith("URL=") == false)
                            continue;
                        // With a limit of 2, "URL=a?b=c" splits into "URL" and "a?b=c", so later
                        // '=' characters stay in the URL.
                        string[] aoline = sline.Split(new char[] { '=' }, 2);
                        // Takes everything after the first '=' of that line.
                        execPath = aoline[1];
                    }
                    // Each file is added, then the form repaints and pumps messages. An error here
                    // stops scanning this folder only.
                    try
                    {
                        setupItem(name, f.FullName, execPath, null);
                        this.Invalidate();
                        System.Windows.Forms.Application.DoEvents();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("setupItem 수행중 오류가 발생했습니다\n" + f.FullName + "," + execPath + "," + e.Message);
                        return;
                    }

                }
            }
            catch (Exception e)
            {
                // Reports both the last subfolder and the file being handled when the file pass
                // failed.
                string pname;
                if (folder != null)
                    pname = folder.Name + "(" + folder.FullName + ")";
                else
                    pname = "null";
                string name;
                if (file != null)
                    name = file.Name + "(" + file.FullName + ")";
                else
                    name = "null";
                MessageBox.Show(pname + " 폴더 " + name + " 파일 탐색중 오류가 발생하였습니다." + "\n" + e.Message);
                return;
            }
        }

        /// <summary>
        /// OrigY is where the touch started and is used for hit-testing; PrevY is the last
        /// position, used for per-move deltas.
        /// </summary>
        int OrigY, PrevY;
        /// <summary>
        /// MoveCount counts move events and MoveLength adds up their absolute distances. Both feed
        /// the tap-versus-fling choice and the fling speed.
        /// </summary>
        int MoveCount;
        int MoveLength;
        /// <summary>
        /// Resets the drag counters and stops any fling in progress, so touching the list halts it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            OrigY = e.Y;
            PrevY = e.Y;

            MoveCount = 0;
            MoveLength = 0;

            sm.stop();
        }

        /// <summary>
        /// Moving the finger up (e.Y falling) raises CurrentY and scrolls the content up. Nothing
        /// clamps the value during a drag; edges are handled on release.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.None) return;
            CurrentY += (PrevY - e.Y);
            MoveLength += Math.Abs(PrevY - e.Y);
            MoveCount++;

            Invalidate();
            PrevY = e.Y;
        }


        //ScrollManager
        private ScrollManager sm;

        //Physics
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Fling branch. MoveLength above 20 needs at least one move, so MoveCount is never
            // zero in the division below.
            if (MoveLength > MoveThreshold)
            {
                sm.setPosition(CurrentY);
                // Releasing right of x=200 adds to the speed. Example: 120 px over 6 moves
                // released at x=260 gives 180/6 = 30, times 1.2 = 36.
                if( e.X > 200)
                {
                    MoveLength += e.X - 200;
                }
                sm.setSpeed((int)(MoveLength / MoveCount * 1.2));
                sm.setFriction(0.97f);
                // Finger ending lower than it started heads for the top. Otherwise it heads for
                // the bottom limit; for example, 20 rows give 1800 - 660 = 1140.
                if (e.Y > OrigY)
                {
                    sm.setDestination(0);
                }
                else
                {
                    sm.setDestination(ItemIntervalY * programIndex - this.Height);
                }
                // If the list is already past either edge, friction 1 and that edge as destination
                // pull it back.
                if (CurrentY < 0)
                {
                    sm.setFriction(1f);
                    sm.setDestination(0);
                }
                if (CurrentY > ItemIntervalY * programIndex - this.Height)
                {
                    sm.setFriction(1f);
                    sm.setDestination(ItemIntervalY * programIndex - this.Height);
                }
                // When all rows fit within the form height, the only valid position is the top.
                if (ItemIntervalY * programIndex < this.Height)
                {
                    sm.setDestination(0);
                }
                sm.start();
                return;
            }

            // The row under the touch-down point. Example: OrigY 150 and CurrentY 200 give 350/90
            // = 3.
            int index = (OrigY + CurrentY) / ItemIntervalY;
            
            if (index < 0 || index >= programIndex)
                return;

            if (items[index] == null)
                return;
            // A tap toggles the row's selection, which is used by the menu add and by the
            // highlight in OnPaint.
            items[index].Selected = !items[index].Selected;
            Invalidate();

            if (OneSpotOnly)
            {
                // On OK the single tapped row is added at once; on Cancel the toggle is undone.
                if (MessageBox.Show(items[index].Name + " 항목을 추가하시겠습니까?", "",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1)
                     == DialogResult.OK)
                {
                    string imageFullpath = "";
                    // The contact blob is decoded and saved as a JPEG under images\contacts, named
                    // from TickCount and renamed until unused; the folder is created if needed. If
                    // saving fails, a message is shown and the item is still added.
                    if (items[index].ImageData != null && items[index].ImageData.Length > 0)
                    {
                        try
                        {
                            Stream stream = new MemoryStream(items[index].ImageData);
                            using (Bitmap bitmap = new Bitmap(stream))
                            {
                                do
                                {
                                    imageFullpath = parent.WorkingDirectory + "\\images\\contacts\\"
                                        + System.Environment.TickCount.ToString() + ".jpg";
                                } while (File.Exists(imageFullpath));

                                if (!Directory.Exists(parent.WorkingDirectory + "\\images\\contacts"))
                                    Directory.CreateDirectory(parent.WorkingDirectory + "\\images\\contacts");

                                bitmap.Save(imageFullpath.Replace('\\', '/'), ImageFormat.Jpeg);

                            }
                            stream.Close();
                        }
                        catch (Exception exc)
                        {
                            MessageBox.Show("항목 비트맵 등록 중 오류발생" + exc.Message);
                        }
                    }
                    // Sends the type number as a string, the row's fields, the saved image path
                    // ("" when none), the page and position derived from createIndex, and
                    // itemParent.
                    parent.setupItemAt(((int)ItemAddType).ToString(), items[index].Name, items[index].FullName, items[index].ExecPath,
                        imageFullpath, "0",
                        parent.getPgFromProgramIndex(createIndex), parent.getIxFromProgramIndex(createIndex),
                        true, itemParent);
                    // The parent is refreshed in this order, and only then is the form closed.
                    parent.clearCheck();
                    parent.setupAllItemXY();
                    parent.syncConfig();
                    
                    this.Close();
                }
                else
                {
                    items[index].Selected = false;
                    this.Invalidate();
                }
            }
            return;
        }

        /// <summary>
        /// ScrollManager callback: only the current position is used, and it becomes CurrentY
        /// before a repaint.
        /// </summary>
        void valueNotified(bool moving, int cur, int speed)
        {
            CurrentY = cur;

            this.Invalidate();
        }

        /// <summary>
        /// Closes without adding anything.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Counts the selected rows. None shows a message. One uses its name in the prompt. More
        /// than one is refused in one-spot mode and clears every selection.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            string msg;
            item firstItem = null;
            int cnt = 0;
            for (int i = 0; i < programIndex; i++)
            {
                if (items[i].Selected)
                {
                    cnt++;
                    if (cnt == 1)
                        firstItem = items[i];
                }
            }

            if (cnt == 0)
            {
                MessageBox.Show("추가할 항목이 선택되지 않았습니다.");
                return;
            }
            else if (cnt == 1)
            {
                msg = firstItem.Name + " 항목을 추가하시겠습니까?";
            }
            else
            {
                msg = "선택하신 항목들을 추가하시겠습니까?";
                if (OneSpotOnly)
                {
                    MessageBox.Show("선택하신 곳에는 하나의 항목만 넣을 수 있습니다. 여러개의 항목을 넣으시려면 항목 추가를 이용해주세요");
                    for (int i = 0; i < programIndex; i++)
                    {
                        items[i].Selected = false;
                    }
                    this.Invalidate();
                    return;
                }
            }
            if (MessageBox.Show(msg, "",
                MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1)
                 == DialogResult.OK)
            {
                // Selected rows are added in list order at consecutive createIndex values, so they
                // fill successive slots as the parent maps them.
                for (int i = 0; i < programIndex; i++)
                {
                    if (items[i].Selected)
                    {
                        string imageFullpath = "";
                        if (items[i].ImageData != null && items[i].ImageData.Length > 0)
                        {
                            try
                            {
                                Stream stream = new MemoryStream(items[i].ImageData);
                                using (Bitmap bitmap = new Bitmap(stream))
                                {
                                    do
                                    {
                                        imageFullpath = parent.WorkingDirectory + "\\images\\contacts\\"
                                            + System.Environment.TickCount.ToString() + ".jpg";
                                    } while (File.Exists(imageFullpath));

                                    if (!Directory.Exists(parent.WorkingDirectory + "\\images\\contacts"))
                                        Directory.CreateDirectory(parent.WorkingDirectory + "\\images\\contacts");

                                    bitmap.Save(imageFullpath.Replace('\\', '/'), ImageFormat.Jpeg);

                                }
                                stream.Close();
                            }
                            catch (Exception exc)
                            {
                                MessageBox.Show("항목 비트맵 등록 중 오류발생" + exc.Message);
                            }
                        }

                        parent.setupItemAt(((int)ItemAddType).ToString(), items[i].Name, items[i].FullName, items[i].ExecPath,
                            imageFullpath,
                            "0",
                            parent.getPgFromProgramIndex(createIndex), parent.getIxFromProgramIndex(createIndex),
                            true, itemParent);

                        createIndex++;
                    }
                }
                // The parent is refreshed once after every item has been added.
                parent.clearCheck();
                parent.setupAllItemXY();
                parent.syncConfig();

                this.Close();
            }
            else
            {
                // Cancel clears all selections so the list starts fresh.
                for (int i = 0; i < programIndex; i++)
                {
                    items[i].Selected = false;
                }
                this.Invalidate();
            }

            return;
        }

        /// <summary>
        /// Created in OnLoad and disposed in Dispose, with both raising Changed into the same
        /// closing handler.
        /// </summary>
        SystemState _incomingCallState;
        SystemState _incomingSmsState;
    }
}
