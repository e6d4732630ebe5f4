/*
 * Keeps the launcher's item grid in step with an XML configuration file stored beside the
 * executing assembly. At startup `loadItems` rebuilds items from that file. If the file is missing
 * or unreadable, `makeItems` fills the grid from the working directory and the Start Menu and
 * writes a new file. `setupItemAt` is the single place that creates an item and renders its icon
 * and label. `syncConfig` writes the tree back after each change. Folder nesting works by
 * temporarily swapping `items.currentParent`, so code that changes it must restore it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace HyperTouch
{
    partial class HyperTouchMain : Form
    {
		/// <summary>
		/// Walks `app` and each following sibling, placing them at consecutive slots of the current
		/// parent level, and descends into child elements with the new item as parent. A node
		/// lacking `DisplayName`, `FullName`, `Path` or `Removable` throws on `.Value`, sets
		/// `Error` and is skipped without advancing the slot.
		/// </summary>
		public void loadItemsRecursive(XmlNode app, ref bool Error)
		{
			// Restarts at 0 for every nested call, so each folder's children fill their own slots
			// from the first position.
			int programIndex = 0;
			do
			{
				try
				{
					int pg = getPgFromProgramIndex(programIndex);
					int ix = getIxFromProgramIndex(programIndex);
					XmlNode typeNode = app.Attributes.GetNamedItem("Type");
					XmlNode imageNode = app.Attributes.GetNamedItem("Image");
					XmlNode rgbNode = app.Attributes.GetNamedItem("RGB");
					// Missing `Type`, `Image` and `RGB` fall back to "0", "" and "50:50:50"; only
					// a `Removable` of exactly "1" makes the item removable.
					item itm = setupItemAt(typeNode == null ? "0" : typeNode.Value.Trim(),
						// DisplayName...
						app.Attributes.GetNamedItem("DisplayName").Value.Trim(),
						// FullName...
						app.Attributes.GetNamedItem("FullName").Value.Trim(),
						// path...
						app.Attributes.GetNamedItem("Path").Value.Trim(),
						// image...
						 imageNode == null ? "" : imageNode.Value.Trim(),
						// rgb...
						 rgbNode == null ? "50:50:50" : rgbNode.Value.Trim(),
						pg, ix,
						app.Attributes.GetNamedItem("Removable").Value.Trim() == "1",
						items.currentParent
					);
					// Advanced even when `setupItemAt` returned null for an empty `DisplayName`.
					// The empty placeholders that `syncConfigRecursive` writes therefore keep
					// later items in their saved positions.
					programIndex++;
					if (app.ChildNodes.Count > 0)
					{
                        if (itm.type != ItemType.folder)
                            MessageBox.Show("폴더타입이 아닌데 하위 노드가 있습니다");
                        // The parent is swapped so that children created by the recursive call
                        // attach to this folder, and it is restored afterwards for the remaining
                        // siblings.
                        item bkupParent = items.currentParent;
                        items.currentParent = itm;
						XmlNode newAppSibling = app.FirstChild;
						loadItemsRecursive(newAppSibling, ref Error);
						items.currentParent = bkupParent;
					}
				}
				catch (Exception e)
				{
					// The failure is only flagged; loading goes on with the next sibling, and
					// `loadItems` reports partial loss once at the end.
					Error = true;
				}
				finally
				{
					// Repainting and pumping messages after every node lets the grid fill in
					// visibly during a long load.
					app = app.NextSibling;
					this.Invalidate();
					Application.DoEvents();
				}
			}
			while (app != null);
		}
		/// <summary>
		/// Loads items from the configuration file. Whenever the file is absent or loading throws,
		/// it discards any partly loaded items and rebuilds the default set instead.
		/// </summary>
		public void loadItems()
		{
			string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			XmlDocument xdoc = new XmlDocument();
			bool success = false;
			XmlReader xReader = null;

			bool Error = false;
			FileInfo f = new FileInfo(dir + "\\" + ItemConfigurationXML);
			if (f.Exists)
			{
				try
				{
					xReader = XmlReader.Create(dir + "\\" + ItemConfigurationXML);
					xdoc.Load(xReader);
					xReader.Close();
					xReader = null;
					XmlElement root = xdoc.DocumentElement;
					XmlNode app = root.FirstChild;

					// `clearCheck` runs after loading so that `ProgramCount` follows the highest
					// slot actually filled at the current level.
					loadItemsRecursive(app, ref Error);
                    clearCheck();
					success = true;
					// Items that failed individually do not trigger a rebuild; the successfully
					// loaded ones are kept.
					if (Error)
					{
                        MessageBox.Show("일부 항목이 로드되지 않았습니다.\n진단을 위해 config.xml 파일을 백업해 두십시오.");
					}

				}
				catch (Exception e)
				{
					MessageBox.Show("항목 구성 파일을 읽어 오는 중 오류가 발견되었습니다. 손상된 구성파일을 제거하고, 항목을 초기화 합니다.");
				}
			}

			// The reader is closed here only if an exception left it open before its own `Close`.
			if (!success)
			{
				deleteAllItems();
				xdoc.RemoveAll();
				if (xReader != null)
					xReader.Close();
				makeItems();
			}
		}

		/// <summary>
		/// Depth-first scan: subdirectories are explored before the files of `current`, and each
		/// qualifying file is appended as a new item through `setupItem`.
		/// </summary>
		private void exploreDirectory(DirectoryInfo current)
		{
            if (current == null)
            {
                MessageBox.Show("시작메뉴 폴더의 위치가 올바르지 않습니다");
                return;
            }
            // Remembers the last subdirectory entered so that the error message can name it.
            // Nested calls catch their own errors, so this catch mostly sees a failure listing
            // `current` itself, and it then skips that directory's files.
            DirectoryInfo dlatest = null;
			try
			{
				DirectoryInfo[] dirs = current.GetDirectories();
				foreach (DirectoryInfo d in dirs)
				{
					dlatest = d;
					DirectoryInfo ddi = new DirectoryInfo(d.FullName);
					exploreDirectory(ddi);
				}
			}
			catch (Exception e)
			{
				string name;
				if (dlatest != null)
				{
					name = dlatest.Name + "(" + dlatest.FullName + ")";
				}
				else
				{
					name = "null";
				}
				MessageBox.Show(name + " 디렉토리 탐색 도중 오류가 발생했습니다.\n" + e.Message);
				return;
			}

            FileInfo flatest = null;
            try
			{
				FileInfo[] files = current.GetFiles();
				foreach (FileInfo file in files)
				{
					// Only `.lnk` and `.exe` files, compared case-insensitively, and only
					// non-hidden ones become items.
					if (file.Extension.ToLower() != ".lnk" && file.Extension.ToLower() != ".exe") continue;
					if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) continue;
                    flatest = file;
					// Executables keep their full path wrapped in quotes. This quoted form is what
					// `setupItemAt` matches for badges and what the self-exclusion check below
					// compares against.
					string execPath = "\"" + file.FullName + "\"";
					if (file.Extension.ToLower() == ".lnk")
					{
						// A shortcut whose target cannot be resolved is skipped rather than added.
						StringBuilder linkPath = new StringBuilder(file.FullName);
						StringBuilder link = Welritro.ShortcutHelper.GetExeFilePath(linkPath);
						if (link == null) continue;
						execPath = link.ToString();
					}

					// 하이퍼터치 자신은 제외.
                    if (execPath.ToLower() == "\"" + Path.Combine(WorkingDirectory, "hypertouch.exe").ToLower() + "\"")
                        continue;

					string displayName = IconHelper.Utils.GetDisplayName(file.FullName);
					// Appended as type 0 with rgb "0". That rgb has no ':' parts, so
					// `MakeStateIcon` fails to parse it and falls back to the 50,50,50 background.
					setupItem(string.Format("{0}", 0), displayName, file.FullName, execPath, "", "0", "1");
				}
			}
			catch (Exception e)
			{
				string name, name2;
				if (dlatest != null)
				{
					name = dlatest.Name + "(" + dlatest.FullName + ")";
				}
				else
				{
					name = "null";
				}
				if (flatest != null)
				{
					name2 = flatest.Name + "(" + flatest.FullName + ")";
				}
				else
				{
					name2 = "null";
				}
				// One try covers the whole file loop, so a single failing file stops the rest of
				// this directory. The folder name shown is the last subdirectory visited, not
				// `current`.
				MessageBox.Show(name + " 폴더 " + name2 + " 파일 탐색 도중 오류가 발생했습니다.\n" + e.Message);
			}
		}

		/// <summary>
		/// Builds the default set in a fixed order: the Options item takes the first appended slot,
		/// then working-directory programs, then Start Menu programs. It then saves everything.
		/// Appends stop silently once `maxItems` is reached.
		/// </summary>
		public void makeItems()
		{
			setupItem("3", "Options", "hypertouch", "1", "", "0", "1");
            exploreDirectory(new DirectoryInfo(WorkingDirectory));
            exploreDirectory(new DirectoryInfo(StartMenuDirectory));
			syncConfig();
		}

		private void deleteItemAtInternal(int index, bool forced)
		{
			items.remove(index, true, forced);
		}
		/// <summary>
		/// Disposes every slot up to `items.count`, empties the collection and resets the parent to
		/// the root level.
		/// </summary>
		public void deleteAllItems()
		{
			for (int i = 0; i < items.count; i++)
			{
				items.disposeItemDirect(i, false);
			}
			items.clear();
			items.popAll();
            items.currentParent = null;
            clearCheck();
			// Set after `clearCheck`, which would otherwise leave it at `items.max + 1`, so
			// appends restart at slot 0.
			ProgramCount = 0;
			// Only waits for finalizers already queued; it does not itself start a collection.
			GC.WaitForPendingFinalizers();
            this.Invalidate();
		}
		/// <summary>
		/// Besides removing the item, resets all selections and persists the new layout right away.
		/// </summary>
		private void deleteItemAt(int index, bool forced)
		{
			deleteItemAtInternal(index, forced);
            clearCheck();
			syncConfig();
			GC.WaitForPendingFinalizers();
			this.Invalidate();
		}

		private void trashItem()
		{
		}

		private void exchangeItem()
		{
		}

		/// <summary>
		/// Throws for indexes at or beyond `maxItems`, then creates the slot and gives the item its
		/// screen position.
		/// </summary>
		private item createItemAt(int index)
		{
			if (index >= maxItems)
				throw new Exception("범위 초과");
			items.create(index);
			item itm = items.get(index);
			setupItemXY(ref itm, index);
			return itm;
		}

		/// <summary>
		/// Writes one `App` element for every slot from 0 through `items.max` at the current level,
		/// including empty ones. For folders it switches to the folder's level and nests the
		/// children's elements inside the folder's own element.
		/// </summary>
		private void syncConfigRecursive(XmlElement apps, XmlDocument xdoc)
		{
			for (int i = 0; i <= items.max; i++)
			{
				item itm = items.get(i);
				XmlElement currentApps = xdoc.CreateElement("App");
				// Empty slots are written with an empty `DisplayName`, so on reload they are
				// skipped but still use up a position.
				if (itm == null)
				{
					currentApps.SetAttribute("Type", "");
					currentApps.SetAttribute("DisplayName", "");
					currentApps.SetAttribute("FullName", "");
					currentApps.SetAttribute("Path", "");
					currentApps.SetAttribute("Image", "");
					currentApps.SetAttribute("RGB", "0");
					currentApps.SetAttribute("Enabled", "1");
					currentApps.SetAttribute("Removable", "1");
				}
				else
				{
                    currentApps.SetAttribute("Type", string.Format("{0}", (int)itm.type));
					currentApps.SetAttribute("DisplayName", itm.name);
					currentApps.SetAttribute("FullName", itm.fullname);
					currentApps.SetAttribute("Path", itm.path);
                    currentApps.SetAttribute("Image", itm.image);
					currentApps.SetAttribute("Enabled", "1");
					currentApps.SetAttribute("RGB", string.Format("{0}", itm.rgb));
					currentApps.SetAttribute("Removable", (itm.removable ? "1" : "0"));
					// `Index` is written, but `loadItemsRecursive` never reads it; reload
					// positions come only from element order.
					currentApps.SetAttribute("Index", string.Format("{0}", itm.index));
                    if (itm.type == ItemType.folder)
                    {
						// After each parent switch, `sync` is called before reading `items.max`
						// and `items.get`, so the loop enumerates the chosen level. The parent and
						// `sync` are restored before the next sibling.
						item parentHolder = items.currentParent;
						items.currentParent = itm;
						items.sync();
                        syncConfigRecursive(currentApps, xdoc);
                        items.currentParent = parentHolder;
						items.sync();
                    }
				}
				apps.AppendChild(currentApps);
			}
		}
		/// <summary>
		/// Always saves from the root level whatever level is currently shown, and restores the
		/// shown level afterwards even if building or writing failed.
		/// </summary>
		public void syncConfig()
		{
            item bakParent = items.currentParent;
            items.currentParent = null;
            items.sync();
			try
			{
				XmlDocument xdoc = new XmlDocument();
				XmlElement root = xdoc.CreateElement("Apps");
				xdoc.AppendChild(root);
				syncConfigRecursive(root, xdoc);
				string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				try
				{
					XmlWriter xw = XmlWriter.Create(dir + "\\" + ItemConfigurationXML);
					xdoc.Save(xw);
					xw.Flush();
					xw.Close();
				}
				catch (Exception e)
				{
					MessageBox.Show(ItemConfigurationXML + " 파일을 저장하는 중 오류가 발생했습니다" + e.Message);
				}

			}
			catch (Exception e)
			{
				MessageBox.Show("구성 파일을 저장하는 중 오류가 발생했습니다" + e.Message);
			}
            items.currentParent = bakParent;
            items.sync();
		}

		/// <summary>
		/// Returns every pool item to normal status, redrawing only those whose status changed, and
		/// drops both the move and delete selections.
		/// </summary>
		public void clearCheck()
		{
			for (int i = 0; i < items.count; i++)
			{
				item f = items.getFromPool(i);
				if ((f != null) && (f.status != ItemStatus.normal))
				{
					f.status = ItemStatus.normal;
					MakeStateIcon(f);
				}
			}
			ItemCheckedForMove = null;
            ItemsCheckedForDelete.Clear();
			items.sync();
            // The next `setupItem` appends just after the highest slot; for example, an
            // `items.max` of 7 gives `ProgramCount` 8.
            ProgramCount = items.max + 1;
		}
		/// <summary>
		/// `clearCheck` follows compaction so that `ProgramCount` reflects the new highest slot.
		/// </summary>
		public void compactItem()
		{
			items.compact();
			clearCheck();
		}

		/// <summary>
		/// Composes the item's 90x90 icon in the shared scratch bitmap `bmRenderIcon` and copies
		/// the result back into `i.bmIcon`. Layers are applied in order: background color, then the
		/// custom image, the registry icon or the type default, then the status tint and the
		/// optional cover.
		/// </summary>
		public void MakeStateIcon(item i)
		{
			Rectangle imageDest = new Rectangle(0, 0, 90, 90);
			Graphics g = Graphics.FromImage(i.bmIcon);
			Color bgColor = Color.FromArgb(50, 50, 50);
			if (i.rgb != null)
			{
				try
				{
					// `rgb` is expected as "r:g:b". Any parse failure, such as "0" having only one
					// part, is swallowed and keeps the 50,50,50 default.
					string[] ss = i.rgb.Split(':');
					bgColor = Color.FromArgb(int.Parse(ss[0]), int.Parse(ss[1]), int.Parse(ss[2]));
				}
				catch (Exception e)
				{
				}
			}
			g.Clear(bgColor);
			g.Dispose();
			g = Graphics.FromImage(bmRenderIcon);
			IntPtr hdc = g.GetHdc();
			g.Clear(System.Drawing.Color.FromArgb(0, 0, 16));
			// Seeds the scratch bitmap with the colored background just painted into `i.bmIcon`.
			SpeedBlit.Helpers.RoundBlit(bmRenderIcon, i.bmIcon, 0, 0);

			bool renderCustomImage = false;
			if (i.image.Length > 0)
			{
                // GDI+ refuses Graphics drawing while the DC is out, so it is given back meanwhile.
                g.ReleaseHdc(hdc);
                try
                {
                    // Draws the central 90x90 crop of the image. A 120x100 image, for instance, is
                    // sampled from (15,5). On any load failure `renderCustomImage` stays false and
                    // the later fallbacks apply.
                    using (Bitmap bm = new Bitmap(i.image.Replace('\\', '/')))
                        g.DrawImage(bm, 0, 0, new Rectangle((bm.Width - 90) / 2, (bm.Height - 90) / 2, 90, 90), GraphicsUnit.Pixel);
                    renderCustomImage = true;
                }
                catch (Exception e)
                {
                }
                hdc = g.GetHdc();
			}

			bool renderedFlag = false;
			// Applies only without a custom image and only when `fullname` is longer than the
			// Start Menu path plus a fixed subfolder name.
			if (i.fullname.Length > (StartMenuDirectory + @"\프로그램").Length && !renderCustomImage)
			{
				// The remainder, for example "\Games\X.lnk", is appended to the registry path
				// under `Security\Shell\StartInfo\Start` to look up an `Icon` file.
				string programText = i.fullname.Substring((StartMenuDirectory + @"\프로그램").Length);
				Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Security\Shell\StartInfo\Start" + programText);
				if (rk != null)
				{
					string sz = (string)rk.GetValue("Icon");
					rk.Close();
					if (sz != null)
					{
						try
						{
							ImageHelper.IImaging.IImagingFactory imgFactory = ImageHelper.IImaging.CreateFactory();
							imgFactory.CreateImageFromFile(sz, out i.PngIcon);
							Marshal.FinalReleaseComObject(imgFactory);
							// Set before the null check, so a successful call that yields no image
							// still suppresses the type-based fallback.
							renderedFlag = true;
							if (i.PngIcon != null)
							{
								Rectangle iconRect = new Rectangle(0, 0, 90, 90);
								i.PngIcon.Draw(hdc, ref iconRect, IntPtr.Zero);
							}
							Marshal.FinalReleaseComObject(i.PngIcon);
						}
						catch
						{ }
					}
				}
			}
			// Fallback by type. Folders draw an embedded PNG straight to the DC; executables,
			// contacts and bookmarks produce an `Icon` that is drawn below.
			if (!renderedFlag && !renderCustomImage)
			{
				if (i.type == ItemType.executable)
				{
                    i.icn = IconHelper.Utils.GetFileIcon(i.fullname);
                    i.PngIcon = null;
				}
				else if (i.type == ItemType.folder)
				{
					Stream s = null;
                    s = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.folder.png");
					byte[] buf = new byte[s.Length];
					s.Read(buf, 0, buf.Length);
					s.Close();
					ImageHelper.IImaging.IImagingFactory imgFactory = ImageHelper.IImaging.CreateFactory();
					ImageHelper.IImaging.IImage imgIcon;
					imgFactory.CreateImageFromBuffer(buf, (uint)buf.Length, ImageHelper.IImaging.BufferDisposalFlag.BufferDisposalFlagNone, out imgIcon);
					Marshal.FinalReleaseComObject(imgFactory);
					Rectangle iconRect = new Rectangle(0, 0, 90, 90);
					imgIcon.Draw(hdc, ref iconRect, IntPtr.Zero);
					Marshal.FinalReleaseComObject(imgIcon);
				}
				else if (i.type == ItemType.contact)
				{
					Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.contact.ico");
					using (iconStream)
                    {
                        i.icn = new System.Drawing.Icon(iconStream);
                    }
				}
				else if (i.type == ItemType.bookmark)
				{
					Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.bookmark.ico");
					using (iconStream)
                    {
                        i.icn = new System.Drawing.Icon(iconStream);
                    }
                }
                // The icon is drawn centered. A 48-pixel icon on a 90-pixel-wide scratch bitmap
                // lands at offset 21. The icon handle is then destroyed and the field cleared, so
                // nothing is kept between calls.
                if (i.icn != null)
                {
                    g.ReleaseHdc(hdc);
                    g.DrawIcon(i.icn, (bmRenderIcon.Width - i.icn.Width) / 2, (bmRenderIcon.Height - i.icn.Height) / 2);
                    hdc = g.GetHdc();
                    IconHelper.WinApi.DestroyIcon(i.icn.Handle);
                    i.icn.Dispose();
                    i.icn = null;
                }
			}
			// Move states are tinted with 100,255,100 and delete states with 255,100,100 over the
			// full 90x90 area; normal status gets no tint.
			switch (i.status)
			{
				case ItemStatus.checkingForMove:
				case ItemStatus.checkedForMove:
                    SpeedBlit.Helpers.Darken(bmRenderIcon, 100, 255, 100, 0, 0, 90, 90);
					break;
				case ItemStatus.checkingForDelete:
				case ItemStatus.checkedForDelete:
                    SpeedBlit.Helpers.Darken(bmRenderIcon, 255, 100, 100, 0, 0, 90, 90);
					break;
			}
			if (Configuration.DrawDefaultItemCover)
			{
				bmCover.Draw(hdc, ref imageDest, IntPtr.Zero);
			}
			// The DC must be released before the `Graphics` is disposed. Because `bmRenderIcon` is
			// shared, the result has to be copied into `i.bmIcon` before the next item is
			// rendered.
			g.ReleaseHdc(hdc);
			g.Dispose();
			g = Graphics.FromImage(i.bmIcon);
			g.Clear(System.Drawing.Color.FromArgb(0, 0, 16));
			g.Dispose();
            SpeedBlit.Helpers.RoundBlit(i.bmIcon, bmRenderIcon, 0, 0);
		}
		/// <summary>
		/// Produces the item's label bitmap `bmName`, truncating the name to fit and storing the
		/// shortened text and its horizontal offset on the item.
		/// </summary>
		public void MakeDisplayName(item i)
		{
			string renderingText = i.name;
			int width;
			Graphics g = Graphics.FromImage(i.bmIcon);
			SizeF sf = g.MeasureString(renderingText, fntMain);
			width = (int)sf.Width;
			// Text measuring over 110 pixels loses one character at a time until the text plus
			// ".." measures under 110, and then ".." is appended. Text of exactly 110 pixels is
			// left as is.
			if (width > 110)
			{
				while (true)
				{
					width = (int)g.MeasureString(renderingText + "..", fntMain).Width;
					if (width < 110) break;
					renderingText = renderingText.Substring(0, renderingText.Length - 1);
				}
				renderingText += "..";
			}
			i.shortenName = renderingText;
			// Centers against 90 pixels, so wider text gives a negative offset: width 60 gives 15,
			// width 100 gives -5.
			i.stringOffset = (90 - width) / 2;
			g.Dispose();
			// An empty name measures 0, and no label bitmap is created for it.
			if (width == 0)
			{
				i.bmName = null;
				return;
			}
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.110x17.jpg");
            using (stream)
            {
                i.bmName = new Bitmap(stream);
            }
			g = Graphics.FromImage(i.bmName);
            if (Configuration.UseBackgroundImage)
            {
                g.Clear(System.Drawing.Color.FromArgb(0, 0, 16));
                // The four gray copies offset by one pixel diagonally form an outline around the
                // white text, which keeps it readable over a background image.
                using (SolidBrush brmiddle = new SolidBrush(Color.FromArgb(100, 100, 100)))
                {
                    g.DrawString(i.shortenName, fntMain, brmiddle, 10 + i.stringOffset + 1, 1);
                    g.DrawString(i.shortenName, fntMain, brmiddle, 10 + i.stringOffset - 1, -1);
                    g.DrawString(i.shortenName, fntMain, brmiddle, 10 + i.stringOffset - 1, 1);
                    g.DrawString(i.shortenName, fntMain, brmiddle, 10 + i.stringOffset + 1, -1);
                }
				g.DrawString(i.shortenName, fntMain, brsWhite, 10 + i.stringOffset, 0);
            }
            else
            {
                g.Clear(System.Drawing.Color.Black);
                g.DrawString(i.shortenName, fntMain, brsMain, 10 + i.stringOffset, 0);
            }
			g.Dispose();
		}
		/// <summary>
		/// Appends an item at the next free position given by `ProgramCount`. Only a `removable` of
		/// exactly "0" makes it non-removable, and once `maxItems` is reached calls are ignored.
		/// </summary>
		public void setupItem(string type,
			string displayName,
			string fullName,
			string exePath,
			string image,
			string rgb,
			string removable
		)
		{
			int pg = getPgFromProgramIndex(ProgramCount);
			int ix = getIxFromProgramIndex(ProgramCount);
			bool isRemovable = true;
			if (removable != null)
				if (removable == "0")
					isRemovable = false;
			if (ProgramCount < maxItems)
			{
				setupItemAt(type, displayName, fullName, exePath, image, rgb, pg, ix, isRemovable, items.currentParent);
				// Incremented even when `setupItemAt` rejects an empty name, which leaves that
				// slot empty.
				ProgramCount++;
			}
		}

		/// <summary>
		/// Creates an item, stores it under `parent` at the slot given by page and index, and
		/// renders its icon and label. The fields `MakeStateIcon` reads (`type`, `image`, `rgb`,
		/// `fullname`, `bmIcon`, `status`) are all set before it is called. Returns null without
		/// storing anything for a null or empty display name.
		/// </summary>
		public item setupItemAt(string type, string displayName, string fullName,
			string exePath, string image, string rgb,
			int pageIndex, int itemIndex,
			bool removable, item parent
			)
		{
			if (displayName == null) return null;
			if (displayName == "") return null;
			item itm = new item();
			// Null means executable. An empty string leaves the new item's default type. Any other
			// text must parse as an integer, otherwise this throws.
			if (type == null)
			{
				itm.type = ItemType.executable;
			}
			else if (type != "")
			{
				itm.type = (ItemType)int.Parse(type);
			}
            if (image == null)
            {
                image = "";
            }
            if (image != "")
            {
                itm.image = image;
            }
            else
            {
                // Without an explicit image, a PNG named after the display name in the
                // `images\named_icons` folder of the working directory is used if it exists.
                string datafile = WorkingDirectory + "\\images\\named_icons\\" + displayName + ".png";
                if (File.Exists(datafile))
                {
                    itm.image = datafile;
                }
                else
                {
                    itm.image = "";
                }
            }
			if (rgb == null)
				rgb = "50:50:50";
			itm.rgb = rgb;
			setupItemXY(ref itm, itemIndex);
            items.set(getProgramIndexFromPgIx(pageIndex, itemIndex), parent, itm);

            itm.fullname = fullName;
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HyperTouch.images.90x90.jpg"))
            {
                itm.bmIcon = new Bitmap(stream);
            }
			itm.status = ItemStatus.normal;
			MakeStateIcon(itm);

			itm.name = displayName;
			MakeDisplayName(itm);
			itm.path = exePath;
			// The lowercased path is compared to fixed command lines to pick badge kinds 1 to 4.
			// Most comparisons include the surrounding quotes, matching the quoted paths that
			// `exploreDirectory` builds for `.exe` files.
			itm.pathLow = itm.path.ToLower();
			if (itm.pathLow == @"""\windows\calllog.exe""")
			{
				itm.badge = 1;
			}
			else if (itm.pathLow == @"""\windows\mmsc.exe""" // SKT
				|| itm.pathLow == @"""\windows\ktfmms.exe"""   // KTF
				|| itm.pathLow == @"""\windows\lgtmms.exe"""   // LGT
				|| itm.pathLow.IndexOf("emotionsms.exe") != -1) // SKT Emotion SMS
			{
				itm.badge = 2;
			}
			else if (itm.pathLow == @"tmail.exe" // SKT & LGT
				|| itm.pathLow.StartsWith(@":msinbox")) // KTF
			{
				itm.badge = 3;
			}
			else if (itm.pathLow == @"""\windows\tcalendar.exe""" // SKT
				|| itm.pathLow == @"poutlook.exe calendar") // LGT
			{
				itm.badge = 4;
			}
			itm.removable = removable;
			return itm;
		}
    }
}
