using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using System.Xml.XPath;

namespace HyperTouch
{

	partial class HyperTouchMain : System.Windows.Forms.Form
	{
		public const int maxItems = 1000;
		private const int rightContentWidth = 480;
		
		private IntPtr hWndNative;        
		
		public enum AnimationType { none, scroll, showPage, move, run, afterRun, iconIn, iconUpIn, iconUpOut, iconDownIn, iconDownOut, showContextMenu, showContextMenuOnly }
		AnimationType animating = AnimationType.none;

		System.Windows.Forms.Timer TmrDate;
		System.Windows.Forms.Timer TmrAnimation;
		System.Windows.Forms.Timer TmrRunOnce;
		System.Windows.Forms.Timer TmrTouchWatcher;
		Thread _UpdateInformationThread;
		bool _InformationUpdated;
		long LastCloseRequestTick = 0;
		long _LastFPSTick;
		string _FPS;

        public class ItemArray
        {
            List<item> pool = new List<item>();
			Stack<int> stackedPage = new Stack<int>();

			public int max = -1;
			public void pushPage(int page)
			{
				stackedPage.Push(page);
			}
			public int popPage()
			{
				return stackedPage.Pop();
			}
			public void popAll()
			{
				stackedPage.Clear();
			}
			
			item[] items;
			public item currentParent;
			HyperTouchMain mainForm;

			public ItemArray(int capa, HyperTouchMain p)
			{
				mainForm = p;
			}
			private bool hasIndex(item i)
			{
				return true;
			}

			public int findIndex(int index)
			{
				return pool.FindIndex(delegate(item i) { return (i != null ? (i.parent == currentParent && i.index == index) : false); });
			}
			public int findIndexOfChildOfParent(int index, item parent)
			{
				return pool.FindIndex(delegate(item i) { return (i != null ? (i.parent == parent && i.index == index) : false); });
			}
			public int findIndex(item itm)
			{
				return pool.IndexOf(itm);
			}
			public item get(int index)
			{
				int i = findIndex(index);
				if (i == -1)
					return null;
				else
					return pool[i];
			}
			public item getDirect(int index)
			{
				return items[index];
			}
			public item getChildOfParent(int index, item parent)
			{
				int i = findIndexOfChildOfParent(index, parent);
				if (i == -1)
					return null;
				else
					return pool[i];
			}
			public item getFromPool(int index)
			{
				return pool[index];
			}

			public int countChildOf(item i)
			{
				int n = 0;
				foreach (item ii in pool)
				{
					if (ii != null && ii.parent == i)
						n++;
				}
				return n;
			}

			public int count
			{
				get { return pool.Count; }
			}
			public int currentLevelCount
			{
				get { return items.Length; }
			}
			public void set(int index, item itm)
			{
				set(index, currentParent, itm);
			}
			public void set(int index, item parent, item itm)
			{
				if (itm == null)
				{
					return;
				}
				int i = findIndexOfChildOfParent(index, parent);
				itm.index = index;
				itm.parent = parent;
				if (i == -1)
				{
                    pool.Add(itm);
				}
				else
				{
					pool[i] = itm;
				}
			}
			public void setDirect(int index, item itm)
			{
				itm.index = index;
				itm.parent = currentParent;
				pool[index] = itm;
			}
			public void create(int index)
			{
				int i = findIndex(index);
				item itm = new item();
				itm.index = index;
				if (i == -1)
				{
					pool.Add(itm);
				}
				else
				{
					pool[i] = itm;
				}
			}
			public void clear()
			{
                pool.Clear();
			}
			public void disposeItemDirect(int index, bool forced)
			{
				disposeItem(pool[index], forced);
			}
			public void disposeItem(item itm, bool forced)
			{
				if (itm == null) return;
				if (itm.bmIcon != null)
				{
					itm.bmIcon.Dispose();
					itm.bmIcon = null;
				}
				if (itm.bmName != null)
				{
					itm.bmName.Dispose();
					itm.bmName = null;
				}
				if (itm.icn != null)
				{
					IconHelper.WinApi.DestroyIcon(itm.icn.Handle);
					itm.icn.Dispose();
					itm.icn = null;
				}
				if (itm.PngIcon != null)
				{
					Marshal.FinalReleaseComObject(itm.PngIcon);
					itm.PngIcon = null;
				}
				if (itm.type == ItemType.contact && itm.image.Length > 0)
				{
					if (forced)
					{
						try
						{
							File.Delete(itm.image);
						}
						catch (Exception e)
						{ }
					}
				}
			}
			public int remove(int index, bool dispose, bool forced)
			{
				return remove(index, currentParent, dispose, forced);
			}
			public int remove(int index, item parent, bool dispose, bool forced)
			{
				int i = findIndexOfChildOfParent(index, parent);
				if (i == -1)
				{
					return 0;
				}

				return removeDirect(i, dispose, forced);
			}
			public int removeDirect(item itm, bool dispose, bool forced)
			{
				int n = findIndex(itm);
				return removeDirect(n, dispose, forced);
			}
			// returns number of recursively removed items
			public int removeDirect(int index, bool dispose, bool forced)
			{
				int n = 0;
				item itm = pool[index];
				disposeItem(itm, forced);
				pool[index] = null;
				n++;
				for (int i = 0; i < pool.Count; i++)
				{
					int o = 0;
					if (pool[i] != null && pool[i].parent == itm)
						o = removeDirect(i, dispose, forced);
					n += o;
				}
				return n;
			}
			public void compact()
			{
				sortItems();
				for (int i = 0; i < items.Length; i++)
				{
					items[i].index = i;
				}
				max = items.Length - 1;
			}
			public void sortItems()
			{
				Array.Sort(items, delegate(item x, item y)
				{
					if (x.index == y.index)
						return 0;
					else if (x.index > y.index)
						return 1;
					else
						return -1;
				});
			}
			public void sync()
			{
				max = -1;
                List<item> anotherList = new List<item>(pool.FindAll(delegate(item i) { return i != null; }));
                pool.Clear();
                pool = anotherList;
				items = pool.FindAll(delegate(item i)
																{
																	if (i.parent == currentParent)
																	{
																		if (max < i.index)
																			max = i.index;
																		return true;
																	}
																	return false;
																}).ToArray();
			}
		}
		public ItemArray items;
		public int ItemIndexToRun;
		int currentPage = 0;
		int currentRow = 0;
		int currentCol = 0;
		long LastMouseDownTick = 0;

		int origX;
		int origY;
		int prevX;
		int prevY;
		int prevDiffX;
		int maxX;
		int maxY;
		int iconOffset = 0;
		int iconOffsetBackup = 0;
		int touchMovedY;
		int direction;
		int speed;
		bool FirstItemLoaded = false;
		private Process _currentProcess;

		public int ProgramCount = 0;
		public int PPC = 0;

		public int leftMargin = 24;
		public int topMargin = 10;
		public int iconIntervalX = 114;
		public int iconIntervalY = 126;
		public int PageIconWidth = 200;

		int contentHeight = 695;

		int PhysicalHeight = Screen.PrimaryScreen.WorkingArea.Height;
		int rightContentDrawingOffsetX = (Screen.PrimaryScreen.Bounds.Width - rightContentWidth);

		public string WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		// The device's Start Menu (Mono names none): under MONO_IOMAP it lies at this machine's root.
		public string StartMenuDirectory = @"\Windows\시작 메뉴";
		public string ItemConfigurationXML = "config.xml";
		public int itemDimensionX = 4;
		public int itemDimensionY = 5;
		int MoveSensivity = 100;

		IntPtr LastActiveWindow = IntPtr.Zero;
		Random _random = new Random();

		string LeftText;
		string RightText;
		long LastTick = 0;
		long FrameCount = 0;

		Font fntMain;
		Font fntClock;
		Font fntBig;
		SolidBrush brsMain;
		public SolidBrush brsWhite;
		SolidBrush brsDGray;
		public SolidBrush brsOrange;
		SolidBrush brsLeftPane;
		SolidBrush brsBlack;
		Pen penWhite;

		public int TopBitmapMargin = 0;
		public int InformationAreaHeight = 65;
		public ImageHelper.IImaging.IImage bmFrame;
		public ImageHelper.IImaging.IImage bmFrameMove;
		public ImageHelper.IImaging.IImage bmFrameDelete;
		public ImageHelper.IImaging.IImage bmCover;
		public LightWeightComponent.LightWeightImage _imgBadgeSmall;
		public Bitmap bmFactory;
		public Bitmap bmVirtual;
		public IntPtr hBmVirtual;
		public int RenderingTop = 0;
		public int RenderingHeight = 0;
		public Bitmap bmRenderIcon;
		public Bitmap bmGear;
		public Bitmap bmWhiteCircle;
		public Bitmap bmGrayCircle;
		public Icon icoContact;
		public Icon icoBookmark;
		public Bitmap bmLeftText;
		public Bitmap bmRightText;
		public Bitmap bmBackground;
		public Bitmap bmPinnedBG;
		private System.Drawing.Imaging.ImageAttributes iaForColorkey;
		public item ClickedItem;
		public int ClickedItemIndex;
		public item ClickedItemParent;
		IntPtr GsensorHandle;
		Accelerometer.HTCGSensorData GsenserData = new Accelerometer.HTCGSensorData();

		int AccumulatedMovement = 0;
		item ItemCheckedForMove = null;
		List<item> ItemsCheckedForDelete = new List<item>();

		int PageExpandCounter = 0;

