using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using System.Xml.XPath;

namespace HyperTouch
{
	partial class HyperTouchMain : System.Windows.Forms.Form
	{
		public void gotoPage(int page)
		{
			gotoPage(page, 123, false);
		}
		/// <summary>
		/// show specific page
		/// </summary>
		/// <param name="newPage">target page</param>
		/// <param name="aSpeed">speed</param>
		/// <param name="forced">force to show page even last. (when stand alone)</param>
		public void gotoPage(int newPage, int aSpeed, bool forced)
		{
			maxX = aSpeed;
			speed = maxX;
			if (newPage == currentPage && iconOffset == 0)
				return;
			if (newPage < 0)
			{
				newPage = 0;
				speed = 15;
			}
			if (newPage > getLastPage())
			{
				if (forced == false)
				{
					newPage = getLastPage();
					speed = 15;
				}
			}

			if (newPage != currentPage)
			{
				iconOffset += (newPage - currentPage) * rightContentWidth;
			}
			direction = -System.Math.Sign(iconOffset);
			iconOffsetBackup = iconOffset;
			currentPage = newPage;
			LastTick = Environment.TickCount;
			FrameCount = 0;
			animating = AnimationType.scroll;
			TmrAnimation.Enabled = true;
		}

		public bool isStandAlone { get { return hWndNative == IntPtr.Zero; } }

