/*
 * A modal file browser form for choosing a path. It lists a directory with a "[..]" parent entry
 * first, then the subdirectories in brackets, then the files matching Filter, each group sorted by
 * name. Picking a directory lists it; picking a file copies its name into the text box. OK joins
 * the current directory with the typed name, can ask before overwriting an existing file, and
 * stores the full path for getFileName, while the close menu leaves it null. OnLoad lists the base
 * directory and starts watching for an incoming call or SMS, either of which closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;

namespace HyperTouch
{
	/// <summary>
	/// FileDialog.
	/// 파일 탐색기 Dialog.
	/// </summary>
	public class FileDialog : System.Windows.Forms.Form
	{
		const int Margin = 15;
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListBox lstFiles;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.MenuItem mnuClose;
		private System.Windows.Forms.MenuItem mnuOK;
		private System.Windows.Forms.Label lblDirectory;
		private Microsoft.WindowsCE.Forms.InputPanel inpKeyboard;

		private DirectoryInfo di;
		private String Filter = "*.*";
		private bool OverwriteWarning;
		private String ReturnString;
		private bool _noclick = true;

		private SystemState _incomingCallState;
		private SystemState _incomingMessageState;

		private string _baseDirectory;
		// The entries before this index are "[..]" and the directories.
		private int _directoryCount;
	
		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Releases the state watchers created in OnLoad.
				if (_incomingCallState != null) _incomingCallState.Dispose();
				if (_incomingMessageState != null) _incomingMessageState.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstFiles = new System.Windows.Forms.ListBox();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.mnuClose = new System.Windows.Forms.MenuItem();
			this.mnuOK = new System.Windows.Forms.MenuItem();
			this.lblDirectory = new System.Windows.Forms.Label();
			this.inpKeyboard = new Microsoft.WindowsCE.Forms.InputPanel();
			this.SuspendLayout();
			// 
			// lstFiles
			// 
			this.lstFiles.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
			this.lstFiles.Location = new System.Drawing.Point(28, 113);
			this.lstFiles.Name = "lstFiles";
			this.lstFiles.Size = new System.Drawing.Size(395, 282);
			this.lstFiles.TabIndex = 0;
			this.lstFiles.SelectedIndexChanged += new System.EventHandler(this.lstFiles_SelectedIndexChanged);
			// 
			// txtFileName
			// 
			this.txtFileName.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
			this.txtFileName.Location = new System.Drawing.Point(37, 415);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(333, 48);
			this.txtFileName.TabIndex = 1;
			this.txtFileName.GotFocus += new System.EventHandler(this.txtFileName_GotFocus);
			this.txtFileName.LostFocus += new System.EventHandler(this.txtFileName_LostFocus);
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.Add(this.mnuClose);
			this.mnuMain.MenuItems.Add(this.mnuOK);
			// 
			// mnuClose
			// 
			this.mnuClose.Text = "돌아가기";
			this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
			// 
			// mnuOK
			// 
			this.mnuOK.Text = "확인";
			this.mnuOK.Click += new System.EventHandler(this.mnuOK_Click);
			// 
			// lblDirectory
			// 
			this.lblDirectory.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
			this.lblDirectory.Location = new System.Drawing.Point(28, 37);
			this.lblDirectory.Name = "lblDirectory";
			this.lblDirectory.Size = new System.Drawing.Size(200, 40);
			// 
			// FileDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(480, 696);
			this.Controls.Add(this.lblDirectory);
			this.Controls.Add(this.txtFileName);
			this.Controls.Add(this.lstFiles);
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mnuMain;
			this.Name = "FileDialog";
			this.ResumeLayout(false);
		}
		#endregion

		#region Constructor
		/// <summary>
		/// FileDialog Constructor.
		/// </summary>
		/// <param name="directory">기본 Directory(HomeDirectory로 동작한다.)</param>
		public FileDialog(String directory)
		{
			//
			// WinForm 개체 생성자 호출
			//
			
			_baseDirectory	= directory;
			_sc = new StringComparer();

			InitializeComponent();

			// Layout 
			lblDirectory.Top = Margin;
			lblDirectory.Left = Margin;
			// Subtracting 30 leaves Margin (15) on both sides.
			lblDirectory.Width = this.Width - 30;

			txtFileName.Left = Margin;
			txtFileName.Top = lblDirectory.Height + 30;
			txtFileName.Width = this.Width - 30;

			lstFiles.Left = Margin;
			// Stacks label, text box and list with Margin gaps: 15 + label height + 15 + text box
			// height + 15.
			lstFiles.Top = lblDirectory.Height + txtFileName.Height + 45;
			lstFiles.Width = this.Width - 30;
			// The list fills the form down to Margin above the bottom.
			lstFiles.Height = this.Height - lstFiles.Top - Margin;
		}
		#endregion
		#region Misc methods

		private StringComparer _sc;
		public class StringComparer : System.Collections.IComparer
		{
			/// <summary>
			/// Both arguments must be the same type. Anything other than a DirectoryInfo or
			/// FileInfo compares equal (0).
			/// </summary>
			public int Compare(Object x, Object y)
			{
				if(x is DirectoryInfo)
					return (((DirectoryInfo)x).Name).CompareTo( ((DirectoryInfo)y).Name );
				else if(x is FileInfo)
					return (((FileInfo)x).Name).CompareTo( ((FileInfo)y).Name );
				return 0;
			}
		}

		private void gotoDirectory(String directory)
		{
			//
			// 입력된 디렉토리의 파일 및 폴더정보를 리스트뷰에 출력한다.
			// 문제발생시 FileDialog를 닫고 리턴한다.
			//

			try
			{
				// On failure the form is closed and the previous listing and di are left as they
				// were.
				di = new DirectoryInfo(directory);
			}
			catch
			{
				MessageBox.Show("디렉토리 정보가 잘못 전달되었습니다." + directory);
				Close();
				return;
			}
			
			// Dir path 출력
			lblDirectory.Text = di.FullName;
			
			// 리스트에 추가 _ 갱신
			lstFiles.BeginUpdate();
			lstFiles.Items.Clear();
			// The root "\\" has no parent, so it gets no "[..]" entry.
			if( di.FullName != "\\")
				lstFiles.Items.Add("[..]");
			
			// Directories and files are each sorted by name. Directories are listed first, wrapped
			// in brackets; selection tells them apart from files by their place in the list.
			DirectoryInfo[] dirs;
			try
			{
				dirs = di.GetDirectories();
			}
			catch
			{
				lstFiles.EndUpdate();
				MessageBox.Show("디렉토리 정보가 잘못 전달되었습니다." + directory);
				Close();
				return;
			}
			Array.Sort(dirs, _sc);
			foreach (DirectoryInfo e in dirs)
				lstFiles.Items.Add("[" + e.Name + "]");
			// Includes "[..]" when present: in "\Docs" with two subfolders this is 3.
			_directoryCount = lstFiles.Items.Count;

			{
				// Filter is applied at listing time, so a setFilter call after this affects only
				// the next listing.
				FileInfo[] files = di.GetFiles(Filter);
				Array.Sort(files, _sc);
				foreach (FileInfo e in files)
					lstFiles.Items.Add(e.Name);

				lstFiles.EndUpdate();
			}
		}
		#endregion

		#region Events
		protected override void OnLoad(EventArgs e)
		{
			gotoDirectory(this._baseDirectory);
			_incomingCallState = new SystemState(SystemProperty.PhoneIncomingCall);
			_incomingCallState.Changed += new ChangeEventHandler(_incomingCallState_Changed);
			_incomingMessageState = new SystemState(SystemProperty.CommSmsReceivedInbox);
			// Both state changes share one handler, which closes the form without setting a
			// result.
			_incomingMessageState.Changed += new ChangeEventHandler(_incomingCallState_Changed);
		}

		private void _incomingCallState_Changed(object sender, ChangeEventArgs args)
		{
			Close();
		}

		public void setFilter(String f)
		{
			Filter = f;
		}

		public String getFileName()
		{
			return ReturnString;
		}

		public void setOverwriteWarning(bool b)
		{
			OverwriteWarning = b;
		}

		private void mnuClose_Click(object sender, System.EventArgs e)
		{
			ReturnString = null;

			Close();
		}

		private void mnuOK_Click(object sender, System.EventArgs e)
		{
			FileInfo ff = new FileInfo(this.di.FullName + "\\" + txtFileName.Text);
			// Prompts only when the overwrite warning is enabled; the default button is No.
			if(OverwriteWarning && ff.Exists)
			{
				DialogResult result = MessageBox.Show(ff.Name + " 파일이 존재합니다. 덮어쓰시겠습니까?",
					"주의",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Exclamation,
					MessageBoxDefaultButton.Button2
					);
				if(result == DialogResult.No) 
					return;
			}

			ReturnString = ff.FullName;
			Close();
		}

		private void lstFiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Entries before _directoryCount are "[..]" or directories, and the rest are files.
			if (lstFiles.SelectedIndex >= 0 && lstFiles.SelectedIndex < _directoryCount)
			{
				// The brackets are stripped from the entry.
				String dirName = lstFiles.Text.Substring(1, lstFiles.Text.Length - 2);
				if (dirName == "..")
					gotoDirectory(di.Parent.FullName);
				else
				{
					// At the root the separator is already present: "\" + "Temp" gives "\Temp".
					if (di.FullName == "\\")
						gotoDirectory(di.FullName + dirName);
					else
						gotoDirectory(di.FullName + "\\" + dirName);
				}
			}
			else
				txtFileName.Text = lstFiles.Text;
		} 

		
		private void txtFileName_GotFocus(object sender, System.EventArgs e)
		{
			// The soft keyboard is shown only while the file name box has focus.
			inpKeyboard.Enabled = true;
		}

		private void txtFileName_LostFocus(object sender, System.EventArgs e)
		{
			inpKeyboard.Enabled = false;
		}


		#endregion
	}
}