		/// <summary>
		/// badge items
		/// </summary>
		public int MissedCallCount = 0;
		public int UnreadSmsCount = 0;
		public int UnreadMailCount = 0;
		public int UpcommingAppointments = 0;

		long runDelay = 0;
		bool Initialized = false;
		public bool isArmSuccess = false;

		System.Drawing.Size BackupSize;

		PopupMenu _Popup;
		double _LoadingRadian = 0.5;
		bool _UseWhite = true;
		System.Collections.ArrayList _ThreadQueue = new System.Collections.ArrayList();

		public HyperTouchMain()
		{
			hWndNative = IntPtr.Zero;
			InitializeComponent();
		}
		public HyperTouchMain(IntPtr hWndNative)
		{
			this.hWndNative = hWndNative;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// mainForm
			// 
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Black;
			base.ClientSize = new System.Drawing.Size(rightContentWidth, 748);
			this.ControlBox = false;
			this.KeyPreview = true;
			base.Location = new System.Drawing.Point(0, 52);
			this.Name = "HyperTouchMain";
			this.Text = "Hypertouch";
			HelpRequested += new HelpEventHandler(HyperTouchMain_OnHelpRequested);
			this.ResumeLayout(false);
		}
		public void mnuExit_Click(object sender, EventArgs e)
		{
			ExitApplication(sender as frmOptions);
		}

