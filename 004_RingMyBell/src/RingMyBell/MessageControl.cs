/*
 * A panel shown for one chosen file lets the user pick how the parent dialog should handle it. The
 * constructor checks the file's folder against a device-dependent list of ringtone folders. It
 * then fills the question and the three option captions from the carrier string, whether the
 * folder matched, and the file extension. The radio handlers record the pick in choiceNum, and the
 * two buttons pass that number, the file and the carrier string to the parent's processBell.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using LightWeightComponent;

namespace RingMyBell
{
	/// <summary>
	/// Form1에서 파일을 선택하고 전송하기를 눌렀을 때 나타나는 화면을 구성하고 있는 UserControl Class
	/// </summary>
	public class MessageControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton rbBtn3;
		private System.Windows.Forms.RadioButton rbBtn2;
		private System.Windows.Forms.RadioButton rbBtn1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label lbQuest;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Starts at 1 because rbBtn1 is checked in InitializeComponent before its CheckedChanged
		/// handler is attached, so no event reports that first selection.
		/// </summary>
		private int choiceNum=1;
		private string compParam="";

		/// <summary>
		/// Dialog that created this control and receives the user's choice through processBell.
		/// </summary>
		private FrmFileDialog fd;
		private System.IO.FileInfo fi;
		//Constructor-------------------Start

		public MessageControl( FrmFileDialog parent, System.IO.FileInfo fi, string company)
		{
			fd = parent;
			this.fi = fi;
			bool flag = false;

			// Must run before setMessage, which writes into lbQuest and the radio buttons created
			// here.
			InitializeComponent();

			// Turns forward slashes into backslashes so the exact-match folder comparisons in
			// chkDirectroy work for either separator, e.g. "/Application Data/Sounds" becomes
			// "\Application Data\Sounds".
			string dInfo = fi.DirectoryName.Replace('/', '\\');

			flag 		 = chkDirectroy(dInfo);

            string ext   = fi.Extension;

			compParam = company;
			setMessage(company, flag, ext);

            fd.Focus();
		}//constructor---End

		#region Dispose( bool disposing )
		/// <summary> 
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}//Dispose( bool disposing )
		#endregion Dispose( bool disposing )

		#region Implementation.InitializeComponent
		private void InitializeComponent()
		{
			this.rbBtn3 = new System.Windows.Forms.RadioButton();
			this.rbBtn2 = new System.Windows.Forms.RadioButton();
			this.rbBtn1 = new System.Windows.Forms.RadioButton();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.lbQuest = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// rbBtn3
			// 
			this.rbBtn3.Font = new Font("Tahoma",10f, FontStyle.Regular);
			this.rbBtn3.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.rbBtn3.Location = new System.Drawing.Point(22, 288);
			this.rbBtn3.Name = "rbBtn3";
			this.rbBtn3.Size = new System.Drawing.Size(432, 37);
			this.rbBtn3.TabIndex = 0;
			this.rbBtn3.TabStop = false;
			this.rbBtn3.Text = "pkg로 확장명 변경";
			this.rbBtn3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// rbBtn2
			// 
			this.rbBtn2.Font = new Font("Tahoma",10f, FontStyle.Regular);
			this.rbBtn2.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.rbBtn2.Location = new System.Drawing.Point(21, 244);
			this.rbBtn2.Name = "rbBtn2";
			this.rbBtn2.Size = new System.Drawing.Size(433, 40);
			this.rbBtn2.TabIndex = 1;
			this.rbBtn2.TabStop = false;
			this.rbBtn2.Text = "같은 이름의 pkg 파일로 복사";
			this.rbBtn2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// rbBtn1
			// 
			this.rbBtn1.Checked = true;
			this.rbBtn1.Font = new Font("Tahoma",10f, FontStyle.Regular);
			this.rbBtn1.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.rbBtn1.Location = new System.Drawing.Point(21, 202);
			this.rbBtn1.Name = "rbBtn1";
			this.rbBtn1.Size = new System.Drawing.Size(433, 39);
			this.rbBtn1.TabIndex = 2;
			this.rbBtn1.Text = "                                                                             ";
			this.rbBtn1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.Gray;
			this.button1.Font = new Font("Tahoma",10f, FontStyle.Bold);
			this.button1.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.button1.Location = new System.Drawing.Point(92, 349);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(122, 54);
			this.button1.TabIndex = 4;
			this.button1.Text = "확인";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Gray;
			this.label1.Font = new Font("Tahoma",11f, FontStyle.Regular);
			this.label1.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.label1.Location = new System.Drawing.Point(1, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(471, 39);
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.Color.Gray;
			this.button2.Font = new Font("Tahoma",10f, FontStyle.Bold);
			this.button2.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.button2.Location = new System.Drawing.Point(255, 349);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(122, 54);
			this.button2.TabIndex = 6;
			this.button2.Text = "취소";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// lbQust
			// 
			this.lbQuest.BackColor = System.Drawing.Color.Black;
			this.lbQuest.Font = new Font("Tahoma",10f, FontStyle.Regular);
			this.lbQuest.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.lbQuest.Location = new System.Drawing.Point(24, 57);
			this.lbQuest.Name = "lbQuest";
			this.lbQuest.Size = new System.Drawing.Size(430, 142);
			this.lbQuest.Text = "  ";
			this.lbQuest.ParentChanged += new System.EventHandler(this.lbQust_ParentChanged);
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Gray;
			this.label3.Font = new Font("Tahoma",10f, FontStyle.Regular);
			this.label3.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.label3.Location = new System.Drawing.Point(21, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(128, 36);
			this.label3.Text = "알림";
			// 
			// MessageControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Black;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lbQuest);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.rbBtn1);
			this.Controls.Add(this.rbBtn2);
			this.Controls.Add(this.rbBtn3);
			this.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.Name = "MessageControl";
			this.Size = new System.Drawing.Size(470, 440);
            this.ResumeLayout(false);

		}//InitializeComponent---<End
		#endregion

		#region Implementation.chkDirecroty
		/// <summary>
		/// 선택한 파일 위치에 따른 Directory 정보 확인
		/// </summary>
		private bool chkDirectroy(string dInfo)
		{
			bool flag = false;			
			// The two device branches accept different folder lists. Only "\My Documents\내 벨 소리"
			// and "\Application Data\Sounds" appear in both.
			if (DeviceOemModel.getDeviceModel().Nick != DeviceOemModel.DeviceNick.OZOMNIA)
			{
				// Comparisons are exact and case-sensitive, so a trailing backslash or a different
				// letter case gives false.
				if ( dInfo.Equals("\\My Documents\\내 벨 소리")
					|| dInfo.Equals("\\Application Data\\Sounds")
					|| dInfo.Equals("\\My Storage\\My Documents\\내 벨 소리")
					|| dInfo.Equals("\\MITs Store\\My Documents\\내 벨 소리")) flag = true;
			}

			else if (DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OZOMNIA)
			{
				if ( dInfo.Equals("\\My Documents\\내 벨 소리")
					|| dInfo.Equals("\\Application Data\\Sounds")
					|| dInfo.Equals("\\LGT Storage\\My Documents\\내 벨 소리")
					|| dInfo.Equals("\\LGT Storage"))
					
					flag = true;
			}
			return flag;
		}//chkDirectory()---End
		#endregion Implementation.chkDirecroty

		#region Implementation.setMessage
		/// <summary>
		/// Client에서 선택한 파일 위치, 확장명, Company 정보에 따른 화면 정보를 구성한다.
		/// </summary>
		private void setMessage(string company, bool cFlag, string extenstion)
		{
            // For "kt" with a matching folder, the conversion prompt is shown whatever the
            // extension is.
            if (company.Equals("kt"))
			{
				if(cFlag)
				{
					lbQuest.Text = "mp3 파일은 pkg 파일로 변환해야 사용할 수 있습니다.  변환 방법을 선택해 주세요.";
					rbBtn1.Text  = "mybell.pkg로 파일복사";
					rbBtn2.Text  = "같은 이름의 pkg 파일로 복사";
					rbBtn3.Text  = "복사하지 않고 pkg로 변환";
					return;
				}
			}
			// The ".mp3" test is case-sensitive, so ".MP3" falls through to the non-mp3 "kt"
			// branch below.
			if ( company.Equals("kt")&& cFlag == false  && extenstion.Equals(".mp3") )    
			{
					lbQuest.Text = "mp3를 pkg로 변환하여 지정된 위치에 복사합니다. 복사하지 않는 경우 '진동->벨소리' 전환시 매번 벨소리를 새로 설정하여야 합니다.";
					rbBtn1.Text  = "mybell.pkg로 파일복사";
					rbBtn2.Text  = "같은 이름의 pkg 파일로 복사";
					rbBtn3.Text  = "복사하지 않고 pkg로 변환";
					return;
			}
			if ( company.Equals("kt")&& cFlag == false  && !extenstion.Equals(".mp3") )    
			{
					lbQuest.Text = "선택한 파일을 지정된 위치에 복사합니다. 복사하지 않는 경우 '진동->벨소리' 전환시 매번 벨소리를 새로 설정하여야 합니다.";
					rbBtn1.Text  = "mybell.pkg로 파일복사";
					rbBtn2.Text  = "같은 파일명으로 복사";
					rbBtn3.Text  = "복사하지 않음";
					return;
			}
			// "skt" and "lgt" only change the captions when the folder did not match. Otherwise,
			// and for any other carrier string, the captions set in InitializeComponent stay.
			if ( company.Equals("skt") && cFlag==false )
			{
				lbQuest.Text = "선택한 파일을 지정된 위치에 복사합니다. 복사하지 않는 경우 '진동->벨소리' 전환시 매번 벨소리를 새로 설정하여야 합니다.";
				// Builds the target name from the real extension, e.g. ".wav" gives "mybell.wav로
				// 파일복사".
				rbBtn1.Text  = "mybell"+extenstion+"로 파일복사";
				rbBtn2.Text  = "같은 파일명으로 복사";
				rbBtn3.Text  = "복사하지 않음";
				return;
			}
			if ( company.Equals("lgt") && cFlag==false )
			{
				lbQuest.Text = "선택한 파일을 지정된 위치에 복사합니다. 복사하지 않는 경우 '진동->벨소리' 전환시 매번 벨소리를 새로 설정하여야 합니다.";
				rbBtn1.Text  = "mybell"+extenstion+"로 파일복사";
				rbBtn2.Text  = "같은 파일명으로 복사";
				rbBtn3.Text  = "복사하지 않음";
			}

		}//setMessage()---<End
		#endregion Implementation.setMessage

		#region Event Method
		/// <summary>
		/// Each handler sets choiceNum without reading the sender's Checked state.
		/// </summary>
		private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
		{
			choiceNum = 1;
		}//radioButton1_CheckedChanged---<End

		private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
		{
			choiceNum = 2;
		}//radioButton2_CheckedChanged---<End

		private void radioButton3_CheckedChanged(object sender, System.EventArgs e)
		{
			choiceNum = 3;
		}//radioButton3_CheckedChanged---<End

		private void button1_Click(object sender, System.EventArgs e)
		{
			if (choiceNum<1 && choiceNum>4 )
				MessageBox.Show("보기중 하나를 선택해주세요");
			fd.processBell(choiceNum, fi, compParam);
		}//button1_Click---<End

		private void button2_Click(object sender, System.EventArgs e)
		{
            // 4 is the value passed to processBell for cancel, outside the 1 to 3 range of the
            // radio options.
            choiceNum = 4;
			fd.processBell(choiceNum, fi, compParam);
		}//button2_Click---<End

		private void lbQust_ParentChanged(object sender, System.EventArgs e)
		{
		}
		#endregion Event Method

	}//endClass
}//endNamespace