		public void setupAllItemXY()
		{
			for (int i = 0; i < items.max; i++)
			{
				item itm = items.get(i);
				if (i < PPC)
				{
					setupItemXY(ref itm, i);
				}
				else
				{
					setupItemXY(ref itm, getIxFromProgramIndex(i));
				}
			}
		}
		public void setupItemXY(ref item i, int itemIndex)
		{
			if (i == null) return;
			i.X = (itemIndex % itemDimensionX) * iconIntervalX + leftMargin;
			i.Y = (itemIndex / itemDimensionX) * iconIntervalY + InformationAreaHeight;
		}
		public void processItemPopupMenu()
		{
			if (_Popup.lastIndex == -1 || _Popup.lastIndex == 0) return;
			item p = ClickedItem;
			bool clickOnEmpty, moveItem, deleteItem, multiDeleteItem, editItem;
			clickOnEmpty = false;
			moveItem = false;
			deleteItem = false;
			multiDeleteItem = false;
			editItem = false;
			bool makeFolder = false;
			if (p == null)
			{
				clickOnEmpty = true;
			}
			else if (p.name == null || p.name == "")
			{
				clickOnEmpty = true;
			}

			if (clickOnEmpty)
			{
				if (_Popup.lastIndex == 4)
				{
					makeFolder = true;
				}
				else
				{
					using (frmAddItem fai = new frmAddItem(this))
					{
						fai.ItemAddType = (ItemType)(_Popup.lastIndex - 1);
						fai.setRef(this);
						fai.setOneSpot(true);
						fai.setIndex(ClickedItemIndex);
                        fai.setItemParent(ClickedItemParent);
						fai.ShowDialog();
					}
				}
			}
            else if (p.type == ItemType.executable || p.type == ItemType.bookmark || p.type == ItemType.plugin || p.type == ItemType.folder)
			{
				if (_Popup.lastIndex == 1)
				{
					moveItem = true;
				}
				else if (_Popup.lastIndex == 2)
				{
					deleteItem = true;
				}
				else if (_Popup.lastIndex == 3)
				{
					multiDeleteItem = true;
				}
				else if (_Popup.lastIndex == 4)
				{
					editItem = true;
				}

			}
			else if (p.type == ItemType.contact)
			{
				if (_Popup.lastIndex == 1)
				{
					animating = AnimationType.afterRun;
					Microsoft.WindowsMobile.Telephony.Phone phone = new Microsoft.WindowsMobile.Telephony.Phone();
					phone.Talk(p.path);
				}
				else if (_Popup.lastIndex == 2)
				{
					try
					{
						animating = AnimationType.afterRun;
						string number = p.path.Replace("\"", "");
						if (DeviceOemModel.getDeviceModel().Company == DeviceOemModel.Telecom.SKT)
						{
							System.Diagnostics.Process.Start("mmsdummy.exe", "\"1\" \"" + number + "\"");
						}
						else if (DeviceOemModel.getDeviceModel().Company == DeviceOemModel.Telecom.KTF)
						{
							System.Diagnostics.Process.Start("ktfmms.exe", @"-type edit -receiver """ + number + @""" -sentence """"");
						}
						else if (DeviceOemModel.getDeviceModel().Company == DeviceOemModel.Telecom.LGT)
						{
							System.Diagnostics.Process.Start("lgtmms.exe", @"edit -receiver """ + number + @"""");
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show("메시지 작성중 오류 발생\n" + ex.Message);
					}
				}
				else if (_Popup.lastIndex == 3)
				{
					moveItem = true;
				}
				else if (_Popup.lastIndex == 4)
				{
					deleteItem = true;
				}
				else if (_Popup.lastIndex == 5)
				{
					multiDeleteItem = true;
				}
				else if (_Popup.lastIndex == 6)
				{
					editItem = true;
				}
			}


			if (moveItem)
			{
				clearCheck();
				p.status = ItemStatus.checkedForMove;
				MakeStateIcon(p);
				ItemCheckedForMove = p;
			}
			if (multiDeleteItem)
			{

				clearCheck();
				p.status = ItemStatus.checkedForDelete;
				MakeStateIcon(p);
				ItemsCheckedForDelete.Add(ClickedItem);
			}
			if (deleteItem)
			{
				string message = "정말로 " + p.name + " 항목을 삭제하시겠습니까?";
				if (MessageBox.Show(message, "주의", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button2) == DialogResult.OK)
				{
					items.removeDirect(p, true, true);
					clearCheck();
					syncConfig();
				}
			}
			if (makeFolder)
			{
				int pg = getPgFromProgramIndex(ClickedItemIndex);
				int ix = getIxFromProgramIndex(ClickedItemIndex);
				string val = string.Format("{0}:{1}:{2}", 50, 50, 50);
				setupItemAt("5", "폴더", "폴더", "폴더", "", val, pg, ix, true, ClickedItemParent);
				clearCheck();
				syncConfig();
				this.Invalidate();
			}
			if (editItem)
			{
				using (frmEditItem fei = new frmEditItem(p))
				{
					fei.ShowDialog();
				}
				MakeStateIcon(p);
				MakeDisplayName(p);
				syncConfig();
			}
		}
		public bool processItemStatus()
		{
			item f = ClickedItem;
			if (f.status == ItemStatus.checkingForDelete)
			{
				f.status = ItemStatus.checkedForDelete;
				MakeStateIcon(f);
				ItemCheckedForMove = null;
                ItemsCheckedForDelete.Clear();
				ItemsCheckedForDelete.Add(ClickedItem);
				this.Invalidate();
				return true;
			}
			if (f.status == ItemStatus.checkingForMove)
			{
				f.status = ItemStatus.checkedForMove;
				MakeStateIcon(f);
				ItemCheckedForMove = f;
                ItemsCheckedForDelete.Clear();
				this.Invalidate();
				return true;
			}
			if (f.status == ItemStatus.checkedForMove)
			{
				clearCheck();
				this.Invalidate();
				return true;
			}
			if (f.status == ItemStatus.checkedForDelete)
			{
				f.status = ItemStatus.normal;
				MakeStateIcon(f);
				ItemsCheckedForDelete.Remove(f);
				this.Invalidate();
				return true;
			}
			if (ItemCheckedForMove != null)
			{
				item itm = ClickedItem;
				if (itm.type == ItemType.folder) return false;
                var oldItemParent = itm.parent;
				itm.index = ItemCheckedForMove.index;
                itm.parent = ItemCheckedForMove.parent;
				ItemCheckedForMove.index = ClickedItemIndex;
                ItemCheckedForMove.parent = oldItemParent;
				ItemCheckedForMove = null;
				clearCheck();
				setupAllItemXY();
				this.Invalidate();
				syncConfig();
				return true;
			}
            if (ItemsCheckedForDelete.Count > 0)
			{
                if (f.removable)
				{
                    ItemsCheckedForDelete.Add(f);
					f.status = ItemStatus.checkedForDelete;
					MakeStateIcon(f);
					this.Invalidate();
				}
				return true;
			}
			return false;
		}
		public void startRunItem()
		{
			animating = AnimationType.run;
			runDelay = Environment.TickCount;
			TmrAnimation.Enabled = true;
		}
		public void showItemDialog(ItemType type)
		{
			using (frmAddItem fai = new frmAddItem(this))
			{
				fai.setRef(this);
				fai.ItemAddType = type;
				fai.setIndex(ProgramCount);
                fai.setItemParent(items.currentParent);
				fai.ShowDialog();
			}
		}
		private void resolveCommand(ProcessStartInfo psi, string command)
		{
			int idx = command.IndexOf('"', 1, command.Length - 1);
			int sidx;
			if (command.StartsWith("\"") && idx >= 0)
			{
				if (idx + 1 == command.Length)
					sidx = -1;
				else
					sidx = idx + 1;
			}
			else
			{
				sidx = command.IndexOf(' ');
			}
			if (sidx < 0)
			{
				psi.FileName = command;
			}
			else
			{
				string fn = command.Substring(0, sidx);
				string arg = command.Substring(sidx);
				psi.FileName = fn;
				psi.Arguments = arg;
			}

			if (psi.FileName.StartsWith(":"))
			{
				Microsoft.Win32.RegistryKey rkRaiHome = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Shell\Rai");
				if (rkRaiHome != null)
				{
					Microsoft.Win32.RegistryKey rkAdd = rkRaiHome.OpenSubKey(psi.FileName);
					if (rkAdd != null)
					{
						string val = (string)rkAdd.GetValue("1");
						if (val != null)
						{
							string[] ss = val.Split(new char[] { ' ' }, 2);
							if (ss.Length > 1)
							{
								psi.FileName = ss[0];
								psi.Arguments = ss[1];
							}
							else
							{
								psi.FileName = val;
							}
						}
						rkAdd.Close();
					}
					rkRaiHome.Close();
				}
			}
		}
		public void runItem()
		{
			item itm = ClickedItem;
			if (itm == null)
			{
				return;
			}
			if (itm.name == null || itm.path == null)
			{
				return;
			}
			if (itm.name == "" || itm.path == "")
			{
				return;
			}
            string textToRun = null;
			if (itm.name.ToLower() == "options" && itm.fullname.ToLower() == "hypertouch")
			{
				using (frmOptions fo = new frmOptions(this))
				{
					fo.ShowDialog();
				}
				if (!NoQuit) { EndApplication(); return; }

				this.Invalidate();
				return;
			}
			if (itm.type == ItemType.folder)
			{
                items.currentParent = ClickedItem;
                items.sync();
				items.pushPage(currentPage);
				currentPage = 0;
				animating = AnimationType.none;
                this.Invalidate();
                Thread.Sleep(200);
				return;
			}
			else if (itm.type == ItemType.contact)
			{
				if (animating == AnimationType.afterRun)
				{
					animating = AnimationType.showContextMenuOnly;
				}
				else
				{
					animating = AnimationType.showContextMenu;
				}
				string[] menu3 = new string[3];
				menu3[0] = "X";
				menu3[1] = "전화걸기";
				menu3[2] = "문자메시지";
				_Popup.Title = itm.shortenName;
				_Popup.setMenu(menu3);
				this.Invalidate();
				return;
			}
			else if (itm.name.ToLower() == "t store" && itm.fullname.ToLower() == "hypertouch")
			{
				textToRun = @"""" + System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\" + itm.path + @"""";
			}
			try
			{
				if (textToRun == null)
					textToRun = itm.path;
				
					char[] cc = {' ', '\t', '\n', '\r'};
					textToRun = textToRun.Trim(cc);
				ProcessStartInfo psi = new ProcessStartInfo();
				psi.UseShellExecute = true;
				psi.Verb = "open";
				resolveCommand(psi, textToRun);
				if (itm.path.ToLower() == @"""\windows\calllog.exe""" && MissedCallCount > 0
					&& DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2)
				{
					psi.Arguments = "3";
				}

				if (isArmSuccess == false)
				{
					DeviceOemModel.DeviceInfo var = DeviceOemModel.getDeviceModel();
					if (var.Company == DeviceOemModel.Telecom.SKT)
					{
						if (ArmHelper.ArmHelperClass.checkLicense(true) == false)
						{
							return;
						}
					}
					if (var.Company == DeviceOemModel.Telecom.KTF)
					{
						if (KTDrm.KTDrmHelper.checkAppInfo() == false)
						{
							return;
						}
					}
					if (var.Company == DeviceOemModel.Telecom.LGT)
					{
						if (ArmHelper.ArmHelperClass.checkLicense(true) == false)
						{
							return;
						}
					}
					isArmSuccess = true;
				}
				// The device's shell takes a quoted file name; Process.Start here wants it bare.
				psi.FileName = psi.FileName.Trim('"');
				_currentProcess = Process.Start(psi);
				Thread _thread = new Thread(new ParameterizedThreadStart(WaitProcess));
				_ThreadQueue.Add(_thread);
				_thread.Start(_currentProcess);
				
			}
			catch (System.IO.FileNotFoundException e)
			{
				MessageBox.Show(itm.name + " 어플리케이션이 존재하지 않습니다.");
			}
			catch (System.ComponentModel.Win32Exception e)
			{
				MessageBox.Show(itm.name + "실행 중 오류가 발생했습니다.");
			}
			catch (Exception ex)
			{
				MessageBox.Show(itm.name + "실행 중 오류가 발생했습니다.\n" + ex.Message);
			}
		}

		public delegate void ProcessEndNotifier();
		void NotifyProcessEnd()
		{
			if (this.animating == AnimationType.afterRun)
				this.startIconIn();
		}

		/// <summary>
		/// 프로세스 대기시킴
		/// </summary>
		void WaitProcess(object process)
		{
			// Null when the shell handed the item to a program already running.
			Process p = (Process)process;
			ProcessEndNotifier pen = new ProcessEndNotifier(NotifyProcessEnd);
			while (p != null && !p.HasExited)
			{
				Thread.Sleep(100);
			}
			if (p != null) p.Dispose();
			this.Invoke(pen);
			_ThreadQueue.Remove(Thread.CurrentThread);
		}

	}
}