		void ExitApplication(frmOptions options)
		{
			if (isStandAlone == false)
			{
				MessageBox.Show("투데이 화면 상태에서는 종료할 수 없습니다.", "알림");
				return;
			}
			if (MessageBox.Show("정말로 하이퍼터치를 종료하시겠습니까?", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				// Mono's Application.Exit closes the forms, which OnClosing refuses while NoQuit holds.
				// Inside the options screen's modal loop it would end that loop only: the screen
				// closes, and its caller ends the program once ShowDialog returns (NoQuit off).
				NoQuit = false;
				if (options != null) options.Close(); else EndApplication();
			}
		}

		void EndApplication()
		{
			try
			{
				saveOptions();
			}
			catch
			{
			} // just fail-safe
			foreach (Thread t in _ThreadQueue)
			{
				t.Abort();
			}
			_ThreadQueue.Clear();
			OnClosed(new EventArgs());
			Application.Exit();
		}
		public bool loadWallpaper()
		{
			if (Configuration.UseBackgroundImage == false)
			{
				return false;
			}
			if (Configuration.BackgroundImage == null)
			{
				return false;
			}
			if (Configuration.BackgroundImage == "")
			{
				return false;
			}
			Configuration.UseBackgroundImage = false;
			if (Configuration.BackgroundImage == "wallpaper")
			{
				Microsoft.Win32.RegistryKey rkHome = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Today");
				if (rkHome != null)
				{
					string val = null;
					if (rkHome.GetValue("Wall") != null)
						val = (string)rkHome.GetValue("Wall");
					rkHome.Close();
					if (val != null)
					{
						try
						{
							if (bmBackground != null)
							{
								bmBackground.Dispose();
							}
							using (FileStream fs = new FileStream(val, FileMode.Open, FileAccess.Read))
							{
								bmBackground = new Bitmap(fs);
							}

							Configuration.UseBackgroundImage = true;
						}
						catch (Exception ex)
						{
							MessageBox.Show("배경화면 로드중 에러발생:\n" + ex.Message);
							return false;
						}

					}
				}
			}
			else
			{
				FileStream fs = null;
				try
				{
					if (bmBackground != null)
					{
						bmBackground.Dispose();
						bmBackground = null;
					}
					fs = new FileStream(Configuration.BackgroundImage, FileMode.Open, FileAccess.Read);
					if (fs.Length > 500000)
					{
						MessageBox.Show("파일의 용량이 너무 큽니다");
						fs.Close();
						return false;
					}
					Bitmap bm = new Bitmap(fs);
					if (bm.Width < rightContentWidth || bm.Height < 800)
					{
						MessageBox.Show("그림이 작습니다. 최소 480*800 사이즈 이상을 선택해 주십시오");
						bm.Dispose();
						fs.Close();
						return false;
					}
					bmBackground = bm;
					fs.Close();
					Configuration.UseBackgroundImage = true;
				}
				catch (Exception exc)
				{
					if (fs != null)
						fs.Close();
					MessageBox.Show("배경화면 로드중 에러발생. 올바른 이미지형식인지 확인해주십시오:\n" + exc.Message);
					return false;
				}
			}
			return true;
		}
		public void drawPinnedArea(Graphics v, System.Drawing.Imaging.BitmapData pixDst)
		{
			int ox = Configuration.PinnedLine > 0 ? 0 : RenderingHeight;
			int mh = contentHeight - RenderingHeight;
			if (animating != AnimationType.run && animating != AnimationType.afterRun)
			{
				if ((Configuration.PinnedAreaImageType == Configuration.PinnedAreaBackgroundImageType.Image) ||
					(Configuration.UseBackgroundImage == false))
				{
					v.DrawImage(bmPinnedBG, 0, ox, new Rectangle(0, 0, rightContentWidth, mh), GraphicsUnit.Pixel);
				}
				else if (Configuration.PinnedAreaImageType == Configuration.PinnedAreaBackgroundImageType.Rectangle)
				{
					v.DrawRectangle(penWhite, 0, ox, rightContentWidth - 1, mh - 1);
				}
				else if (Configuration.PinnedAreaImageType == Configuration.PinnedAreaBackgroundImageType.Shelf)
				{
					Point[] points = new Point[4];
					points[0] = new Point(20, ox + 60);
					points[1] = new Point(rightContentWidth - 21, ox + 60);
					points[2] = new Point(rightContentWidth - 1, ox + mh - 5);
					points[3] = new Point(0, ox + mh - 5);

					v.FillPolygon(brsDGray, points);
					v.FillRectangle(brsMain, 0, ox + mh - 5, rightContentWidth, 5);
				}
				else if (Configuration.PinnedAreaImageType == Configuration.PinnedAreaBackgroundImageType.Transparent)
				{
					int weight = Configuration.PinnedAreaImageAlpha;
					SpeedBlit.Helpers.Darken(pixDst, weight, weight, weight, 0, ox, rightContentWidth, mh);
				}
			}
			for (int i = 0; i < PPC; i++)
			{
				item itm = items.getChildOfParent(i, null);
				if ((itm != null) && (itm.name != null) && (itm.name != ""))
				{
					int drawX = (itm.index % itemDimensionX) * iconIntervalX + leftMargin + rightContentDrawingOffsetX;
					int drawY = (itm.index / itemDimensionX) * iconIntervalY + InformationAreaHeight;

					drawY -= InformationAreaHeight;
					drawY += ox;
					drawY += 13;

					if (Configuration.UseBackgroundImage)
					{
						drawIcon(itm, i, drawX, drawY, v, pixDst, true);
					}
					else
					{
						drawIcon(itm, i, drawX, drawY, v, pixDst, false);
					}
				}
			}
		}

		public void drawIcon(item i, int index, int drawX, int drawY, Graphics v, System.Drawing.Imaging.BitmapData pixDst, bool bitmapString)
		{
			if (i.bmIcon == null)
			{
				return;
			}
			long elapsed = Environment.TickCount - runDelay;
			if (animating == AnimationType.run && elapsed > 180) return;
			if (animating == AnimationType.iconUpOut && elapsed > 180) return;
			if (animating == AnimationType.iconDownOut && elapsed > 180) return;
			if (animating == AnimationType.run)
			{
				drawX += (drawX + 45 - origX) * (int)elapsed / 200;
				drawY += (drawY + 45 - origY) * (int)elapsed / 200;
			}
			else if ((animating == AnimationType.iconIn) && (elapsed < 200))
			{
				drawX += (drawX + 45 - 240) * (int)(200 - elapsed) / 200;
				drawY += (drawY + 45 - (contentHeight >> 1)) * (int)(200 - elapsed) / 200;
			}
			else if (animating == AnimationType.iconUpOut)
			{
				if (elapsed < 180)
				{
					drawY -= (int)elapsed * 4;
				}
			}
			else if (animating == AnimationType.iconUpIn)
			{
				if (elapsed < 200)
				{
					if ((i.index >= PPC) || (i.parent != null))
					{
						drawY += (int)(190 - elapsed) * 4;
					}
				}
			}
			else if (animating == AnimationType.iconDownOut)
			{
				if (elapsed < 180)
				{
					drawY += (int)elapsed * 4;
				}
			}
			else if (animating == AnimationType.iconDownIn)
			{
				if (elapsed < 200)
				{
					if ((i.index >= PPC) || (i.parent != null))
					{
						drawY -= (int)(190 - elapsed) * 4;
					}
				}
			}
			SpeedBlit.Helpers.RoundBlit(pixDst, i.bmIcon, drawX, drawY);
			if (i.bmName != null)
			{
				if (bitmapString)
				{
					SpeedBlit.Helpers.Blit(pixDst, i.bmName, drawX - 10, drawY + 93);
				}
				else
				{
					v.DrawString(i.shortenName, fntMain, brsMain, drawX + i.stringOffset, drawY + 93);
				}
			}
            if (animating == AnimationType.run && ClickedItemIndex == i.index && ClickedItemParent == i.parent)
			{

				Rectangle rect = new Rectangle(
					drawX - (int)(elapsed * 0.4),
					drawY - (int)(elapsed * 0.4),
					(int)(90.0 + elapsed * 0.8),
					(int)(90.0 + elapsed * 0.8)
					);
				v.DrawImage(i.bmIcon, rect, 0, 0, 90, 90, GraphicsUnit.Pixel, iaForColorkey);
			}

			if (i.badge != 0)
			{
				DrawBadge(drawX, drawY, i.badge, v);
			}
		}
		/// <summary>
		/// draw badge in icon
		/// </summary>
		public void DrawBadge(int drawX, int drawY, int badge, Graphics v)
		{
			if (!(animating == AnimationType.none || animating == AnimationType.scroll))
				return;

			switch (badge)
			{
				case 1: // call
					if (MissedCallCount > 0)
					{
						_imgBadgeSmall.Left = drawX - 10;
						_imgBadgeSmall.Top = drawY - 7;
						_imgBadgeSmall.OnPaint(new PaintEventArgs(v, System.Drawing.Rectangle.Empty));
						v.DrawString(string.Format("{0}", MissedCallCount), fntMain, brsWhite, drawX - 1, drawY - 3);
					}
					break;
				case 2: // sms
					if (UnreadSmsCount > 0)
					{
						_imgBadgeSmall.Left = drawX - 10;
						_imgBadgeSmall.Top = drawY - 7;
						_imgBadgeSmall.OnPaint(new PaintEventArgs(v, System.Drawing.Rectangle.Empty));
						v.DrawString(string.Format("{0}", UnreadSmsCount), fntMain, brsWhite, drawX - 1, drawY - 3);
					}
					break;
				case 3: // pop3 email
					if (UnreadMailCount > 0)
					{
						_imgBadgeSmall.Left = drawX - 10;
						_imgBadgeSmall.Top = drawY - 7;
						_imgBadgeSmall.OnPaint(new PaintEventArgs(v, System.Drawing.Rectangle.Empty));
						v.DrawString(string.Format("{0}", UnreadMailCount), fntMain, brsWhite, drawX - 1, drawY - 3);
					}
					break;
				case 4: // cal
					if (UpcommingAppointments > 0)
					{
						_imgBadgeSmall.Left = drawX - 10;
						_imgBadgeSmall.Top = drawY - 7;
						_imgBadgeSmall.OnPaint(new PaintEventArgs(v, System.Drawing.Rectangle.Empty));
						v.DrawString(string.Format("{0}", UpcommingAppointments), fntMain, brsWhite, drawX - 1, drawY - 3);
					}
					break;
			}
		}

		public int getLastPage()
		{
			return getPgFromProgramIndex(items.max);
		}
		public int getProgramIndexFromPgIx(int pg, int ix)
		{
			if (items.currentParent != null)
				return pg * itemDimensionX * itemDimensionY + ix;
			else
				return pg * itemDimensionX * itemDimensionY + ix + PPC;
		}
		public int getPgFromProgramIndex(int pi)
		{
			if (items.currentParent != null)
				return pi / (itemDimensionX * itemDimensionY);
			else
				return (pi - PPC) / (itemDimensionX * itemDimensionY);
		}
		public int getIxFromProgramIndex(int pi)
		{
			if (items.currentParent != null)
				return pi % (itemDimensionX * itemDimensionY);
			else
				return (pi - PPC) % (itemDimensionX * itemDimensionY);
		}
		public void startTouchTimer()
		{
			TmrTouchWatcher.Enabled = true;
		}
		public void stopTouchTimer()
		{
			TmrTouchWatcher.Enabled = false;
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();

			AccumulatedMovement = 0;
			LastMouseDownTick = Environment.TickCount;

			if (e.Button == MouseButtons.None) return;
			touchMovedY = 0;

			PageExpandCounter = 0;

			if (e.X < rightContentDrawingOffsetX) return;

			if (animating == AnimationType.showContextMenu || animating == AnimationType.showContextMenuOnly)
			{
				if (e.X > _Popup.Left &&
					e.X < _Popup.Left + _Popup.Width &&
					e.Y > _Popup.Top &&
					e.Y < _Popup.Top + _Popup.Height)
				{
					_Popup.clickedIndex = (e.Y - _Popup.Top) / 50;
				}
				Invalidate();
				return;
			}
			if (e.Y > RenderingTop && e.Y < RenderingTop + InformationAreaHeight) return; // status bar

			TmrTouchWatcher.Enabled = true;
			prevDiffX = 0;
			if (animating != AnimationType.none)
			{
				animating = AnimationType.none;
				TmrAnimation.Enabled = false;
				origX = e.X;
				origY = e.Y;
				prevX = e.X;
				prevY = e.Y;
				currentCol = (origX - leftMargin - rightContentDrawingOffsetX) / iconIntervalX;
				currentRow = (origY - InformationAreaHeight - RenderingTop) / iconIntervalY;
			}
			else
			{
				origX = e.X;
				origY = e.Y;
				prevX = e.X;
				prevY = e.Y;
				currentCol = (origX - leftMargin - rightContentDrawingOffsetX) / iconIntervalX;
				currentRow = (origY - InformationAreaHeight - RenderingTop) / iconIntervalY;
			}

			if (currentRow >= itemDimensionY) currentRow = itemDimensionY - 1;
			if (currentRow < 0) currentRow = 0;
			int ix = (currentRow * itemDimensionX + currentCol);
			ClickedItemIndex = getProgramIndexFromPgIx(currentPage, ix);
			ClickedItemParent = items.currentParent;
			ClickedItem = items.get(ClickedItemIndex);

			if (Configuration.PinnedLine != 0)
			{
				if (e.Y < RenderingTop)
				{
					currentRow = (origY - 13) / iconIntervalY;
					ix = (currentRow * itemDimensionX + currentCol);
					ClickedItemIndex = getProgramIndexFromPgIx(0, ix);
					if (items.currentParent == null)
						ClickedItemIndex -= PPC;
					ClickedItemParent = null;
					ClickedItem = items.getChildOfParent(ClickedItemIndex, ClickedItemParent);
				}
				if (e.Y >= RenderingTop + RenderingHeight - 13)
				{
					currentRow = (origY - 13 - RenderingHeight) / iconIntervalY;
					ix = (currentRow * itemDimensionX + currentCol);
					ClickedItemIndex = getProgramIndexFromPgIx(0, ix);
					if (items.currentParent == null)
						ClickedItemIndex -= PPC;
					ClickedItemParent = null;
					ClickedItem = items.getChildOfParent(ClickedItemIndex, ClickedItemParent);
				}
			}
			maxX = 0;
			maxY = 0;

		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.None) return;

			if (animating == AnimationType.showContextMenu || animating == AnimationType.showContextMenuOnly)
			{
				if (e.X > _Popup.Left &&
					e.X < _Popup.Left + _Popup.Width &&
					e.Y > _Popup.Top &&
					e.Y < _Popup.Top + _Popup.Height &&
					_Popup.clickedIndex != -1)
				{
					_Popup.clickedIndex = (e.Y - _Popup.Top) / 50;
				}
				else
				{
					_Popup.clickedIndex = -1;
				}
				Invalidate();
			}
			if (animating != AnimationType.none) return;
			touchMovedY += e.Y - prevY;
			AccumulatedMovement += Math.Abs(e.X - prevX);
			if (AccumulatedMovement < MoveSensivity) return;

			if (e.X < rightContentDrawingOffsetX) return;
			if (e.Y < InformationAreaHeight + RenderingTop) return;
			if (e.Y > RenderingTop + RenderingHeight) return;
			if (currentCol < 0 || currentCol >= itemDimensionX ||
				currentRow < 0 || currentRow >= itemDimensionY) return;
			if (prevDiffX == 0)
			{
				prevDiffX = e.X - prevX;
			}
			else
			{
				prevDiffX = (int)(prevDiffX * 0.5f + (e.X - prevX) * 0.5f);
			}
			iconOffset += prevDiffX;

			if (maxX < Math.Abs(e.X - prevX)) maxX = Math.Abs(e.X - prevX);
			if (maxY < Math.Abs(e.Y - prevY)) maxY = Math.Abs(e.Y - prevY);
			direction = ((e.X - prevX) > 0) ? 1 : -1;
			conditionnalRefresh();
			prevX = e.X;

		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.None) return;
			if (animating == AnimationType.showContextMenu || animating == AnimationType.showContextMenuOnly)
			{
				if (_Popup.clickedIndex != -1)
				{

					animating = AnimationType.none;
					_Popup.initPopup();
					processItemPopupMenu();
					this.Invalidate();
				}
				return;
			}

			if (e.Y > RenderingTop && e.Y < InformationAreaHeight + RenderingTop && iconOffset == 0)
			{
				if ((items.currentParent != null) && (e.Y < InformationAreaHeight + RenderingTop - 35) && (e.X > (rightContentWidth - PageIconWidth) / 2) && (e.X < (rightContentWidth + PageIconWidth) / 2))
				{
					items.currentParent = items.currentParent.parent;
					items.sync();
					currentPage = items.popPage();
					startIconIn(AnimationType.iconIn);
					return;
				}
				int lp = getLastPage();
				int iconWidth = 25;
				if ((lp * iconWidth) > PageIconWidth) iconWidth = PageIconWidth / lp;
				int page = ((e.X - 240 + (lp * iconWidth) / 2) / iconWidth);
				if ((page >= 0) && (page <= lp))
				{
					gotoPage(page);
				}
				return;
			}
			if (animating != AnimationType.none) return;
			if ((currentCol < 0 || currentCol >= itemDimensionX ||
				currentRow < 0 || currentRow >= Math.Max(itemDimensionY, Math.Abs(Configuration.PinnedLine)))) return;
			TmrTouchWatcher.Enabled = false;

