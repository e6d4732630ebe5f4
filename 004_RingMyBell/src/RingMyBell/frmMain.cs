/*
 * Shows the current ringtone name on a custom-painted screen, lets the user preview it, and opens
 * a file dialog to pick another one. The picture boxes are hidden after load and serve only as
 * image and bounds holders: OnPaint draws their images, and OnMouseDown/OnMouseUp hit-test their
 * rectangles. Preview goes through the aygshell sound calls: playMusicAPI opens and starts the
 * sound, and a worker thread running waitAndFire waits for it to end, clears isSteelPlaying and
 * repaints. Play and stop share one 1000 ms debounce through SafetyInterval. At startup an XML
 * config file may be written under appPath, and LoadConfiguration can read it back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using System.Reflection;

namespace RingMyBell
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		
		/// <summary>
		/// playMusicAPI calls SndOpen, SndGetWaitHandle and SndPlayAsync in that order; waitAndFire
		/// blocks on the wait handle and then passes the sound handle to SndClose.
		/// </summary>
		[DllImport("aygshell.dll")]
		private static extern UInt32 SndOpen(string pszSoundFile, ref IntPtr phSound);
		[DllImport("aygshell.dll")]
		private static extern UInt32 SndGetWaitHandle(IntPtr hSound, ref IntPtr phWait);
		[DllImport("aygshell.dll")]
		private static extern UInt32 SndPlayAsync(IntPtr hSound, UInt32 dwFlags);
		[DllImport("aygshell.dll")]
		private static extern UInt32 SndClose(IntPtr hSound);
		[DllImport("aygshell.dll")]
		private static extern UInt32 SndStop(int SoundScope, IntPtr hSound);
		/// <summary>
		/// waitAndFire passes -1 as the timeout, so the wait has no limit.
		/// </summary>
		[DllImport("coredll.dll", SetLastError=true)]
		private static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

		private const int SND_SCOPE_PROCESS= 0x00000001;  //SND_SCOPE_PROCESS causes the sound to be stopped automatically
		                                       // when the process that originated the sound terminates.
		IntPtr hSound; //Sound handle,

		/// <summary>
		/// Holds the TickCount of the last accepted play or stop. It starts at 0, so on a device
		/// whose tick count is still under 1000 the first play is ignored too.
		/// </summary>
		long SafetyInterval = 0;
		/// <summary>
		/// The "ringmybell" folder next to the executable; ringmybell_config.xml is read and
		/// written here.
		/// </summary>
		private string appPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\ringmybell";
		/// <summary>
		/// Filled by LoadConfiguration from the Value attribute of the RegistryValue element.
		/// </summary>
		public string regxmlVal = "";
		/// <summary>
		/// Ringtone name that OnPaint draws and a tap on the play area passes to playMusic; it is
		/// reloaded on load and after the file dialog closes.
		/// </summary>
		private string CurBell;
		private System.Drawing.Font fntMain;
		private System.Drawing.SolidBrush brsMain;
		/// <summary>
		/// Set when playback starts, and cleared by stopMusicAPI or by waitAndFire on the worker
		/// thread.
		/// </summary>
		public bool isSteelPlaying;
		/// <summary>
		/// True only when the last play or stop call passed the debounce and changed the playing
		/// state; the mouse handlers show a pressed image only in that case.
		/// </summary>
		public bool isIntevalChk;
		/// <summary>
		/// Pressed flags that OnPaint uses to choose the normal or "Over" image.
		/// </summary>
		private bool playPressed = false;
		private bool updatePressed = false;
		/// <summary>
		/// Set by LoadConfiguration from the RegistryChange element.
		/// </summary>
		public bool regChangeFlag = false;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pbBg;
		private System.Windows.Forms.TextBox tbCurBell;
		private System.Windows.Forms.PictureBox pbbtnChange;
		private System.Windows.Forms.PictureBox pbBtnExit;
		private System.Windows.Forms.PictureBox pbBtnPlay;
		private System.Windows.Forms.PictureBox pbBtnStop;
		/// <summary>
		/// Turns off the pressed play/stop image one tick after a press; see tmrPlay_tick.
		/// </summary>
		private System.Windows.Forms.Timer tmrPlay;
		private System.Windows.Forms.PictureBox pbBtnPlayOver;
		private System.Windows.Forms.PictureBox pbBtnStopOver;
		private System.Windows.Forms.PictureBox pbbtnChangeOver;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MainMenu mainMenu2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		
		// sound complete event.
		private IntPtr soundCompletePointer = IntPtr.Zero;

		/// <summary>
		/// resolveNoBell runs before InitializeComponent, which is safe only because it touches
		/// files and configuration, never controls.
		/// </summary>
		public frmMain()
		{
			// Font and brush used by OnPaint for the ringtone name.
			fntMain = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular);
			brsMain = new SolidBrush(Color.White);

			// deviceOEMModel setting

			resolveNoBell();

			InitializeComponent();
		}

		protected override void OnLoad(System.EventArgs e)
		{
			// On OMNIA2 or OZOMNIA devices where checkWMVersion is true, mainMenu2 (exit plus
			// settings) replaces the exit-only mainMenu1.
			if(DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2 || DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OZOMNIA)
			{
				if(checkWMVersion())
				{
					Menu = mainMenu2;
				}
			}
			// ImageReSize
			this.pbBg.Hide();

			// Must be set before the first paint, because OnPaint measures and draws this string.
			CurBell = Ringtone.getCurrentRingTone();
            
			// Each box is sized to its own image so the hit tests match what is drawn, then hidden
			// so that only OnPaint draws it.
			pbBtnPlay.Width = pbBtnPlay.Image.Width;
			pbBtnPlay.Height = pbBtnPlay.Image.Height;
			pbBtnPlay.Visible = false;

			pbBtnPlayOver.Width = pbBtnPlayOver.Image.Width;
			pbBtnPlayOver.Height = pbBtnPlayOver.Image.Height;
			pbBtnPlayOver.Visible = false;

			pbBtnStop.Width = pbBtnStop.Image.Width;
			pbBtnStop.Height = pbBtnStop.Image.Height;
			pbBtnStop.Visible = false;

			pbBtnStopOver.Width = pbBtnStopOver.Image.Width;
			pbBtnStopOver.Height = pbBtnStopOver.Image.Height;
			pbBtnStopOver.Visible = false;

			pbbtnChange.Width = pbbtnChange.Image.Width;
			pbbtnChange.Height = pbbtnChange.Image.Height;
			pbbtnChange.Visible = false;

			pbbtnChangeOver.Width = pbbtnChangeOver.Image.Width;
			pbbtnChangeOver.Height = pbbtnChangeOver.Image.Height;
			pbbtnChangeOver.Visible = false;

			pbBtnExit.Width = pbBtnExit.Image.Width;
			pbBtnExit.Height = pbBtnExit.Image.Height;
			pbBtnExit.Visible = false;
        
			base.OnLoad(e);
		}
		/// <summary>
		/// Ends the whole application when this form closes; base.OnClosed is not called.
		/// </summary>
		protected override void OnClosed(System.EventArgs e)
		{
			Application.Exit();
			
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics OnPaintGraphics = e.Graphics;

			OnPaintGraphics.DrawImage(pbBg.Image, pbBg.Left, pbBg.Top);

			OnPaintGraphics.DrawImage(pbBtnExit.Image, pbBtnExit.Left, pbBtnExit.Top);

			// Four states select the image: idle and unpressed shows play, and playing and
			// unpressed shows stop. Pressing play starts playback, so playing and pressed shows
			// PlayOver; pressing stop ends it, so idle and pressed shows StopOver. Both "Over"
			// images are drawn at pbBtnPlay's position, not at their own.
			if(!isSteelPlaying && !playPressed) // 음악 재생 X, btn off
			{
				OnPaintGraphics.DrawImage(pbBtnPlay.Image, pbBtnPlay.Left, pbBtnPlay.Top);
			}
			else if(isSteelPlaying && playPressed)
			{
				OnPaintGraphics.DrawImage(pbBtnPlayOver.Image, pbBtnPlay.Left, pbBtnPlay.Top);
			}
			else if(isSteelPlaying && !playPressed)  // 음악 재생 O, btn off
			{
				OnPaintGraphics.DrawImage(pbBtnStop.Image, pbBtnStop.Left, pbBtnStop.Top);
			}
			else if(!isSteelPlaying && playPressed)
			{
				OnPaintGraphics.DrawImage(pbBtnStopOver.Image, pbBtnPlay.Left, pbBtnPlay.Top);
			}

			//  change 버튼인지 아닌지 체크
			if(!updatePressed)
			{
				OnPaintGraphics.DrawImage(pbbtnChange.Image, pbbtnChange.Left, pbbtnChange.Top);
			}
			else
			{
				OnPaintGraphics.DrawImage(pbbtnChangeOver.Image, pbbtnChange.Left, pbbtnChange.Top);
			}


			// While the name is wider than tbCurBell, its first character is dropped and "..." +
			// remainder is measured again. The first check measures the name without the dots.
			string strToDraw = CurBell;
			bool indication = false;

			SizeF tempSizef = OnPaintGraphics.MeasureString(CurBell, fntMain);
			while(tempSizef.Width > tbCurBell.Width)
			{
				strToDraw = strToDraw.Substring(1, strToDraw.Length - 1);
				indication = true;
				tempSizef = OnPaintGraphics.MeasureString("..." + strToDraw, fntMain);
			
			}
			if(indication)
			{
				// The x position subtracts the text width from the right edge of tbCurBell, so the
				// truncated text ends flush right and the end of the name stays visible.
				OnPaintGraphics.DrawString("..." + strToDraw, fntMain, brsMain, tbCurBell.Left + tbCurBell.Width - tempSizef.Width, tbCurBell.Top);
			}
			else
			{
				OnPaintGraphics.DrawString(strToDraw, fntMain, brsMain, tbCurBell.Left, tbCurBell.Top);
			}

			// Calling the base class OnPaint
			base.OnPaint(e);
		}

		/// <summary>
		/// Hit tests include the right and bottom edges. A press on change only stops music and
		/// shows the pressed image; the dialog opens on release.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			// change, play, stop, exit 버튼으로 바꾸기
			if( e.X >= pbbtnChange.Left && e.X <= pbbtnChange.Left + pbbtnChange.Width && e.Y >= pbbtnChange.Top && e.Y <= pbbtnChange.Top + pbbtnChange.Height)
			{
				stopMusic();
				updatePressed = true;

				this.Invalidate(new Rectangle(pbbtnChange.Left, pbbtnChange.Top, pbbtnChange.Width, pbbtnChange.Height));
			}
			else if(e.X >= pbBtnPlay.Left && e.X <= pbBtnPlay.Left + pbBtnPlay.Width && e.Y >= pbBtnPlay.Top && e.Y <= pbBtnPlay.Top + pbBtnPlay.Height)
			{
				// The play area toggles: it starts playback when idle and stops it otherwise.
				if(!isSteelPlaying)
				{
					playMusic(CurBell);
				}
				else
				{
					stopMusic();
				}
				// The pressed image and the timer are used only when the call was accepted; a tap
				// within the debounce window shows nothing.
				if(isIntevalChk)
				{
					playPressed = true;
					this.Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnStop.Height));
					tmrPlay.Enabled = true;
				}
			}
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			// Releasing on change clears the pressed image, then opens FrmFileDialog modally with
			// a list of extensions that depends on the device model.
			if( e.X >= pbbtnChange.Left && e.X <= pbbtnChange.Left + pbbtnChange.Width && e.Y >= pbbtnChange.Top && e.Y <= pbbtnChange.Top + pbbtnChange.Height)
			{
				updatePressed = false;
				this.Invalidate(new Rectangle(pbbtnChange.Left, pbbtnChange.Top, pbbtnChange.Width, pbbtnChange.Height));

				// 3.5 파일 검색제한
				// 핸드백에 따라 제한을 두는 기준의 차이점이 있음(강제회전등의 적용으로 인한..)
				// 보완사항 발견시 아래쪽 방식을 적용하되 array 값만 조정해줄 수 있도록함
				DialogResult result;
				if(DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.SHOWOMNIA)
				{
					result = new FrmFileDialog(new string[]{".mp3",".pkg"}, this).ShowDialog();
				}
				else
				{
					result = new FrmFileDialog(new string[]{".dcf",".mp3",".wma",".pkg",".mmf",".wav",".ogg",".mid",".asf",".m4a",".mp4",".amr",".awb",".aac"}, this).ShowDialog();
				}
				// The dialog's 종료 ends the program.
				if (result == DialogResult.Abort) { Application.Exit(); return; }

				// Re-reads the ringtone name, since the dialog may have changed it.
				CurBell = Ringtone.getCurrentRingTone();
				
			}
			else if(e.X >= pbBtnExit.Left && e.X <= pbBtnExit.Left + pbBtnExit.Width && e.Y >= pbBtnExit.Top && e.Y <= pbBtnExit.Top + pbBtnExit.Height)
			{
				// Stops playback before closing; OnClosed then exits the application.
				stopMusic();
				Close();
			}
			else if(e.X >= pbBtnPlay.Left && e.X <= pbBtnPlay.Left + pbBtnPlay.Width && e.Y >= pbBtnPlay.Top && e.Y <= pbBtnPlay.Top + pbBtnPlay.Height)
			{
				if(isIntevalChk)
				{
					playPressed = false;
					this.Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnPlay.Height));
					// Holds the UI thread for 100 ms after the release.
					System.Threading.Thread.Sleep(100);
				}
			}
			base.OnMouseUp(e);
		}
		
		/// <summary>
		/// Writes a configuration only on OMNIA2 with build 21872, and only when the config file
		/// does not exist yet.
		/// </summary>
		private void resolveNoBell()
		{
			if(DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2)
			{
				// WM 버전확인
				if(checkWMVersion())
				{
					if(isConfigFileMissing())
					{
						CreateConfiguration();
					}
				}
			}

		}

		/// <summary>
		/// Returns true if any direct child of the root element has the given name. A load error
		/// shows a message and returns false, but the file is opened before the try block, so a
		/// failure to open it is not caught here.
		/// </summary>
		private bool IsXmlNode(string NodeName)
		{
			bool retVal = false;

			XmlDocument doc = new XmlDocument();
			XmlReader xmlreader = XmlReader.Create(appPath + "\\ringmybell_config.xml");

			try{
				doc.Load( xmlreader );
				xmlreader.Close();
				XmlElement xmlElement = doc.DocumentElement;
				for(int i = 0 ; i < xmlElement.ChildNodes.Count ; i++)
				{
					XmlNode xmlnode = xmlElement.ChildNodes[ i ] ;
					if(xmlnode.Name == NodeName)
					{
						retVal = true;
					}
					xmlnode = xmlnode.NextSibling;
				}
			}
			catch(Exception e)
			{
				MessageBox.Show("설정 파일을 불러오는 중 오류가 발생했습니다. 파일이 삭제되었는지 확인해 주시기 바랍니다.");
			}
			return retVal;
		}

		public void ModifierConfiguration(string regFlag)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load( appPath + "\\ringmybell_config.xml" );
			XmlElement newNode = doc.CreateElement("ModifyBasicReg");

			XmlWriter fo = XmlWriter.Create( appPath + "\\ringmybell_config.xml" );
			doc.WriteContentTo( fo );
			fo.Close();
		}

		/// <summary>
		/// Reads the current value from Ringtone.getCurrentMp3 and, unless it is already
		/// "beatnikfile", sets it to "beatnikfile". It then writes the old value and whether it
		/// changed it. Example: if the old value is a.mp3, the file gets RegistryValue
		/// Value="a.mp3" and RegistryChange Value="True". Any exception is swallowed, so a failure
		/// leaves no file and shows no message.
		/// </summary>
		public void CreateConfiguration()
		{
			XmlDocument doc = new XmlDocument();
			bool saveFlat = true;
			string beatnikfile = "beatnikfile";

			
			try
			{
				string currentRingTone = Ringtone.getCurrentMp3();

				if(currentRingTone.Equals(beatnikfile))
				{
					saveFlat = false;
				}
				if(saveFlat)
				{
					Ringtone.setCurrentMp3(beatnikfile);
				}

				XmlElement Configure = doc.CreateElement( "Configure" );

				doc.AppendChild(Configure);
        
				XmlElement elem = doc.CreateElement("ConfigurationXML");
				elem.SetAttribute("Value", "ringmybell_config.xml");

				Configure.AppendChild(elem);

				elem = doc.CreateElement("RegistryValue");
				elem.SetAttribute("Value", string.Format("{0}", currentRingTone));

				Configure.AppendChild(elem);

				elem = doc.CreateElement("RegistryChange");
				// A bool formatted this way becomes "True" or "False", which Boolean.Parse in
				// LoadConfiguration accepts.
				elem.SetAttribute("Value", string.Format("{0}", saveFlat));

				Configure.AppendChild(elem);
			
				// 디렉토리 확인
				DirectoryInfo di = new DirectoryInfo(appPath);
				// The folder is created before the writer opens the file inside it.
				if(!di.Exists)
				{
					di.Create();
				}

				XmlWriter fo = XmlWriter.Create( appPath + "\\ringmybell_config.xml" );
				doc.WriteContentTo( fo );
				fo.Close();
			}
			catch(Exception e)
			{
			}
		}

		// OM2에 한해서만.... 재부팅 후 적용을 위하여 체크..
		private bool checkWMVersion()
		{
			// Only the build number is compared; major and minor version are ignored.
			OperatingSystem os = Environment.OSVersion;
			// Check if running on Windows Mobile.
			
			// OM3.0 polaris 21872
			// OM3.0 bliss   23067
			// OM3.1         23103
			// OM3.5         else

			if(os.Version.Build == 21872) // polaris
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Creates the file first if it is missing, then copies the RegistryValue and
		/// RegistryChange attributes into the public fields; if an element repeats, the last one
		/// wins. A missing file, bad XML or missing Value attribute ends in the catch, and the
		/// fields keep their previous values.
		/// </summary>
		public void LoadConfiguration()
		{
			XmlDocument doc = new XmlDocument();
			
			// 파일체크
			FileInfo fi = null;

			fi = new FileInfo(appPath + "\\ringmybell_config.xml");
			if(!fi.Exists)
			{
				CreateConfiguration();
			}

			

			try
			{
				XmlReader xmlreader = XmlReader.Create(appPath + "\\ringmybell_config.xml");
				doc.Load( xmlreader );
				xmlreader.Close();
				XmlElement xmlElement = doc.DocumentElement;
				for(int i = 0 ; i < xmlElement.ChildNodes.Count ; i++)
				{
					XmlNode xmlnode = xmlElement.ChildNodes[ i ] ;
					if(xmlnode.Name == "RegistryValue")
					{
						regxmlVal = xmlnode.Attributes.GetNamedItem("Value").Value;
					}
					if(xmlnode.Name == "RegistryChange")
					{
						regChangeFlag = Boolean.Parse(xmlnode.Attributes.GetNamedItem("Value").Value);
					}
					xmlnode = xmlnode.NextSibling;
				}
			}
			catch(Exception e)
			{
				MessageBox.Show("설정 파일을 불러오는 중 오류가 발생했습니다. 파일이 삭제되었는지 확인해 주시기 바랍니다.");
			}
		}

		private bool isConfigFileMissing()
		{
			
			FileInfo fi = null;

			fi = new FileInfo(appPath + "\\ringmybell_config.xml");
			if(!fi.Exists)
			{
				return true;
			}
			return false;
		}


		public void playMusic(string MusicFile)
		{
			// The extension test takes the last three characters, case-insensitive; a name shorter
			// than three characters makes Substring throw.
			if(MusicFile.Substring(MusicFile.Length-3, 3).ToLower() == "mp4")
			{
				System.Windows.Forms.MessageBox.Show("mp4 형식은 미리듣기가 되지 않습니다. 벨소리 선택후 정상적으로 벨소리가 등록되었는지 확인하시기 바랍니다." );
			}
			else
			{
				playMusicAPI(MusicFile);
			}
		}
		public void stopMusic()
		{
			stopMusicAPI();
		}
		/// <summary>
		/// Runs on its own thread per playback, so the infinite wait does not block the UI.
		/// Invalidate must not be called from this thread, so the repaint is marshalled with
		/// BeginInvoke.
		/// </summary>
		private void waitAndFire()
		{
			WaitForSingleObject (soundCompletePointer , -1);

			isSteelPlaying = false;
			SndClose(hSound);
			// The play image (here and in the file dialog over this form) is repainted from the UI
			// thread; a form already closed needs none.
			try
			{
				BeginInvoke(new EventHandler(delegate { foreach (Form f in Application.OpenForms) f.Invalidate(); }));
			}
			catch(InvalidOperationException)
			{
			}
		}
		private void playMusicAPI(string MusicFile)
		{
			// Cleared first, so any early return reports that nothing changed.
			isIntevalChk = false;
			// Calls less than 1000 ms after the last play or stop are ignored. For example, with a
			// TickCount of 5400 and a SafetyInterval of 5000, 400 < 1000, so the method returns
			// with isIntevalChk still false and the caller shows no pressed state. The difference is
			// taken unsigned, so it stays right once the tick count wraps negative after ~24.9 days.
			if((uint)(Environment.TickCount - SafetyInterval) < 1000)
			{
				return;
			}
			SafetyInterval = Environment.TickCount;
			// When playback is already running, the call still refreshes SafetyInterval but leaves
			// isIntevalChk false.
			if(!isSteelPlaying)
			{
				// Set before SndOpen, so the flag already reads true while the sound is being
				// opened and started.
				isSteelPlaying = true;  //기기의 음원큐가 Polling형태가 아니라 Event 형태라 Global 변수로 상태값 변환
				SndOpen(MusicFile, ref hSound);
				SndGetWaitHandle(hSound, ref soundCompletePointer);
				SndPlayAsync(hSound, 0);  //크리티컬 이슈 발생 18-OCT-2009 재생종료직후 버튼 활성화
				isIntevalChk = true;
				// A new waiter thread starts for each accepted play.
				new System.Threading.Thread( new System.Threading.ThreadStart( waitAndFire ) ).Start( );
			}
		}

		/// <summary>
		/// Uses the same debounce as play. For example, play accepted at tick 10000 and stop at
		/// 10600 gives 600 &lt; 1000, so the stop is ignored and the sound keeps playing.
		/// </summary>
		private void stopMusicAPI()
		{
			isIntevalChk = false;
			if((uint)(Environment.TickCount - SafetyInterval) < 1000)
			{
				return;
			}
			SafetyInterval = Environment.TickCount;
			if(isSteelPlaying)
			{
				isSteelPlaying = false;
				isIntevalChk = true;
				// Stops sounds with process scope and a zero handle; hSound itself is closed only
				// in waitAndFire.
				SndStop(SND_SCOPE_PROCESS, IntPtr.Zero);
			}
		}

		/// <summary>
		/// Both branches do the same thing, so whenever playPressed is set, the first tick restores
		/// the normal image and turns the timer off, whether or not sound is playing.
		/// </summary>
		private void tmrPlay_tick(object sender, EventArgs e)
		{
			if(isSteelPlaying && playPressed)
			{
				playPressed = false;
				this.Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnStop.Height));
				tmrPlay.Enabled = false;
			}
			else if(!isSteelPlaying && playPressed)
			{
				playPressed = false;
				this.Invalidate(new Rectangle(pbBtnPlay.Left, pbBtnPlay.Top, pbBtnPlay.Width, pbBtnStop.Height));
				tmrPlay.Enabled = false;
			}
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			stopMusic();
			Application.Exit();
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
		
		}

		private void menuItem3_Click(object sender, EventArgs e)
		{
			stopMusic();
			Application.Exit();
		}

		/// <summary>
		/// Stops playback, then shows RegNotice modally; the using block disposes it afterwards.
		/// </summary>
		private void menuItem4_Click(object sender, EventArgs e)
		{
			stopMusic();
			using (RegNotice dialog = new RegNotice())
			{
				dialog.ShowDialog();
				dialog.Close();
			}
		}
	}
}
