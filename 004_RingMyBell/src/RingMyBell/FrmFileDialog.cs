/*
 * Lets the user browse the device's folders from the root, pick a sound file whose extension is in
 * the given filter, preview it, and request it as the ringtone. Each navigation rebuilds the
 * ArrayLists and binds them to the two list boxes. The picture boxes are hidden and serve only as
 * image and rectangle holders, which OnPaint draws and the mouse handlers hit-test. Pressing OK
 * either confirms and sets the tone at once, or, depending on device nick and folder, opens a
 * MessageControl and sets choiceFlag. That flag freezes input until processBell copies, renames or
 * cancels and clears it, while two one-second timers return pressed button images to normal.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace RingMyBell
{
	public class FrmFileDialog : Form
	{
		/// <summary>
		/// Holds the frmMain passed to the constructor; its isSteelPlaying, together with the press
		/// flags, picks which play-area image OnPaint draws.
		/// </summary>
		frmMain p;
		private bool playPressed = false, updatePressed = false, chkProcess = false ;  // true이면 클릭시 이미지 변경, chkProcess는 사운드제어가 끝날때 다시 하기위한 플래그
		/// <summary>
		/// Alternates on each directory list change: one change is skipped and the next navigates,
		/// so the change raised when a new list is bound does not navigate again.
		/// </summary>
		private bool FirstDirDisplay = true;
		/// <summary>
		/// Set when a MessageControl is opened for the chosen file; while true, mouse handling and
		/// directory changes are ignored until processBell clears it.
		/// </summary>
		private bool choiceFlag = false;

		private System.Windows.Forms.ListBox lbDirs;
		/// <summary>
		/// Compared against FileInfo.Extension lowercased, so entries need the leading dot in lower
		/// case, such as ".mp3".
		/// </summary>
		private string[] Filter;
		private System.Windows.Forms.ListBox lbFiles;
		private System.Windows.Forms.Button btnPlay;
		private System.Windows.Forms.Timer tmrSoundPoll;
		private System.Windows.Forms.PictureBox pbBgDl;
		private System.Windows.Forms.PictureBox pbBtnBack;
		private System.Windows.Forms.PictureBox pbBtnPlay;
		private System.Windows.Forms.PictureBox pbBtnStop;
		private System.Windows.Forms.PictureBox pbBtnOK;
		private System.Windows.Forms.PictureBox pbBtnPlayOver;
		private System.Windows.Forms.PictureBox pbBtnStopOver;
		private System.Windows.Forms.PictureBox pbBtnOKOver;
		private System.Windows.Forms.Timer tmrChoice;
		
		/// <summary>
		/// Replaced, not cleared, on each navigation and bound as DataSource, so each list box is
		/// rebound to a fresh list every time.
		/// </summary>
		private System.Collections.ArrayList dirs, files;
		/// <summary>
		/// The directory being shown; starts at the root and follows the selection in lbDirs.
		/// </summary>
		private System.IO.DirectoryInfo di;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		/// <summary>
		/// The MessageControl shown over the form during a choice; every branch of processBell
		/// detaches and disposes it.
		/// </summary>
		private RingMyBell.MessageControl fd;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Filter is kept as given and read again each time a file list is built.
		/// </summary>
		public FrmFileDialog(string[] Filter, frmMain parent)
		{
			p = parent;
			this.Filter = Filter;
			InitializeComponent();
		}
		#region Dispose
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Designer generated code
	
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmFileDialog));
			this.lbDirs = new System.Windows.Forms.ListBox();
			this.lbFiles = new System.Windows.Forms.ListBox();
			this.btnPlay = new System.Windows.Forms.Button();
			this.tmrSoundPoll = new System.Windows.Forms.Timer();
			this.pbBgDl = new System.Windows.Forms.PictureBox();
			this.pbBtnBack = new System.Windows.Forms.PictureBox();
			this.pbBtnPlay = new System.Windows.Forms.PictureBox();
			this.pbBtnStop = new System.Windows.Forms.PictureBox();
			this.pbBtnOK = new System.Windows.Forms.PictureBox();
			this.pbBtnPlayOver = new System.Windows.Forms.PictureBox();
			this.pbBtnStopOver = new System.Windows.Forms.PictureBox();
			this.pbBtnOKOver = new System.Windows.Forms.PictureBox();
			this.tmrChoice = new System.Windows.Forms.Timer();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// lbDirs
			// 
			this.lbDirs.FormattingEnabled = true;
			this.lbDirs.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.lb_Format);
			this.lbDirs.BackColor = System.Drawing.Color.Black;
			this.lbDirs.ForeColor = System.Drawing.Color.White;
			this.lbDirs.Location = new System.Drawing.Point(12, 123);
			this.lbDirs.Name = "lbDirs";
			this.lbDirs.Size = new System.Drawing.Size(453, 205);
			this.lbDirs.TabIndex = 0;
			this.lbDirs.SelectedIndexChanged += new System.EventHandler(this.lbDirs_SelectedIndexChanged);
			// 
			// lbFiles
			// 
			this.lbFiles.FormattingEnabled = true;
			this.lbFiles.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.lb_Format);
			this.lbFiles.BackColor = System.Drawing.Color.Black;
			this.lbFiles.ForeColor = System.Drawing.Color.White;
			this.lbFiles.Location = new System.Drawing.Point(9, 416);
			this.lbFiles.Name = "lbFiles";
			this.lbFiles.Size = new System.Drawing.Size(456, 176);
			this.lbFiles.TabIndex = 0;
			this.lbFiles.SelectedIndexChanged += new System.EventHandler(this.lbFiles_SelectedIndexChanged);
			// 
			// btnPlay
			// 
			this.btnPlay.BackColor = System.Drawing.Color.Black;
			this.btnPlay.ForeColor = System.Drawing.Color.White;
			this.btnPlay.Location = new System.Drawing.Point(233, 358);
			this.btnPlay.Name = "btnPlay";
			this.btnPlay.Size = new System.Drawing.Size(53, 55);
			this.btnPlay.TabIndex = 2;
			this.btnPlay.Text = "▶";
			this.btnPlay.Visible = false;
			// 
			// tmrSoundPoll
			// 
			this.tmrSoundPoll.Interval = 1000;
			this.tmrSoundPoll.Tick += new System.EventHandler(this.tmrSoundPoll_Tick);
			// 
			// pbBgDl
			// 
			this.pbBgDl.Image = ((System.Drawing.Image)(resources.GetObject("pbBgDl.Image")));
			this.pbBgDl.Location = new System.Drawing.Point(0, 0);
			this.pbBgDl.Name = "pbBgDl";
			this.pbBgDl.Size = new System.Drawing.Size(86, 52);
			// 
			// pbBtnBack
			// 
			this.pbBtnBack.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnBack.Image")));
			this.pbBtnBack.Location = new System.Drawing.Point(425, 16);
			this.pbBtnBack.Name = "pbBtnBack";
			this.pbBtnBack.Size = new System.Drawing.Size(41, 24);
			this.pbBtnBack.Visible = false;
			// 
			// pbBtnPlay
			// 
			this.pbBtnPlay.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnPlay.Image")));
			this.pbBtnPlay.Location = new System.Drawing.Point(215, 365);
			this.pbBtnPlay.Name = "pbBtnPlay";
			this.pbBtnPlay.Size = new System.Drawing.Size(89, 40);
			// 
			// pbBtnStop
			// 
			this.pbBtnStop.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnStop.Image")));
			this.pbBtnStop.Location = new System.Drawing.Point(115, 365);
			this.pbBtnStop.Name = "pbBtnStop";
			this.pbBtnStop.Size = new System.Drawing.Size(25, 26);
			// 
			// pbBtnOK
			// 
			this.pbBtnOK.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnOK.Image")));
			this.pbBtnOK.Location = new System.Drawing.Point(12, 622);
			this.pbBtnOK.Name = "pbBtnOK";
			this.pbBtnOK.Size = new System.Drawing.Size(454, 69);
			this.pbBtnOK.Visible = false;
			// 
			// pbBtnPlayOver
			// 
			this.pbBtnPlayOver.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnPlayOver.Image")));
			this.pbBtnPlayOver.Location = new System.Drawing.Point(12, 365);
			this.pbBtnPlayOver.Name = "pbBtnPlayOver";
			this.pbBtnPlayOver.Size = new System.Drawing.Size(49, 18);
			// 
			// pbBtnStopOver
			// 
			this.pbBtnStopOver.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnStopOver.Image")));
			this.pbBtnStopOver.Location = new System.Drawing.Point(12, 385);
			this.pbBtnStopOver.Name = "pbBtnStopOver";
			this.pbBtnStopOver.Size = new System.Drawing.Size(42, 25);
			// 
			// pbBtnOKOver
			// 
			this.pbBtnOKOver.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnOKOver.Image")));
			this.pbBtnOKOver.Location = new System.Drawing.Point(9, 609);
			this.pbBtnOKOver.Name = "pbBtnOKOver";
			this.pbBtnOKOver.Size = new System.Drawing.Size(38, 12);
			this.pbBtnOKOver.Visible = false;
			// 
			// tmrChoice
			// 
			this.tmrChoice.Interval = 1000;
			this.tmrChoice.Tick += new System.EventHandler(this.tmrChoice_Tick);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "종료";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "돌아가기";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// FrmFileDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(480, 696);
			this.ControlBox = false;
			this.Controls.Add(this.pbBtnOKOver);
			this.Controls.Add(this.pbBtnStopOver);
			this.Controls.Add(this.pbBtnPlayOver);
			this.Controls.Add(this.pbBtnOK);
			this.Controls.Add(this.pbBtnStop);
			this.Controls.Add(this.pbBtnPlay);
			this.Controls.Add(this.pbBtnBack);
			this.Controls.Add(this.pbBgDl);
			this.Controls.Add(this.btnPlay);
			this.Controls.Add(this.lbFiles);
			this.Controls.Add(this.lbDirs);
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mainMenu1;
			this.Name = "FrmFileDialog";
			this.Text = "선곡";
			this.Load += new System.EventHandler(this.FrmFileDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion
		#region Load / Paint
		private void FrmFileDialog_Load(object sender, System.EventArgs e)
		{

			// Background and buttons are painted by OnPaint from these hidden controls' images, so
			// hiding them does not remove them from the screen.
			pbBgDl.Hide();
			lbFiles.Visible = true;

			// Sizing each box to its image makes the rectangle hit tests in the mouse handlers
			// match the drawn image rather than the designer size.
			pbBtnPlay.Width = pbBtnPlay.Image.Width;
			pbBtnPlay.Height = pbBtnPlay.Image.Height;
			pbBtnPlay.Visible = false;
			pbBtnStop.Width = pbBtnStop.Image.Width;
			pbBtnStop.Height = pbBtnStop.Image.Height;
			pbBtnStop.Visible = false;
			pbBtnPlayOver.Width = pbBtnPlayOver.Image.Width;
			pbBtnPlayOver.Height = pbBtnPlayOver.Image.Height;
			pbBtnPlayOver.Visible = false;
			pbBtnStopOver.Width = pbBtnStopOver.Image.Width;
			pbBtnStopOver.Height = pbBtnStopOver.Image.Height;
			pbBtnStopOver.Visible = false;
			pbBtnOK.Width = pbBtnOK.Image.Width;
			pbBtnOK.Height = pbBtnOK.Image.Height;
			pbBtnOK.Visible = false;
			pbBtnOKOver.Width = pbBtnOKOver.Image.Width;
			pbBtnOKOver.Height = pbBtnOKOver.Image.Height;
			pbBtnOKOver.Visible = false;

			// dirList를 채우는 부분		
			dirs = new ArrayList();
			di = new System.IO.DirectoryInfo("\\");
			// The root has no parent, so unlike later listings no ".." entry is added here.
			DirectoryInfo[] dis = di.GetDirectories();
			for (int i=0; i < dis.Length; i++)
				dirs.Add(dis[i]);		
			lbDirs.DataSource = dirs;
	
		
			// fileList를 채우는 부분
			files = new ArrayList();
			FileInfo[] fis = di.GetFiles();
			for(int i =0; i<fis.Length; i++)
				if(Array.IndexOf(Filter, fis[i].Extension.ToLower())>=0)
					files.Add(fis[i]);
			lbFiles.DataSource = files;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Images are drawn at the hidden boxes' positions; all four play-area images use
			// pbBtnPlay's position, so they replace one another in one spot.
			g.DrawImage(pbBgDl.Image, pbBgDl.Left, pbBgDl.Top);
			g.DrawImage(pbBtnBack.Image, pbBtnBack.Left, pbBtnBack.Top);
			// Playing state and press flag give four cases: idle shows play, playing shows stop,
			// and each pressed state shows its own over image until the release or the poll timer
			// clears playPressed.
			if (!p.isSteelPlaying && !playPressed)
				g.DrawImage(pbBtnPlay.Image, pbBtnPlay.Left, pbBtnPlay.Top);
			else if (p.isSteelPlaying && playPressed)
				g.DrawImage(pbBtnPlayOver.Image, pbBtnPlay.Left, pbBtnPlay.Top);
			else if (p.isSteelPlaying && !playPressed)
				g.DrawImage(pbBtnStop.Image, pbBtnPlay.Left, pbBtnPlay.Top);
			else if(!p.isSteelPlaying && playPressed)
				g.DrawImage(pbBtnStopOver.Image, pbBtnPlay.Left, pbBtnPlay.Top);
			if (!updatePressed)
				g.DrawImage(pbBtnOK.Image, pbBtnOK.Left, pbBtnOK.Top);
			else
				g.DrawImage(pbBtnOKOver.Image, pbBtnOK.Left, pbBtnOK.Top);
			base.OnPaint(e);
		}
		#endregion

		
		#region ListBox
		/// <summary>
		/// The lists show a folder's or file's name, as the device's ToString does (Mono's is the
		/// full path).
		/// </summary>
		private void lb_Format(object sender, System.Windows.Forms.ListControlConvertEventArgs e)
		{
			// Only FileSystemInfo items are renamed; the ".." entry is a plain string and shows as
			// is.
			if (e.ListItem is FileSystemInfo) e.Value = ((FileSystemInfo)e.ListItem).Name;
		}

		private void lbDirs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (choiceFlag)
				return;
			try
			{
				if (FirstDirDisplay) {
					FirstDirDisplay = false;
					return;
				}
				else
					FirstDirDisplay = true;
				// dirList를 채우는 부분
				if (lbDirs.SelectedItem.ToString() == "..")
					di = di.Parent;				
				else
					di = (DirectoryInfo)(lbDirs.SelectedItem);								
				DirectoryInfo[] dis = di.GetDirectories();

				dirs = new ArrayList();
				// Only below the root is there a parent, so ".." never appears in the root
				// listing.
				if (di.Parent != null)
					dirs.Add("..");
				for (int i=0; i < dis.Length; i++)
					dirs.Add(dis[i]);
					
				lbDirs.DataSource = dirs;	
			
				// fileList를 채우는 부분
				files = new ArrayList();
				FileInfo[] fis = di.GetFiles();				
				for(int i =0; i<fis.Length; i++)
					if(Array.IndexOf(Filter, fis[i].Extension.ToLower())>=0)
						files.Add(fis[i]);
				lbFiles.DataSource = files;
				lbFiles.Refresh();
			}
			catch (Exception ee)
			{
				// Errors such as an unreadable folder are shown in a message box instead of ending
				// the handler with an exception.
				MessageBox.Show(ee.Message);
			}
		}

		private void lbFiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region buttons
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (choiceFlag)
				return;
			// Back is acted on in OnMouseUp; returning here keeps a press on it from reaching the
			// play or OK areas.
			if (e.X >= pbBtnBack.Left && e.X <=pbBtnBack.Left+pbBtnBack.Width &&
				e.Y >= pbBtnBack.Top && e.Y <=pbBtnBack.Top+pbBtnBack.Height)
				return;
				
			if (e.X >= pbBtnPlay.Left && e.X <=pbBtnPlay.Left+pbBtnPlay.Width &&
				e.Y >= pbBtnPlay.Top && e.Y <=pbBtnPlay.Top+pbBtnPlay.Height)
			{				
				// chkProcess blocks a second play or stop request while one is being handled.
				if(!chkProcess)
				{
					chkProcess = true;
					if(!p.isSteelPlaying)
					{
						FileInfo fi = (FileInfo)lbFiles.SelectedItem;
						// With no file selected, the guard is reset before returning so the next
						// press still works.
						if (fi == null)
						{
							chkProcess = false;
							MessageBox.Show("들으실 음원을 선택해 주세요");
							return;
						}
						p.playMusic(fi.FullName);						 
						chkProcess = false;
						// Only when p.isIntevalChk is true does the press show its pressed image
						// and start tmrSoundPoll, which clears it on its next tick.
						if(p.isIntevalChk){
							playPressed = true;
							Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnStop.Height));			
							tmrSoundPoll.Enabled = true;
							return;	
						}
					}
					else
					{
						p.stopMusic();						
						chkProcess = false;
						if(p.isIntevalChk){
							playPressed = true;
							Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnStop.Height));			
							tmrSoundPoll.Enabled = true;
							return;						
						}
					}
				}
			}
			else if (e.X >= pbBtnOK.Left && e.X <=pbBtnOK.Left+pbBtnOK.Width &&
					e.Y >= pbBtnOK.Top && e.Y <=pbBtnOK.Top+pbBtnOK.Height && !choiceFlag)
			{				
				// tmrChoice restores the normal OK image after its one-second interval,
				// independent of the mouse-up handler.
				updatePressed = true;
				tmrChoice.Enabled = true;
				Invalidate(new Rectangle(pbBtnOK.Left, pbBtnOK.Top, pbBtnOK.Width, pbBtnOK.Height));			
				FileInfo fi = (FileInfo)lbFiles.SelectedItem;
				if (fi == null)
				{
					MessageBox.Show("벨소리로 쓰일 음원을 선택해 주세요");
					return;
				}
				string fullName = fi.FullName;
				// Paths are normalised to backslashes because chkDirectroy compares exact
				// backslash strings.
				string dInfo = fi.DirectoryName.Replace('/', '\\');
				bool directoryChk = chkDirectroy(dInfo);
				bool check =true;
				// check is false only for a .pkg file already in a known ringtone folder, e.g.
				// "\Application Data\Sounds\a.pkg".
				if(directoryChk && fi.Extension == ".pkg")
					check = false;	
				// The device nick and whether the folder is known decide between asking through a
				// MessageControl, which receives a company string, and a direct yes/no
				// confirmation.
				if(DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.SHOWOMNIA)//옴니아견적인경우
				{
					if(check == true)
					{
						string company="kt";
						int pos = fullName.LastIndexOf(".");
						string fileName = fullName.Substring(0, pos);
						choiceFlag = true;

						// MessageControl receives this form, the file and the company string;
						// processBell is the public method here that takes the resulting choice.
						fd = new RingMyBell.MessageControl(this,fi, company);
						fd.Parent = this; 					
						fd.BringToFront();					
						// Centred on the form, then raised by 10 pixels.
						fd.Location = new Point((Width-fd.Width)/2, (Height-fd.Height)/2-10);
						return;
					}
				}
				else if(DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OZOMNIA && directoryChk ==false)
				{
					string company="lgt";
					choiceFlag = true;
					fd = new RingMyBell.MessageControl(this,fi, company);
					fd.Parent = this; 					
					fd.BringToFront();					
					fd.Location = new Point((Width-fd.Width)/2, (Height-fd.Height)/2-10);
					return;
				}	
				else if(DeviceOemModel.getDeviceModel().Nick != DeviceOemModel.DeviceNick.SHOWOMNIA && directoryChk ==false)
				{
					string company = "skt";
					choiceFlag = true;
					fd = new RingMyBell.MessageControl(this,fi, company);
					fd.Parent = this; 					
					fd.BringToFront();					
					fd.Location = new Point((Width-fd.Width)/2, (Height-fd.Height)/2-10);
					return;
			
				}
				else
				{
					// Button2 makes No the default answer, so an accidental confirm does not
					// change the tone.
					if (MessageBox.Show(fi.Name + " 을 벨소리로 지정하시겠습니까?", "알림", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
					{
						Ringtone.setCurrentRingTone( fi.FullName.Replace('/', '\\'));
						MessageBox.Show("벨소리 변경이 요청되었습니다. 반드시 변경여부를 실제로 확인해 주시기 바랍니다.");
						Close();
					}
				}
			}
		}

		/// <summary>
		/// Exact, case-sensitive match on the whole folder path, with backslashes and no trailing
		/// one; subfolders of a listed folder do not count. The two device lists share two folders
		/// and differ in the storage ones.
		/// </summary>
		private bool chkDirectroy(string dInfo)
		{
			bool check =false;
			if(DeviceOemModel.getDeviceModel().Nick != DeviceOemModel.DeviceNick.OZOMNIA)
			{
				if (dInfo.Equals("\\My Documents\\내 벨 소리") ||
					dInfo.Equals("\\Application Data\\Sounds") ||
					dInfo.Equals("\\My Storage\\My Documents\\내 벨 소리") ||
					dInfo.Equals("\\MITs Store\\My Documents\\내 벨 소리") )
				{
					check = true;
				}
			}
			else if (DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OZOMNIA)
			{
				if (dInfo.Equals("\\My Documents\\내 벨 소리") ||
					dInfo.Equals("\\Application Data\\Sounds") ||
					dInfo.Equals("\\LGT Storage\\My Documents\\내 벨 소리") ||
					dInfo.Equals("\\LGT Storage") )
				{
					check = true;
				}
			}
			return check;
		}

		//선택파일 처리
		public void processBell(int choiceNum, FileInfo fi, string company)
		{
			// check becomes true when the source folder is one of chkDirectroy's folders; results
			// are then written beside the source instead of in ePath.
			bool check =false;
			string fullName = fi.FullName.Replace('/', '\\');
			int pos = fullName.LastIndexOf(".");
			// For "\Music\song.mp3": pos is 11 and sPos is 7, giving beforeString "\Music\",
			// fileName "song" and titleName "song.mp3".
			int sPos = fullName.LastIndexOf(@"\")+1;
			string ePath="";
			// ePath is the ringtone folder for the device nick; it ends with a backslash so file
			// names can be appended directly.
			if(DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA)// KT옴니아 OMNIA
				ePath = @"\MITs Store\My Documents\내 벨 소리\";
			else if(DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OZOMNIA)// LGT  OZOMNIA
				ePath = @"\LGT Storage\My Documents\내 벨 소리\";
			else
				ePath = @"\My Storage\My Documents\내 벨 소리\";
			string dest;
			string beforeString  = fullName.Substring(0,sPos);	
			string fileName  = fullName.Substring(sPos, (pos-sPos));
			dest = fileName;
			string titleName = fullName.Substring(sPos,(fullName.Length-sPos));
			string dInfo = fi.DirectoryName.Replace('/', '\\');
			check = chkDirectroy(dInfo);
			string fileExtension = fi.Extension;	
			string fileCheckName = "";
			// choiceNum selects the action: 1 copies to a fixed myBell name, 2 copies under the
			// source's name, 3 renames in place, 4 cancels.
			switch (choiceNum) 
			{		
				case(1): //mp3 변환
					try
					{
						// For the two company strings tested below, the original extension is kept
						// (e.g. myBell.mp3) and ePath is used even when check is true.
						dest = ePath + @"myBell.pkg";
						if (check)
							dest = beforeString + @"myBell.pkg";
						if(company.Equals("skt") || company.Equals("lgt"))
							dest = ePath + @"myBell"+fi.Extension;
						System.IO.FileInfo fo = new System.IO.FileInfo(dest);
						if (fo.Exists) //파일 이름 비교
						{
							// Cancel on the overwrite prompt disposes the MessageControl and
							// closes the form without copying.
							if (MessageBox.Show("같은 이름의 파일이 존재합니다. 확인 버튼을 누르시면 이전파일은 삭제됩니다.", "알림", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
							{
								//Cancel
								fd.Parent = null;
								fd.Dispose();
								Close();												
								return;
							}
						}	
						// ePath is created only when the target lies in it; with check true the
						// source's own folder is used and already exists.
						if (!check)						
						{
							System.IO.DirectoryInfo dNo;
							dNo = new System.IO.DirectoryInfo(ePath);
							if (!dNo.Exists)
								dNo.Create();
						}
						// Overwrite is true, so an existing file the user agreed to replace is
						// overwritten rather than causing an exception.
						File.Copy(fi.FullName, dest, true);
						fd.Parent = null;
						fd.Dispose();
						choiceFlag = false;
					}
					catch(Exception)
					{
						fd.Parent = null;
						fd.Dispose();
						MessageBox.Show("복사에 실패하였습니다. 남은 공간이 충분하지 않거나 읽기전용 파일인지 확인해주세요.");
						Close();
						return;
					}									
					break;
				case(2): //pkg 변환
					try
					{							
						// "song" becomes "song.pkg"; the two company strings instead keep
						// "song.mp3".
						fileName +=".pkg";
						pos = fullName.LastIndexOf(".");
						if(company.Equals("skt") || company.Equals("lgt"))
							fileName = titleName;
						if(check)
							fileCheckName = beforeString+fileName;
						else
							fileCheckName = ePath+fileName;
						System.IO.FileInfo fo = new System.IO.FileInfo(fileCheckName);
						if (fo.Exists) //파일 이름 비교
						{
							if (MessageBox.Show("같은 이름의 파일이 존재합니다. 확인 버튼을 누르시면 이전파일은 삭제됩니다.", "알림", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
							{
								//Cancel
								fd.Parent = null;
								fd.Dispose();	
								Close();										
								return;
							}
						}
						if (!check)						
						{
							System.IO.DirectoryInfo dNo;
							dNo = new System.IO.DirectoryInfo(ePath);
							if (!dNo.Exists)
								dNo.Create();
						}
						File.Copy(fi.FullName, fileCheckName, true);
						fd.Parent = null;
						fd.Dispose();
						choiceFlag = false;
						dest=fileCheckName;
						
					}
					catch (Exception)
					{
						dest = fileName;
						choiceFlag = false;
						fd.Parent = null;
						fd.Dispose();
						MessageBox.Show("복사에 실패하였습니다. 남은 공간이 충분하지 않거나 읽기전용 파일인지 확인해주세요.");
						Close();
						return;
					}
					break;
				case 3:
					try
					{
						// Case 3 renames the source to a .pkg name in its own folder; a .pkg file
						// outside the known folders keeps its path.
						if(check)
							dest = beforeString+fileName+".pkg";
						else
						{
							if(!check && fi.Extension==".pkg")
								dest = fullName;
							else
								dest = beforeString+fileName+".pkg";
						}
						// For the two company strings nothing is moved, and the source path itself
						// is requested as the tone.
						if(company.Equals("skt") || company.Equals("lgt"))
							dest = fullName;
						
						FileInfo tempFile= new FileInfo(dest);
						// If the target already exists, the move is skipped and that existing file
						// is requested as the tone.
						if(!tempFile.Exists) //파일 확장명 변경
						{				
							if(!company.Equals("skt") && !company.Equals("lgt"))
								File.Move(fi.FullName, dest);
										
						}
						fd.Parent = null;
						fd.Dispose();
						choiceFlag = false;
					}
					catch(Exception)
					{
						choiceFlag = false;
						fd.Parent = null;
						fd.Dispose();
						MessageBox.Show("복사에 실패하였습니다. 남은 공간이 충분하지 않거나 읽기전용 파일인지 확인해주세요.");
						Close();
						return;
					}
						break;
				case 4:
					choiceFlag = false;
					fd.Parent = null;
					fd.Dispose();
					break;
				}
				// 4 only closes the dialog, and a failed copy or move returns above, so neither requests
				// a ringtone.
				if (choiceNum < 4)
				{
					Ringtone.setCurrentRingTone(dest);
					MessageBox.Show("벨소리 변경이 요청되었습니다. 반드시 변경여부를 실제로 확인해 주시기 바랍니다.");
					Close();
				}
				lbDirs.Enabled = true;	
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (choiceFlag)
				return;
			// Releasing over play clears playPressed, ending the pressed image before the poll
			// timer would.
			if (e.X >= pbBtnPlay.Left && e.X <=pbBtnPlay.Left+pbBtnPlay.Width &&
				e.Y >= pbBtnPlay.Top && e.Y <=pbBtnPlay.Top+pbBtnPlay.Height && !chkProcess)
			{
				chkProcess = true;
				playPressed = false;
				chkProcess = false;
				Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnPlay.Height));
				Thread.Sleep(100);
				
			}
			// Back stops playback and closes the form; this is the only place the back area is
			// acted on.
			if (e.X >= pbBtnBack.Left && e.X <=pbBtnBack.Left+pbBtnBack.Width &&
				e.Y >= pbBtnBack.Top && e.Y <=pbBtnBack.Top+pbBtnBack.Height && !choiceFlag)
			{
				p.stopMusic();
				Close();
				return;
			}
			if (e.X >= pbBtnOK.Left && e.X <=pbBtnOK.Left+pbBtnOK.Width &&
				e.Y >= pbBtnOK.Top && e.Y <=pbBtnOK.Top+pbBtnOK.Height  && !choiceFlag)
			{
				updatePressed = false;
				// Restarting the timer is harmless, since its tick only clears updatePressed again
				// and stops itself.
				tmrChoice.Enabled = true;	
				Invalidate(new Rectangle(pbBtnOK.Left, pbBtnOK.Top, pbBtnOK.Width, pbBtnOK.Height));
			}
		}

		#endregion
		private void tmrSoundPoll_Tick(object sender, System.EventArgs e)
		{
			// Both branches do the same, so the first tick after a press clears the pressed image
			// and stops the timer, whatever the playback state.
			if (p.isSteelPlaying && playPressed) {
				playPressed = false;
				Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnStop.Height));			
				tmrSoundPoll.Enabled = false;
			}
			else if (!p.isSteelPlaying && playPressed) {
				playPressed = false;
				Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnStop.Height));
				tmrSoundPoll.Enabled = false;
			}
			
		}

		/// <summary>
		/// Fires once per enable: it returns the OK image to normal and switches the timer off.
		/// </summary>
		private void tmrChoice_Tick(object sender, System.EventArgs e)
		{
			updatePressed = false;
			Invalidate(new Rectangle(pbBtnOK.Left, pbBtnOK.Top, pbBtnOK.Width, pbBtnOK.Height));												
			tmrChoice.Enabled = false;
			
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Closes only this form after stopping playback, unlike menuItem1.
			p.stopMusic();
			Close();
		}

		/// <summary>
		/// Exits the whole application, while menuItem2 only closes this form. Both stop playback
		/// first. Application.Exit inside this modal loop ends the loop only under Mono: Abort closes
		/// the form and asks frmMain to end the program.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			p.stopMusic();
			DialogResult = System.Windows.Forms.DialogResult.Abort;
		}
	}
}