			if (touchMovedY < -200 && Math.Abs(iconOffset) < 50 && items.currentParent != null)
			{
				iconOffset = 0;
				items.currentParent = items.currentParent.parent;
				items.sync();
				currentPage = items.popPage();
				startIconIn(AnimationType.iconIn);
				return;
			}

			if (iconOffset != 0)
			{
				int newPage = currentPage;
				maxX = (int)(maxX * 0.7);
				if (iconOffset - (maxX * 5) < -100 && direction == -1) newPage++;
				if (iconOffset + (maxX * 5) > 100 && direction == 1) newPage--;
				if (Configuration.UseBackgroundImage)
				{
					if (maxX < 10)
						maxX = 10;
				}
				else
				{
					if (maxX < 5)
						maxX = 5;
				}
				if (maxX > 90)
					maxX = 90;

				if (PageExpandCounter < 3)
					gotoPage(newPage, maxX, false);
				return;
			}
			item itm = ClickedItem;

			if (itm == null)
			{
				if (ItemCheckedForMove != null)
				{
					ItemCheckedForMove.index = ClickedItemIndex;
					ItemCheckedForMove.parent = ClickedItemParent;
					ItemCheckedForMove = null;
					clearCheck();
					setupAllItemXY();
					this.Invalidate();
                    syncConfig();
				}
				return;
			}
			if (Math.Abs(origX - e.X) < MoveSensivity && Math.Abs(origY - e.Y) < MoveSensivity)
			{
				if (processItemStatus()) return;

				long elapsed = Environment.TickCount;
				if (elapsed - LastMouseDownTick < 10 || elapsed - LastMouseDownTick > 2000) return;

				if (itm.name != null && itm.name != "" && itm.status == ItemStatus.normal)
				{
					if (Configuration.UseFeedback)
					{
						Util.LED led = new Util.LED();
						led.Vibrate(30);
					}
					TmrTouchWatcher.Enabled = false;
					ItemIndexToRun = ClickedItemIndex;
					if (itm.type == ItemType.contact)
					{
						runItem();
					}
					else
					{
						startRunItem();
					}

					if (itm.type != ItemType.folder) clearCheck();
				}
			}
		}

		public void callOnMouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		public bool _ScreenCleared = false;
		private void setupTimers()
		{
			TmrDate = new System.Windows.Forms.Timer();
			TmrDate.Interval = 5000;
			TmrDate.Enabled = true;
			TmrDate.Tick += new EventHandler(TmrDate_Tick);
			UpdateInformation();
			_InformationUpdated = true;

			TmrAnimation = new System.Windows.Forms.Timer();
			TmrAnimation.Interval = 5;
			TmrAnimation.Enabled = false;
			TmrAnimation.Tick += new EventHandler(TmrAnimation_Tick);

			TmrRunOnce = new System.Windows.Forms.Timer();
			TmrRunOnce.Interval = 300;
			TmrRunOnce.Enabled = true;
			TmrRunOnce.Tick += new EventHandler(TmrRunOnce_Tick);

			TmrTouchWatcher = new System.Windows.Forms.Timer();
			TmrTouchWatcher.Interval = 400;
			TmrTouchWatcher.Enabled = false;
			TmrTouchWatcher.Tick += new EventHandler(TmrTouchWatcher_Tick);
		}

		void TmrRunOnce_Tick(object sender, EventArgs e)
		{
			TmrRunOnce.Enabled = false;
			TmrRunOnce.Dispose();
			initializeOnce();
		}
		void TmrAnimation_Tick(object sender, EventArgs e)
		{
			long elapsed = Environment.TickCount - runDelay;
			if (animating == AnimationType.scroll)
			{
				if ((Math.Abs(iconOffset) > 0 && (iconOffset * iconOffsetBackup) > 0 && speed < 0 && Configuration.UsePhysics) || (Math.Abs(iconOffset) <= maxX) && Configuration.UsePhysics == false)
				{
					iconOffset = 0;
					this.Invalidate();
					animating = AnimationType.none;
					TmrAnimation.Enabled = false;
					return;
				}
				iconOffset += (speed * direction);
				if ((iconOffset * iconOffsetBackup < 0) && (Math.Abs(iconOffset) > 10))
				{
					iconOffset = 10 * Math.Sign(iconOffsetBackup) * -1;
					speed = -1;
				}
				conditionnalRefresh();
				return;
			}
			if (animating == AnimationType.run || animating == AnimationType.iconUpOut || animating == AnimationType.iconDownOut)
			{
				this.Invalidate();
				if (elapsed > 200)
				{
					TmrAnimation.Enabled = false;
					animating = AnimationType.afterRun;
					runItem();
					this.Invalidate();
				}
				return;
			}
			if (animating == AnimationType.iconIn || animating == AnimationType.iconUpIn || animating == AnimationType.iconDownIn)
			{
				conditionnalRefresh();
				if (elapsed > 200)
				{
					TmrAnimation.Enabled = false;
					animating = AnimationType.none;
					this.Invalidate();
				}
				return;
			}
		}
		private void conditionnalRefresh()
		{
			Invalidate(new Rectangle(0, RenderingTop, rightContentWidth, RenderingHeight));
		}
		public void startIconIn()
		{
			startIconIn(AnimationType.iconIn);
		}
		public void startIconIn(AnimationType type)
		{
			if (TmrAnimation == null) return;
			runDelay = Environment.TickCount;
			animating = type;
			TmrAnimation.Enabled = true;
		}


		private void TmrTouchWatcher_Tick(object sender, EventArgs e)
		{
			item itm = ClickedItem;
			if (iconOffset != 0)
			{
				if (iconOffset < -250 && currentPage == getLastPage())
				{
					PageExpandCounter++;
					if (PageExpandCounter == 3)
					{
						clearCheck();
						gotoPage(getLastPage() + 1, 30, true);
						TmrTouchWatcher.Enabled = false;
					}
					return;
				}
				TmrTouchWatcher.Enabled = false;
				return;
			}
			if (itm != null)
			{
				if (itm.status == ItemStatus.checkedForDelete || itm.status == ItemStatus.checkingForDelete)
				{
					TmrTouchWatcher.Enabled = false;
					string message = "정말로 " + itm.name + " 항목을 삭제하시겠습니까?";
					if (ItemsCheckedForDelete.Count > 1)
					{
						message = "정말로 선택하신 ";
						message += ItemsCheckedForDelete.Count;
						message += " 항목들을 삭제하시겠습니까?";
					}
					if (MessageBox.Show(message, "주의", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button2) == DialogResult.OK)
					{
						foreach (item ii in ItemsCheckedForDelete)
						{
							items.removeDirect(ii, true, true);
						}
						ItemsCheckedForDelete.Clear();
					}
					clearCheck();
					syncConfig();
					this.Invalidate();
					return;
				}
			}
			TmrTouchWatcher.Enabled = false;
			animating = AnimationType.showContextMenu;
			string[] menu1 = new string[5];
			menu1[0] = "X";
			menu1[1] = "바로가기 추가";
			menu1[2] = "연락처 추가";
			menu1[3] = "즐겨찾기 추가";
			menu1[4] = "폴더 추가";

			string[] menu2 = new string[5];
			menu2[0] = "X";
			menu2[1] = "이동";
			menu2[2] = "삭제";
			menu2[3] = "다중삭제";
			menu2[4] = "등록정보";

			string[] menu3 = new string[7];
			menu3[0] = "X";
			menu3[1] = "전화걸기";
			menu3[2] = "문자메시지";
			menu3[3] = "이동";
			menu3[4] = "삭제";
			menu3[5] = "다중삭제";
			menu3[6] = "등록정보";

			string[] menu4 = new string[5];
			menu4[0] = "X";
			menu4[1] = "이동";
			menu4[2] = "삭제";
			menu4[3] = "다중삭제";
			menu4[4] = "등록정보";

			if (itm == null)
			{
				_Popup.Title = "";
				_Popup.setMenu(menu1);
			}
			else if (itm.name == null || itm.name == "")
			{
				_Popup.Title = "";
				_Popup.setMenu(menu1);
			}
			else if (itm.type == ItemType.executable || itm.type == ItemType.plugin || itm.type == ItemType.folder)
			{
				_Popup.Title = itm.shortenName;
				_Popup.setMenu(menu2);
			}
			else if (itm.type == ItemType.contact)
			{
				_Popup.Title = itm.shortenName;
				_Popup.setMenu(menu3);
			}
			else if (itm.type == ItemType.bookmark)
			{
				_Popup.Title = itm.shortenName;
				_Popup.setMenu(menu4);
			}
			Invalidate();
		}
		/// <summary>
		/// get count of missed calls
		/// </summary>
		private int getMissedCallCount()
		{
			return Microsoft.WindowsMobile.Status.SystemState.PhoneMissedCalls;
		}
		/// <summary>
		/// get count of unread sms
		/// </summary>
		private int getUnreadSmsCount()
		{
			int val = 0;
			Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\State\Messages\SMS\Unread");
			if (regKey != null)
			{
				if (regKey.GetValue("Count") != null)
				{
					val = (int)regKey.GetValue("Count");
				}
				regKey.Close();
			}
			regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\State\Messages\MMS\Unread");
			if (regKey != null)
			{
				if (regKey.GetValue("Count") != null)
				{
					val += (int)regKey.GetValue("Count");
				}
				regKey.Close();
			}

			return Math.Max(val, Microsoft.WindowsMobile.Status.SystemState.MessagingSmsUnread + Microsoft.WindowsMobile.Status.SystemState.MessagingMmsUnread);
		}

