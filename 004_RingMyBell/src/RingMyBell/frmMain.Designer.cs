using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RingMyBell
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.pbBg = new System.Windows.Forms.PictureBox();
            this.tbCurBell = new System.Windows.Forms.TextBox();
            this.pbbtnChange = new System.Windows.Forms.PictureBox();
            this.pbBtnExit = new System.Windows.Forms.PictureBox();
            this.pbBtnPlay = new System.Windows.Forms.PictureBox();
            this.pbBtnStop = new System.Windows.Forms.PictureBox();
            this.pbBtnPlayOver = new System.Windows.Forms.PictureBox();
            this.pbBtnStopOver = new System.Windows.Forms.PictureBox();
            this.pbbtnChangeOver = new System.Windows.Forms.PictureBox();
            this.tmrPlay = new System.Windows.Forms.Timer();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mainMenu2 = new System.Windows.Forms.MainMenu();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // pbBg
            // 
            this.pbBg.BackColor = System.Drawing.Color.Black;
            this.pbBg.Image = ((System.Drawing.Image)(resources.GetObject("pbBg.Image")));
            this.pbBg.Location = new System.Drawing.Point(0, 0);
            this.pbBg.Name = "pbBg";
            this.pbBg.Size = new System.Drawing.Size(91, 116);
            // 
            // tbCurBell
            // 
            this.tbCurBell.BackColor = System.Drawing.Color.Black;
            this.tbCurBell.ForeColor = System.Drawing.Color.White;
            this.tbCurBell.Location = new System.Drawing.Point(19, 104);
            this.tbCurBell.Name = "tbCurBell";
            this.tbCurBell.Size = new System.Drawing.Size(432, 41);
            this.tbCurBell.TabIndex = 5;
            this.tbCurBell.Visible = false;
            // 
            // pbbtnChange
            // 
            this.pbbtnChange.Image = ((System.Drawing.Image)(resources.GetObject("pbbtnChange.Image")));
            this.pbbtnChange.Location = new System.Drawing.Point(12, 622);
            this.pbbtnChange.Name = "pbbtnChange";
            this.pbbtnChange.Size = new System.Drawing.Size(460, 65);
            // 
            // pbBtnExit
            // 
            this.pbBtnExit.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnExit.Image")));
            this.pbBtnExit.Location = new System.Drawing.Point(425, 16);
            this.pbBtnExit.Name = "pbBtnExit";
            this.pbBtnExit.Size = new System.Drawing.Size(38, 21);
            // 
            // pbBtnPlay
            // 
            this.pbBtnPlay.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnPlay.Image")));
            this.pbBtnPlay.Location = new System.Drawing.Point(331, 159);
            this.pbBtnPlay.Name = "pbBtnPlay";
            this.pbBtnPlay.Size = new System.Drawing.Size(110, 47);
            // 
            // pbBtnStop
            // 
            this.pbBtnStop.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnStop.Image")));
            this.pbBtnStop.Location = new System.Drawing.Point(331, 159);
            this.pbBtnStop.Name = "pbBtnStop";
            this.pbBtnStop.Size = new System.Drawing.Size(110, 47);
            // 
            // pbBtnPlayOver
            // 
            this.pbBtnPlayOver.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnPlayOver.Image")));
            this.pbBtnPlayOver.Location = new System.Drawing.Point(242, 229);
            this.pbBtnPlayOver.Name = "pbBtnPlayOver";
            this.pbBtnPlayOver.Size = new System.Drawing.Size(27, 36);
            // 
            // pbBtnStopOver
            // 
            this.pbBtnStopOver.Image = ((System.Drawing.Image)(resources.GetObject("pbBtnStopOver.Image")));
            this.pbBtnStopOver.Location = new System.Drawing.Point(260, 271);
            this.pbBtnStopOver.Name = "pbBtnStopOver";
            this.pbBtnStopOver.Size = new System.Drawing.Size(67, 30);
            // 
            // pbbtnChangeOver
            // 
            this.pbbtnChangeOver.Image = ((System.Drawing.Image)(resources.GetObject("pbbtnChangeOver.Image")));
            this.pbbtnChangeOver.Location = new System.Drawing.Point(24, 539);
            this.pbbtnChangeOver.Name = "pbbtnChangeOver";
            this.pbbtnChangeOver.Size = new System.Drawing.Size(67, 49);
            // 
            // tmrPlay
            // 
            this.tmrPlay.Tick += new EventHandler(tmrPlay_tick);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "종료";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // mainMenu2
            // 
            this.mainMenu2.MenuItems.Add(this.menuItem3);
			this.mainMenu2.MenuItems.Add(this.menuItem4);

			this.menuItem3.Text = "종료";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);

			this.menuItem4.Text = "설정";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);

			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(480, 696);
			this.ControlBox = false;
			this.Controls.Add(this.pbbtnChangeOver);
			this.Controls.Add(this.pbBtnStopOver);
			this.Controls.Add(this.pbBtnPlayOver);
			this.Controls.Add(this.pbBtnStop);
			this.Controls.Add(this.pbBtnPlay);
			this.Controls.Add(this.pbBtnExit);
			this.Controls.Add(this.pbbtnChange);
			this.Controls.Add(this.tbCurBell);
			this.Controls.Add(this.pbBg);
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mainMenu1;  
			this.Name = "frmMain";
			this.Text = "Ring My Bell";
			this.ResumeLayout(false);
		}
		
    }
}
