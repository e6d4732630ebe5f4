/*
 * Edit dialog for one item. It loads the item's name into a text box and its colour string, of the
 * form R:G:B, into three 0-255 sliders, then writes them back into the same item object when the
 * form closes. Changes reach the item only in OnClosed, except that removing the icon clears
 * item.image at once. OnLoad subscribes to incoming-call and unread-SMS state changes, and either
 * one closes the form, which also commits the edits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;

namespace HyperTouch
{
    public class frmEditItem : Form
    {
        //Requires reference to Microsoft.WindowsMobile.Status.dll
        private SystemState _incomingCallState = null;
        private SystemState _incomingSmsState = null;

        /// <summary>
        /// The item being edited; the form changes this caller-owned object in place instead of
        /// returning a new one.
        /// </summary>
        item itm;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private TextBox txtName;
        private InputPanel ip;
        private Label label1;
        private Label label2;
        private TrackBar tbRed;
        private TrackBar tbGreen;
        private TrackBar tbBlue;
        private MenuItem menuItem1;
        private Label lblColor;
        private Label lblIcon;
        private Button btnRemoveIcon;
        private Button btnChangeIcon;
        private Label label3;
        private Label lblCover;

        public frmEditItem(item item)
        {
            InitializeComponent();
            this.itm = item;
            // Mono raises LostFocus before the first OnActivated: the name is there before then.
            this.txtName.Text = item.name;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Both subscriptions share one handler, so a new caller number or any change in the
            // unread SMS count closes the form.
            _incomingCallState = new SystemState(SystemProperty.PhoneIncomingCallerNumber);
            _incomingCallState.Changed += new ChangeEventHandler(_incomingCallState_Changed);

            _incomingSmsState = new SystemState(SystemProperty.MessagingSmsUnreadCount);
            _incomingSmsState.Changed += new ChangeEventHandler(_incomingCallState_Changed);
        }

        bool activated;

        /// <summary>
        /// Runs on the first activation only, so the name and sliders keep their unsaved edits
        /// when a message box or the file dialog gives the focus back.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            if (activated) return;
            activated = true;
            if (itm.name != null)
            {
                this.txtName.Text = itm.name;
            }

            if (itm.rgb != null)
            {
                // A stored "0" stands for all channels at zero; any other value is split on ':',
                // so "12:34:56" gives 12, 34 and 56.
                if (itm.rgb != "0")
                {
                    // A missing part, non-numeric text or a value outside the sliders' 0-255 range
                    // throws, and the catch leaves the sliders as they were.
                    try
                    {
                        string[] values = itm.rgb.Split(':');
                        tbRed.Value = int.Parse(values[0]);
                        tbGreen.Value = int.Parse(values[1]);
                        tbBlue.Value = int.Parse(values[2]);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    tbRed.Value = tbGreen.Value = tbBlue.Value = 0;
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // An empty box keeps the item's previous name.
            if (txtName.Text != "")
            {
                itm.name = txtName.Text;
            }

            // The colour is always rewritten from the sliders, so a stored "0" comes back as
            // "0:0:0" after any close.
            itm.rgb = string.Format("{0}:{1}:{2}", tbRed.Value, tbGreen.Value, tbBlue.Value);
        }

        private void _incomingCallState_Changed(object sender, ChangeEventArgs args)
        {
            Close();
        }

        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            // All three sliders share this handler, so the label shows and paints the current mix
            // whichever channel moves.
            lblColor.Text = "R:" + tbRed.Value + "         G:" + tbGreen.Value + "         B:" + tbBlue.Value;
            lblColor.BackColor = Color.FromArgb(tbRed.Value, tbGreen.Value, tbBlue.Value);
        }

        private void txtName_GotFocus(object sender, EventArgs e)
        {
            // The soft input panel is enabled only while the name box has focus.
            this.ip.Enabled = true;
        }

        private void txtName_LostFocus(object sender, EventArgs e)
        {
            this.ip.Enabled = false;

            // After the warning, the focus is put back on the name box.
            if (this.txtName.Text == "")
            {
                MessageBox.Show("이름을 입력해주세요");
                this.txtName.Focus();
            }
        }

        private void txtName_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter && txtName.Text == "")
            {
                MessageBox.Show("이름을 입력해주세요");
            }
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btn_Click(object sender, EventArgs e)        
        {
            if (sender == btnRemoveIcon)
            {
                itm.image = "";
            }

            if (sender == btnChangeIcon)
            {
                // Icons are looked up under images\named_icons in the directory of the running
                // assembly.
                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                using (FileDialog fd = new FileDialog(path + "\\images\\named_icons"))
                {
                    fd.setFilter("*.*");
                    fd.ShowDialog();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The state watchers are created in OnLoad, so they can still be null if the form is
            // disposed before it loads.
            if (disposing && _incomingCallState != null) _incomingCallState.Dispose();
            if (disposing && _incomingSmsState != null) _incomingSmsState.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.txtName = new System.Windows.Forms.TextBox();
            this.ip = new Microsoft.WindowsCE.Forms.InputPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbRed = new System.Windows.Forms.TrackBar();
            this.tbGreen = new System.Windows.Forms.TrackBar();
            this.tbBlue = new System.Windows.Forms.TrackBar();
            this.lblColor = new System.Windows.Forms.Label();
            this.lblIcon = new System.Windows.Forms.Label();
            this.btnRemoveIcon = new System.Windows.Forms.Button();
            this.btnChangeIcon = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.lblCover = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "돌아가기";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(24, 77);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(424, 41);
            this.txtName.TabIndex = 1;
            this.txtName.GotFocus += new System.EventHandler(this.txtName_GotFocus);
            this.txtName.LostFocus += new System.EventHandler(this.txtName_LostFocus);
            this.txtName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtName_KeyPress);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 40);
            this.label1.Text = "이름";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 152);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(424, 60);
            this.label2.Text = "프레임 색상 - 전체가 이미지인 경우 변경되지 않습니다.";
            // 
            // tbRed
            // 
            this.tbRed.Location = new System.Drawing.Point(174, 227);
            this.tbRed.Maximum = 255;
            this.tbRed.Name = "tbRed";
            this.tbRed.Size = new System.Drawing.Size(274, 49);
            this.tbRed.TabIndex = 5;
            this.tbRed.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tbRed.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            // 
            // tbGreen
            // 
            this.tbGreen.Location = new System.Drawing.Point(174, 280);
            this.tbGreen.Maximum = 255;
            this.tbGreen.Name = "tbGreen";
            this.tbGreen.Size = new System.Drawing.Size(274, 43);
            this.tbGreen.TabIndex = 6;
            this.tbGreen.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tbGreen.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            // 
            // tbBlue
            // 
            this.tbBlue.Location = new System.Drawing.Point(174, 327);
            this.tbBlue.Maximum = 255;
            this.tbBlue.Name = "tbBlue";
            this.tbBlue.Size = new System.Drawing.Size(274, 43);
            this.tbBlue.TabIndex = 6;
            this.tbBlue.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tbBlue.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            // 
            // lblColor
            // 
            this.lblColor.Location = new System.Drawing.Point(24, 227);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(144, 133);
            // 
            // lblIcon
            // 
            this.lblIcon.Location = new System.Drawing.Point(24, 426);
            this.lblIcon.Name = "lblIcon";
            this.lblIcon.Size = new System.Drawing.Size(424, 133);
            // 
            // btnRemoveIcon
            // 
            this.btnRemoveIcon.Location = new System.Drawing.Point(174, 383);
            this.btnRemoveIcon.Name = "btnRemoveIcon";
            this.btnRemoveIcon.Size = new System.Drawing.Size(124, 40);
            this.btnRemoveIcon.TabIndex = 12;
            this.btnRemoveIcon.Text = "제거";
            this.btnRemoveIcon.Click += new System.EventHandler(this.btn_Click);
            // 
            // btnChangeIcon
            // 
            this.btnChangeIcon.Location = new System.Drawing.Point(324, 383);
            this.btnChangeIcon.Name = "btnChangeIcon";
            this.btnChangeIcon.Size = new System.Drawing.Size(124, 40);
            this.btnChangeIcon.TabIndex = 13;
            this.btnChangeIcon.Text = "변경";
            this.btnChangeIcon.Click += new System.EventHandler(this.btn_Click);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(24, 387);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(122, 36);
            this.label3.Text = "아이콘";
            // 
            // lblCover
            // 
            this.lblCover.Location = new System.Drawing.Point(24, 373);
            this.lblCover.Name = "lblCover";
            this.lblCover.Size = new System.Drawing.Size(424, 294);
            // 
            // frmEditItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 696);
            this.Controls.Add(this.lblCover);
            this.Controls.Add(this.btnChangeIcon);
            this.Controls.Add(this.btnRemoveIcon);
            this.Controls.Add(this.lblIcon);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblColor);
            this.Controls.Add(this.tbBlue);
            this.Controls.Add(this.tbGreen);
            this.Controls.Add(this.tbRed);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtName);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.Name = "frmEditItem";
            this.Text = "항목 등록정보";
            this.ResumeLayout(false);

        }
    }
}