		/// <summary>
		/// get count of unread email
		/// </summary>
		private int getUnreadEmailCount()
		{

			int val = 0;
			Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\State\Messages\EmailClient\Unread");
			if (regKey != null)
			{
				if (regKey.GetValue("Count") != null)
				{
					val = (int)regKey.GetValue("Count");
				}
				regKey.Close();
			}

			return Math.Max(val, Microsoft.WindowsMobile.Status.SystemState.MessagingTotalEmailUnread);
		}

		/// <summary>
		/// get count of upcomming appointmetn
		/// </summary>
		private int getUpcommingAppointments()
		{
			int val = 0;
			byte[] oids = null;
			Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"System\State\Appointments\List");
			if (regKey != null)
			{
				if (regKey.GetValue("Count") != null)
				{
					val = (int)regKey.GetValue("Count");
				}
				if (regKey.GetValue("OIDs") != null)
				{
					oids = (byte[])regKey.GetValue("OIDs");
				}
				regKey.Close();
			}
			return val;
		}
		private void TmrDate_Tick(object sender, EventArgs e)
		{
			if (animating == AnimationType.afterRun && !isStandAlone)
			{
				startIconIn();
			}

			if (_InformationUpdated)
			{
				if (animating == AnimationType.none)
				{
					this.Invalidate();
				}
				_InformationUpdated = false;
			}

			_UpdateInformationThread = null;
			_UpdateInformationThread = new Thread(new ThreadStart(UpdateInformation));
			_UpdateInformationThread.Start();
		}

		public void UpdateInformation()
		{
			if (UpcommingAppointments != getUpcommingAppointments())
			{
				UpcommingAppointments = getUpcommingAppointments();
			}
			Thread.Sleep(10);
			if (UnreadMailCount != getUnreadEmailCount())
			{
				UnreadMailCount = getUnreadEmailCount();
			}
			Thread.Sleep(10);
			if (UnreadSmsCount != getUnreadSmsCount())
			{
				UnreadSmsCount = getUnreadSmsCount();
			}
			Thread.Sleep(10);
			if (MissedCallCount != getMissedCallCount())
			{
				MissedCallCount = getMissedCallCount();
			}
			Thread.Sleep(10);
			try
			{
				DateTime now = DateTime.Now;
				Configuration.TopItems itm = (Configuration.TopItems)Configuration.LeftTopItem;
				// OnPaint blits the header bitmaps on the UI thread: each is drawn holding its lock.
				lock (bmLeftText)
				switch (itm)
				{
					case Configuration.TopItems.Date:
						DrawItem(now.ToString("M-d (ddd)"), Side.Left, itm);
						break;
					case Configuration.TopItems.Time:
						DrawItem(now.ToString("tt hh:mm"), Side.Left, itm);
						break;
					case Configuration.TopItems.Time24:
						DrawItem(now.ToString("HH:mm"), Side.Left, itm);
						break;
					case Configuration.TopItems.DateTime:
						DrawItem(now.ToString("M-d (ddd)" + '\n' + "tt hh:mm"), Side.Left, itm);
						break;
					case Configuration.TopItems.DateTime24:
						DrawItem(now.ToString("M-d (ddd)" + '\n' + "HH:mm"), Side.Left, itm);
						break;
					case Configuration.TopItems.Battery:
						if (_charging)
						{
							DrawItem("충전중", Side.Left, itm);
						}
						else
						{
							DrawItem(API.PowerHelper.getBatteryPercent(), Side.Left, itm);
						}
						break;
					case Configuration.TopItems.DateTimeAnalog:
						DrawItem(now.ToString("hh:mm"), Side.Left, itm);
						break;
					default:
						DrawItem(string.Empty, Side.Left, itm);
						break;
				}
				Thread.Sleep(10);

				itm = (Configuration.TopItems)Configuration.RightTopItem;
				lock (bmRightText)
				switch (itm)
				{
					case Configuration.TopItems.Date:
						DrawItem(now.ToString("M-d (ddd)"), Side.Right, itm);
						break;
					case Configuration.TopItems.Time:
						DrawItem(now.ToString("tt hh:mm"), Side.Right, itm);
						break;
					case Configuration.TopItems.Time24:
						DrawItem(now.ToString("HH:mm"), Side.Right, itm);
						break;
					case Configuration.TopItems.DateTime:
						DrawItem(now.ToString("M-d (ddd)" + '\n' + "tt hh:mm"), Side.Right, itm);
						break;
					case Configuration.TopItems.DateTime24:
						DrawItem(now.ToString("M-d (ddd)" + '\n' + "HH:mm"), Side.Right, itm);
						break;
					case Configuration.TopItems.Battery:
						if (_charging)
						{
							DrawItem("충전중", Side.Right, itm);
						}
						else
						{
							DrawItem(API.PowerHelper.getBatteryPercent(), Side.Right, itm);
						}
						break;
					case Configuration.TopItems.DateTimeAnalog:
						DrawItem(now.ToString("hh:mm"), Side.Right, itm);
						break;
					default:
						DrawItem(string.Empty, Side.Right, itm);
						break;
				}
				Thread.Sleep(10);
			}
			catch (Exception exc)
			{

			}
			_InformationUpdated = true;
		}
		enum Side { Left = 0, Right = 1 }
		void DrawItem(string text, Side side, Configuration.TopItems topItem)
		{
			Bitmap bitmap = (side == Side.Left) ? bmLeftText : bmRightText;
			Graphics g = Graphics.FromImage(bitmap);
			if (Configuration.UseBackgroundImage)
				g.Clear(System.Drawing.Color.FromArgb(0, 0, 16));
			else
				g.Clear(System.Drawing.Color.Black);


			if (topItem == Configuration.TopItems.Battery)
			{
				int width = 48;
				int height = 22;
				SolidBrush sb = null;
				if (Configuration.UseBackgroundImage)
				{
					sb = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
					g.FillRectangle(sb, new Rectangle((bitmap.Width - width) / 2, (bitmap.Height - height) / 2, width, height));
					sb.Dispose();
				}
				float percentage = Single.Parse(API.PowerHelper.getBatteryPercent()) / 100;
				int rr = (int)(207 * (1 - percentage));
				int gg = (int)(177 * (percentage));
				int bb = (int)(255 * (0.5 - Math.Abs(0.5 - percentage)) * 2);

				sb = new System.Drawing.SolidBrush(Color.FromArgb(rr, gg, bb));
				float currentWidth = width * percentage;

				g.FillRectangle(sb, new Rectangle((bitmap.Width - width) / 2, (bitmap.Height - height) / 2, (int)currentWidth, height));
				sb.Dispose();

				ImageHelper.IImaging.IImagingFactory bmFactory;
				ImageHelper.IImaging.IImage bmFrame;
				ImageHelper.IImaging.ImageInfo bmInfo;
				IntPtr hdc;
				Rectangle bounds;
				bmFactory = ImageHelper.IImaging.CreateFactory();
				bmFactory.CreateImageFromFile(WorkingDirectory + "\\images\\battery.png", out bmFrame);
				bmFrame.GetImageInfo(out bmInfo);
				hdc = g.GetHdc();
				bounds = new Rectangle((bitmap.Width - (int)bmInfo.Width) / 2, (bitmap.Height - (int)bmInfo.Height) / 2, (bitmap.Width + (int)bmInfo.Width) / 2, (bitmap.Height + (int)bmInfo.Height) / 2);
				bmFrame.Draw(hdc, ref bounds, IntPtr.Zero);
				g.ReleaseHdc(hdc);
				Marshal.FinalReleaseComObject(bmFrame);
				Marshal.FinalReleaseComObject(bmFactory);
			}
			if (topItem == Configuration.TopItems.DateTimeAnalog)
			{
				Pen p = new Pen(Color.LightGray, 2.5f);
				string[] hourMinute = text.Split(':');
				float hour = Single.Parse(hourMinute[0]);
				float minute = Single.Parse(hourMinute[1]);
				int x = 50;
				int size = (bitmap.Height - 15);
				int centerX = x + size / 2;
				int centerY = bitmap.Height / 2;
				g.DrawEllipse(p, new Rectangle(x, centerY - size / 2, size, size));
				g.DrawLine(p, centerX, centerY,
					(int)(centerX + Math.Cos(minute / 60.0f * Math.PI * 2 - Math.PI / 2) * size * 0.5),
					(int)(centerY + Math.Sin(minute / 60.0f * Math.PI * 2 - Math.PI / 2f) * size * 0.5)
					);
				g.DrawLine(p, centerX, centerY,
					(int)(centerX + Math.Cos(((hour + minute / 60.0f) / 12.0f) * Math.PI * 2 - Math.PI / 2) * size * 0.3),
					(int)(centerY + Math.Sin(((hour + minute / 60.0f) / 12.0f) * Math.PI * 2 - Math.PI / 2) * size * 0.3)
					);
				p.Dispose();
				g.Dispose();
				return;
			}
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				Font fnt = fntClock;
				if (topItem == Configuration.TopItems.Time || topItem == Configuration.TopItems.Time24)
				{
					fnt = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 7.0f, FontStyle.Bold);
				}
				if (topItem == Configuration.TopItems.Battery)
				{
					fnt = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 6.0f, FontStyle.Regular);
				}

				SizeF sf = g.MeasureString(lines[i], fnt);
				if (Configuration.UseBackgroundImage)
				{
					g.DrawString(lines[i], fnt, brsBlack, (bitmap.Width - sf.Width) / 2 + 1, (bitmap.Height - sf.Height * lines.Length) / 2 + i * (sf.Height + 4) + 1);
					g.DrawString(lines[i], fnt, brsBlack, (bitmap.Width - sf.Width) / 2 - 1, (bitmap.Height - sf.Height * lines.Length) / 2 + i * (sf.Height + 4) + 1);
					g.DrawString(lines[i], fnt, brsBlack, (bitmap.Width - sf.Width) / 2 + 1, (bitmap.Height - sf.Height * lines.Length) / 2 + i * (sf.Height + 4) - 1);
					g.DrawString(lines[i], fnt, brsBlack, (bitmap.Width - sf.Width) / 2 - 1, (bitmap.Height - sf.Height * lines.Length) / 2 + i * (sf.Height + 4) - 1);
					g.DrawString(lines[i], fnt, brsWhite, (bitmap.Width - sf.Width) / 2, (bitmap.Height - sf.Height * lines.Length) / 2 + i * (sf.Height + 4));
				}
				else
					g.DrawString(lines[i], fnt, brsWhite, (bitmap.Width - sf.Width) / 2, (bitmap.Height - sf.Height * lines.Length) / 2 + i * (sf.Height + 4));
				switch (topItem)
				{
					case Configuration.TopItems.Battery:
					case Configuration.TopItems.Time:
					case Configuration.TopItems.Time24:
						fnt.Dispose();
						fnt = null;
						break;
				}
			}
			g.Dispose();
		}

		void initializeOnce()
		{
			// restore datafile
			string datafile = WorkingDirectory + "\\images\\named_icons\\named_icons.ck";
			if (File.Exists(datafile))
			{
				FileStream fs = null;
				FileStream fsout = null;
				try
				{
					fs = new FileStream(datafile, FileMode.Open);
					do
					{
						byte[] size = new byte[4];
						fs.Read(size, 0, 4);
						int sz = size[0] << 24 | size[1] << 16 | size[2] << 8 | size[3];
						byte[] bufnm = new byte[sz];
						fs.Read(bufnm, 0, bufnm.Length);

						string fnm = Encoding.UTF8.GetString(bufnm, 0, bufnm.Length);
						byte[] s = new byte[4];
						fs.Read(s, 0, 4);
						int ss = s[0] << 24 | s[1] << 16 | s[2] << 8 | s[3];
						byte[] buf = new byte[ss];
						fs.Read(buf, 0, buf.Length);
						fsout = File.Open(WorkingDirectory + "\\images\\named_icons\\" + fnm, FileMode.Create);
						fsout.Write(buf, 0, buf.Length);
						fsout.Flush();
						fsout.Close();
					}
					while (fs.Position < fs.Length);
					fs.Close();
					File.Delete(datafile);
				}
				catch (Exception e)
				{
					if (fsout != null)
						fsout.Close();
					if (fs != null)
						fs.Close();
					MessageBox.Show("데이터파일 복원중 에러가 발생했습니다\n" + e.Message);
				}
			}

			loadItems();
			this.Invalidate();
			setRegion(Configuration.PinnedLine);
			Initialized = true;
			this.Invalidate();

		}

		protected override void OnLoad(EventArgs e)
		{
			FormBorderStyle = FormBorderStyle.None;

			if (hWndNative != IntPtr.Zero)
			{
				Microsoft.WindowsCE.Forms.Message msg = new Microsoft.WindowsCE.Forms.Message();
				msg.HWnd = hWndNative;
				msg.Msg = 1234;
				msg.LParam = this.Handle;
				msg.WParam = (IntPtr)contentHeight;
				Microsoft.WindowsCE.Forms.MessageWindow.SendMessage(ref msg);
			}
			loadOptions();
			fntMain = new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif, 6.5f, System.Drawing.FontStyle.Regular);
			fntClock = new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif, 8.0f, System.Drawing.FontStyle.Regular);
			fntBig = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 120, System.Drawing.FontStyle.Bold);
			brsMain = new System.Drawing.SolidBrush(System.Drawing.Color.LightGray);
			brsWhite = new System.Drawing.SolidBrush(System.Drawing.Color.White);
			brsDGray = new System.Drawing.SolidBrush(System.Drawing.Color.DarkGray);
			brsOrange = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(244, 107, 12));
			brsLeftPane = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(70, 70, 50));
			brsBlack = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			penWhite = new System.Drawing.Pen(System.Drawing.Color.White, 2);
			ImageHelper.IImaging.IImagingFactory bmFactory;
			bmFactory = ImageHelper.IImaging.CreateFactory();
			bmFactory.CreateImageFromFile(WorkingDirectory + "\\images\\frameb.png", out bmFrame);
			bmFactory.CreateImageFromFile(WorkingDirectory + "\\images\\framem.png", out bmFrameMove);
			bmFactory.CreateImageFromFile(WorkingDirectory + "\\images\\framed.png", out bmFrameDelete);
			bmFactory.CreateImageFromFile(WorkingDirectory + "\\images\\cover.png", out bmCover);
			Marshal.FinalReleaseComObject(bmFactory);
			iaForColorkey = new System.Drawing.Imaging.ImageAttributes();
			iaForColorkey.SetColorKey(System.Drawing.Color.FromArgb(0, 0, 16), System.Drawing.Color.FromArgb(0, 0, 16));

			LightWeightComponent.LightWeightConfiguration.Activate(123);
			_imgBadgeSmall = new LightWeightComponent.LightWeightImage();
			_Popup = new PopupMenu();
			using (Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.badge_s.png"))
			{
				_imgBadgeSmall.getImageFromStream(st);
				_imgBadgeSmall.UseColorMask = true;
			}

			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.white_circle.png"))
			{
				bmWhiteCircle = new Bitmap(stream);
			}
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.gray_circle.png"))
			{
				bmGrayCircle = new Bitmap(stream);
			}
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.480x800.jpg"))
			using (Bitmap jpeg = new Bitmap(stream))
			{
				// Only a 32 bpp RGB bitmap locked in its own format hands out its own pixels, so the
				// Graphics drawing that OnPaint does while it is locked stays.
				bmVirtual = new Bitmap(jpeg.Width, jpeg.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
				using (Graphics g = Graphics.FromImage(bmVirtual)) g.DrawImage(jpeg, 0, 0);
			}
			hBmVirtual = bmVirtual.GetHbitmap();
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.gear.png"))
			{
				bmGear = new Bitmap(stream);
			}
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.105x48.jpg"))
			{

				bmLeftText = new Bitmap(stream);
				stream.Position = 0;
				bmRightText = new Bitmap(stream);
			}
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.90x90.jpg"))
			{
				bmRenderIcon = new Bitmap(stream);
			}
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.contact.ico"))
			{
				icoContact = new Icon(stream);
			}
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.bookmark.ico"))
			{
				icoBookmark = new Icon(stream);
			}
			bmPinnedBG = new Bitmap(WorkingDirectory + "/images/pattern01.png");
			if (Configuration.UseBackgroundImage)
			{
				loadWallpaper();
			}
			items = new ItemArray(maxItems, this);
			ItemsCheckedForDelete = new List<item>();
			setupTimers();
			OpenNETCF.WindowsCE.PowerManagement.PowerUp += new OpenNETCF.WindowsCE.DeviceNotification(this.UpdateInformation);
			base.OnLoad(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA)
			{
				if (!Configuration.UseArrowReturnKey)
					return;
				switch (e.KeyValue)
				{
					case 13:
						if (API.Window.GetActiveWindow() == this.Handle)
						{
							API.Window.SetForegroundWindow(API.Window.GetDesktopWindow());
							Thread.Sleep(100);
							API.Window.ShowWindow(this.Handle, 6);
						}
						else
						{
							API.Window.SetForegroundWindow(this.Handle);
							API.Window.ShowWindow(this.Handle, 1);
						}
						break;
                    case 37: // left
                        gotoPage(currentPage + 1);
                        break;
                    case 38: // up
                        gotoPage(0);
						break;
                    case 39: // right
						gotoPage(currentPage - 1);
						break;
					case 40: // down
						frmOptions fo = new frmOptions(this);
						try
						{
							fo.ShowDialog();
						}
						finally
						{
							fo.Dispose();
						}
						if (!NoQuit) EndApplication();
						break;
				}
				return;
			}
		}
		public bool NoQuit = true;
		protected override void OnClosing(CancelEventArgs e)
		{
			if (NoQuit) e.Cancel = true;
			if (API.Window.GetActiveWindow() != this.Handle) return;

			if (Configuration.DoubleEndKeyAction == 1)
			{
				long tick = Environment.TickCount;
				long elapsed = tick - LastCloseRequestTick;
				LastCloseRequestTick = tick;
				if (elapsed < 400)
				{
					LastCloseRequestTick = tick;
					using (frmOptions fo = new frmOptions(this))
					{
						fo.ShowDialog();
					}
					if (!NoQuit) EndApplication();
					return;
				}
			}
			if (Configuration.EndKeyAction != 0)
			{
				if (Configuration.EndKeyAction == 1)
				{
					gotoPage(0);
				}
				else if (Configuration.EndKeyAction == 2)
				{
					API.Window.SetForegroundWindow(API.Window.GetDesktopWindow());
					Thread.Sleep(100);
					API.Window.ShowWindow(this.Handle, 6);
				}
			}
			base.OnClosing(e);
		}
		protected override void OnClosed(EventArgs e)
		{
			fntBig.Dispose();
			fntMain.Dispose();
			fntClock.Dispose();
			brsMain.Dispose();
			brsWhite.Dispose();
			brsDGray.Dispose();
			brsOrange.Dispose();
			brsLeftPane.Dispose();
			brsBlack.Dispose();
			penWhite.Dispose();
			_imgBadgeSmall.Dispose();
			bmWhiteCircle.Dispose();
			bmGrayCircle.Dispose();
			GraphicsHelper.DeleteObject(hBmVirtual);
			bmVirtual.Dispose();
			bmRenderIcon.Dispose();
			bmGear.Dispose();
			bmLeftText.Dispose();
			bmRightText.Dispose();
			if (bmBackground != null)
				bmBackground.Dispose();
			bmPinnedBG.Dispose();
			icoContact.Dispose();
			icoBookmark.Dispose();
			deleteAllItems();
			LightWeightComponent.LightWeightConfiguration.Dispose();
			GC.WaitForPendingFinalizers();
			base.OnClosed(e);

		}

		protected override void OnGotFocus(EventArgs e)
		{
			if (animating != AnimationType.scroll)
				startIconIn();
		}

		protected override void OnActivated(EventArgs e)
		{
			if (animating != AnimationType.scroll)
				startIconIn();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			SpeedBlit.Helpers.SetTransparentBlit(false);
			if (Initialized == false)
			{
				try
				{
					drawLoading(e, "loading", "HyperTouch");
				}
				catch { }
				return;
			}
			if (_LastFPSTick == 0)
			{
				_LastFPSTick = Environment.TickCount;
			}
			else
			{
				long interval = Environment.TickCount - _LastFPSTick;
				_LastFPSTick += interval;
				_FPS = string.Format("fps : {0:0.00}", 1000.0 / interval);
			}
			Graphics v = Graphics.FromImage(bmVirtual);
			System.Drawing.Imaging.BitmapData pixDst = bmVirtual.LockBits(new Rectangle(0, 0, bmVirtual.Width, bmVirtual.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			if (Configuration.UseBackgroundImage)
			{
				v.DrawImage(bmBackground, (rightContentWidth - bmBackground.Width) / 2, -TopBitmapMargin);
			}
			else
			{
				v.Clear(System.Drawing.Color.Black);
			}
			if ((animating == AnimationType.afterRun))
			{
				bmVirtual.UnlockBits(pixDst);
				e.Graphics.DrawImage(bmVirtual, 0, 0);
				v.Dispose();
				return;
			}
			if (Configuration.UseBackgroundImage)
				SpeedBlit.Helpers.SetTransparentBlit(true);
			if (items.currentParent != null)
			{
				if ((animating == AnimationType.none) || (animating == AnimationType.scroll))
					v.DrawLine(penWhite, 0, RenderingTop + InformationAreaHeight, rightContentWidth, RenderingTop + InformationAreaHeight);
			}
			if ((animating == AnimationType.none) || (animating == AnimationType.scroll))
			{
				lock (bmLeftText) SpeedBlit.Helpers.Blit(pixDst, bmLeftText, 15, RenderingTop + (InformationAreaHeight - bmLeftText.Height) / 2);
				lock (bmRightText) SpeedBlit.Helpers.Blit(pixDst, bmRightText, rightContentWidth - 105 - 15, RenderingTop + (InformationAreaHeight - bmRightText.Height) / 2);
				int currentLocation = 0;
				if (items.currentParent != null)
				{
					currentLocation += 15;
					SizeF sf = v.MeasureString(items.currentParent.shortenName + " 닫기▼", fntClock);
					v.DrawString(items.currentParent.shortenName + " 닫기▼", fntClock, brsBlack, (rightContentWidth - sf.Width) / 2, RenderingTop + 20);
					v.DrawString(items.currentParent.shortenName + " 닫기▼", fntClock, brsWhite, (rightContentWidth - sf.Width) / 2 - 1, RenderingTop + 19);
				}
				int lp = getLastPage();
				int iconWidth = 25;
				if ((lp * iconWidth) > PageIconWidth) iconWidth = PageIconWidth / lp;
				for (int i = 0; i <= lp; i++)
				{
					if (i == currentPage)
					{
						SpeedBlit.Helpers.Blit(pixDst, bmWhiteCircle, ((rightContentWidth - (lp * iconWidth)) / 2) + (i * iconWidth) - (bmWhiteCircle.Width / 2), RenderingTop + ((InformationAreaHeight - bmWhiteCircle.Height) / 2) + currentLocation);
					}
					else
					{
						SpeedBlit.Helpers.Blit(pixDst, bmGrayCircle, ((rightContentWidth - (lp * iconWidth)) / 2) + (i * iconWidth) - (bmGrayCircle.Width / 2), RenderingTop + ((InformationAreaHeight - bmGrayCircle.Height) / 2) + currentLocation);
					}
				}
			}
			if (animating != AnimationType.showContextMenuOnly)
			{
				for (int i = 0; i < items.currentLevelCount; i++)
				{
					item itm = items.getDirect(i);
					if (itm != null)
					{
						if ((items.currentParent != null) || (itm.index >= PPC))
						{
							int drawX = (getPgFromProgramIndex(itm.index) - currentPage) * rightContentWidth;
							drawX += ((getIxFromProgramIndex(itm.index) % itemDimensionX) * iconIntervalX) + leftMargin + rightContentDrawingOffsetX;
							drawX += iconOffset;

							int drawY = (getIxFromProgramIndex(itm.index) / itemDimensionX) * iconIntervalY;
							drawY += RenderingTop + InformationAreaHeight + topMargin;

							if (drawX > rightContentDrawingOffsetX - 100 && drawX < rightContentDrawingOffsetX + rightContentWidth && itm.name != "" && itm.bmIcon != null)
							{
								drawIcon(itm, i, drawX, drawY, v, pixDst, true);
							}
						}
					}
				}
				if (Configuration.PinnedLine != 0)
				{
					if (e.ClipRectangle.Height != RenderingHeight)
					{
						drawPinnedArea(v, pixDst);
					}
				}
			}
			SpeedBlit.Helpers.SetTransparentBlit(false);
			if (ItemCheckedForMove != null)
			{
				v.FillRectangle(brsWhite, new Rectangle(0, RenderingTop + InformationAreaHeight - 2, rightContentWidth, 34));
				v.FillRectangle(brsBlack, new Rectangle(0, RenderingTop + InformationAreaHeight, rightContentWidth, 30));
				v.DrawString("이동하려는 빈곳이나 바꾸려는 항목을 클릭하세요", fntClock, brsWhite, 20, RenderingTop + InformationAreaHeight + 3);
			}
			else if (ItemsCheckedForDelete.Count > 0)
			{
				v.FillRectangle(brsWhite, new Rectangle(0, RenderingTop + InformationAreaHeight - 2, rightContentWidth, 34));
				v.FillRectangle(brsBlack, new Rectangle(0, RenderingTop + InformationAreaHeight, rightContentWidth, 30));
				v.DrawString("추가 삭제항목들을 클릭후 다시 길게 클릭하세요", fntClock, brsWhite, 28, RenderingTop + InformationAreaHeight + 3);
			}
			else if (PageExpandCounter == 3)
			{
				v.FillRectangle(brsWhite, new Rectangle(0, RenderingTop + InformationAreaHeight - 2, rightContentWidth, 34));
				v.FillRectangle(brsBlack, new Rectangle(0, RenderingTop + InformationAreaHeight, rightContentWidth, 30));
				v.DrawString("항목을 추가하거나 마지막 페이지로 돌아가세요", fntClock, brsWhite, 28, RenderingTop + InformationAreaHeight + 3);
			}
			if (animating == AnimationType.showContextMenu || animating == AnimationType.showContextMenuOnly)
			{
				_Popup.showPopup(v, pixDst);
			}
			bmVirtual.UnlockBits(pixDst);
			e.Graphics.DrawImage(bmVirtual, 0, 0);

			v.Dispose();
		}

		/// <summary>
		/// 로딩스크린
		/// </summary>
		public void drawLoading(PaintEventArgs e, string str1, string str2)
		{
			if (_ScreenCleared == false)
			{
				e.Graphics.Clear(System.Drawing.Color.Black);
				_ScreenCleared = true;
				Font f = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
				SizeF p = e.Graphics.MeasureString(str1, f);
				e.Graphics.DrawString(str1, f, brsWhite, 240 - p.Width / 2, 300);
				f.Dispose();
				f = new Font(FontFamily.GenericSansSerif, 11, FontStyle.Bold);
				p = e.Graphics.MeasureString(str2, f);
				e.Graphics.DrawString(str2, f, brsWhite, 240 - p.Width / 2, 350 - p.Height / 2);
				f.Dispose();
				f = null;
				return;
			}
			Point[] points = new Point[4];
			if (_UseWhite)
			{
				// draw outer glow
				points[0] = new Point((int)(240 + Math.Cos(_LoadingRadian) * 100), (int)(350 + Math.Sin(_LoadingRadian) * 100));
				points[1] = new Point((int)(240 + Math.Cos(_LoadingRadian + Math.PI / 15) * 100), (int)(350 + Math.Sin(_LoadingRadian + Math.PI / 15) * 100));
				points[2] = new Point((int)(240 + Math.Cos(_LoadingRadian + Math.PI / 15) * 120), (int)(350 + Math.Sin(_LoadingRadian + Math.PI / 15) * 120));
				points[3] = new Point((int)(240 + Math.Cos(_LoadingRadian) * 120), (int)(350 + Math.Sin(_LoadingRadian) * 120));
				e.Graphics.FillPolygon(brsWhite, points);
			}
			else
			{
				// minus outer glow
				points[0] = new Point((int)(240 + Math.Cos(_LoadingRadian - 0.01) * 99), (int)(350 + Math.Sin(_LoadingRadian - 0.01) * 99));
				points[1] = new Point((int)(240 + Math.Cos(_LoadingRadian + 0.01 + Math.PI / 15) * 99), (int)(350 + Math.Sin(_LoadingRadian + 0.01 + Math.PI / 15) * 99));
				points[2] = new Point((int)(240 + Math.Cos(_LoadingRadian + 0.01 + Math.PI / 15) * 121), (int)(350 + Math.Sin(_LoadingRadian + 0.01 + Math.PI / 15) * 121));
				points[3] = new Point((int)(240 + Math.Cos(_LoadingRadian - 0.01) * 121), (int)(350 + Math.Sin(_LoadingRadian - 0.01) * 121));
				e.Graphics.FillPolygon(brsBlack, points);
			}
			_LoadingRadian += 0.241660973353061;
			if (_LoadingRadian >= 6.573745796940266)
			{
				_LoadingRadian = 0.50;
				_UseWhite = !_UseWhite;
			}
		}
		private void HyperTouchMain_OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			try
			{
				Help.ShowHelp(this, "mainhelp.htm#help_contents");
			}
			catch
			{
			}
			finally
			{
				hlpevent.Handled = true;
			}
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Rectangle bounds = new Rectangle();
			API.Window.GetWindowRect(this.Handle, ref bounds);
			TopBitmapMargin = bounds.Top;
			IntPtr taskbar = API.Window.FindWindow("HHTaskBar", "");
			API.Window.GetWindowRect(taskbar, ref bounds);
			TopBitmapMargin -= bounds.Height;
		}
		API.PowerHelper.PowerManager pwrMngr;
		bool _charging;
		private void InitializePowerManager()
		{
			pwrMngr = new API.PowerHelper.PowerManager();

			pwrMngr.PowerNotify += new EventHandler(OnPowerNotify);
			pwrMngr.EnableNotifications();

			StringBuilder sb = new StringBuilder(20);
			API.PowerHelper.PowerManager.SystemPowerStates state;
			pwrMngr.GetSystemPowerState(sb, out state);
		}
		private void OnPowerNotify(object sender, EventArgs e)
		{

			API.PowerHelper.PowerManager.PowerInfo pwrInfo = pwrMngr.GetNextPowerInfo();

			this.UpdateInformation();
			if (pwrInfo.Message == API.PowerHelper.PowerManager.MessageTypes.Status)
			{
				if (pwrInfo.ACLineStatus == API.PowerHelper.PowerManager.ACLineStatus.OnLine)
				{
					_charging = true;
				}
				else
				{
					_charging = false;
				}
			}
		}

		public void setRegion(int value)
		{
			int targetY;
			itemDimensionY = Configuration.itemDimensionYLimit - Math.Abs(value);


			if (isStandAlone)
			{
				Configuration.itemDimensionYLimit = 5;
				itemDimensionY = Configuration.itemDimensionYLimit - Math.Abs(value);
				contentHeight = PhysicalHeight;
				targetY = 15;
				InformationAreaHeight = 75;
			}
			else
			{
				if (value != 0)
				{
					InformationAreaHeight = 65 + Configuration.TopMargin;
					contentHeight = InformationAreaHeight + (Configuration.itemDimensionYLimit * iconIntervalY) + Configuration.BottomMargin;
				}
				else
				{
					InformationAreaHeight = 65 + Configuration.TopMargin;
					contentHeight = InformationAreaHeight + (Configuration.itemDimensionYLimit * iconIntervalY) + Configuration.BottomMargin;
				}
				targetY = 0;
			}
			if (value == 0)
			{
				RenderingTop = 0;
				RenderingHeight = contentHeight;
				PPC = 0;
			}
			else if (Math.Sign(value) == 1)
			{
				RenderingTop = iconIntervalY * Math.Abs(value);
				RenderingHeight = contentHeight - RenderingTop;
				PPC = value * itemDimensionX;
			}
			else if (Math.Sign(value) == -1)
			{
				RenderingHeight = InformationAreaHeight + itemDimensionY * iconIntervalY + targetY;
				RenderingTop = 0;
				PPC = -value * itemDimensionX;
			}
			setupAllItemXY();
			if (currentPage > getLastPage())
			{
				gotoPage(getLastPage());
			}
			if (hWndNative != IntPtr.Zero)
			{
				Microsoft.WindowsCE.Forms.Message msg = new Microsoft.WindowsCE.Forms.Message();
				msg.HWnd = hWndNative;
				msg.Msg = 1234;
				msg.LParam = this.Handle;
				msg.WParam = (IntPtr)contentHeight;
				Microsoft.WindowsCE.Forms.MessageWindow.SendMessage(ref msg);
			}
		}
		private void loadOptions()
		{
			string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			XmlDocument xdoc = new XmlDocument();
			try
			{
				XmlReader xReader = XmlReader.Create(dir + "\\options.xml");
				xdoc.Load(xReader);
				xReader.Close();

				XmlElement root = xdoc.DocumentElement;
				XmlNode currentApps = root.FirstChild;
				for (int i = 0; i < root.ChildNodes.Count; i++)
				{
					if (currentApps.Name == "PinnedLine") Configuration.PinnedLine = int.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "ItemConfigurationXML") { }
					if (currentApps.Name == "itemDimensionYLimit") Configuration.itemDimensionYLimit = int.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "InformationAreaHeight") Configuration.TopMargin = int.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "BottomMargin") Configuration.BottomMargin = int.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "UsePhysics") Configuration.UsePhysics = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "UseFeedback") Configuration.UseFeedback = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "EndKeyAction") Configuration.EndKeyAction = int.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "DoubleEndKeyAction") Configuration.DoubleEndKeyAction = int.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "UseArrowReturnKey") Configuration.UseArrowReturnKey = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "LeftTopItem") Configuration.LeftTopItem = int.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "RightTopItem") Configuration.RightTopItem = int.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "DrawDefaultItemFrame") Configuration.DrawDefaultItemFrame = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "DrawDefaultItemCover") Configuration.DrawDefaultItemCover = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
					if (currentApps.Name == "TurnOnWifiAtStartup")
					{
						Configuration.TurnOnWifiAtStartup = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
						if (Configuration.TurnOnWifiAtStartup)
							if (!RadioDeviceHelper.IsOn(OpenNETCF.WindowsMobile.RadioType.WiFi))
								RadioDeviceHelper.SetStatus(OpenNETCF.WindowsMobile.RadioType.WiFi, true);
					}
					if (currentApps.Name == "TurnOnBluetoothAtStartup")
					{
						Configuration.TurnOnBluetoothAtStartup = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
						if (Configuration.TurnOnBluetoothAtStartup)
							if (!RadioDeviceHelper.IsOn(OpenNETCF.WindowsMobile.RadioType.Bluetooth))
								RadioDeviceHelper.SetStatus(OpenNETCF.WindowsMobile.RadioType.Bluetooth, true);
					}
					if (currentApps.Name == "ActivateWhenCloseRequest") Configuration.ActivateWhenCloseRequest = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);

					if (currentApps.Name == "UseBackgroundImage")
					{
						Configuration.UseBackgroundImage = bool.Parse(currentApps.Attributes.GetNamedItem("Value").Value);
						Configuration.BackgroundImage = currentApps.Attributes.GetNamedItem("Image").Value;
					}
					currentApps = currentApps.NextSibling;
				}
			}
			catch (Exception e)
			{
			}
		}

		public void saveOptions()
		{
			string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			XmlDocument xdoc = new XmlDocument();
			try
			{
				XmlElement root = xdoc.CreateElement("Options");
				xdoc.AppendChild(root);

				XmlElement currentApps = xdoc.CreateElement("ItemConfigurationXML");
				currentApps.SetAttribute("Value", ItemConfigurationXML);
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("PinnedLine");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.PinnedLine));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("itemDimensionYLimit");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.itemDimensionYLimit));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("InformationAreaHeight");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.TopMargin));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("BottomMargin");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.BottomMargin));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("UsePhysics");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.UsePhysics));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("UseFeedback");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.UseFeedback));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("EndKeyAction");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.EndKeyAction));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("DoubleEndKeyAction");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.DoubleEndKeyAction));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("UseArrowReturnKey");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.UseArrowReturnKey));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("LeftTopItem");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.LeftTopItem));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("RightTopItem");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.RightTopItem));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("DrawDefaultItemFrame");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.DrawDefaultItemFrame));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("DrawDefaultItemCover");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.DrawDefaultItemCover));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("TurnOnWifiAtStartup");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.TurnOnWifiAtStartup));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("TurnOnBluetoothAtStartup");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.TurnOnBluetoothAtStartup));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("ActivateWhenCloseRequest");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.ActivateWhenCloseRequest));
				root.AppendChild(currentApps);

				currentApps = xdoc.CreateElement("UseBackgroundImage");
				currentApps.SetAttribute("Value", string.Format("{0}", Configuration.UseBackgroundImage));
				currentApps.SetAttribute("Image", Configuration.BackgroundImage);
				root.AppendChild(currentApps);

				XmlWriter xw = XmlWriter.Create(dir + "\\options.xml");
				xdoc.WriteContentTo(xw);
				xw.Flush();
				xw.Close();

			}
			catch (Exception e)
			{
				MessageBox.Show("옵션 저장중 오류가 발생했습니다. 스토리지에 충분한 공간이 있는지, 혹은 쓰기금지 파일이 있는지 확인해주시기 바랍니다.");
			}
		}

	}
}
