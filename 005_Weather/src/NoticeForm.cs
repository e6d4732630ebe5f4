/*
 * A notice dialog sized to the screen's work area. The OK and Cancel buttons close it through
 * their DialogResult values. Only OK with the box checked sets IsNoticeViewed on the
 * WeatherConfigure instance and saves it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weather
{
    /// <summary>
    /// 공지사항 dialog: 확인(OK)이면 계속, 취소(Cancel)이면 종료.
    /// "다시 보지 않기"를 체크하고 확인하면 설정 파일에 저장한다.
    /// </summary>
    public class NoticeForm : Form
    {
        private Label lblNotice;
        private CheckBox chkNotice;
        private Button btnOK;
        private Button btnCancel;

        public NoticeForm()
        {
            InitializeComponent();
            // A Windows Mobile dialog fills the screen's work area and covers the main form.
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.WorkingArea;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Cancel has no handler, so a checked box followed by Cancel saves nothing.
            if (chkNotice.Checked)
            {
                WeatherConfigure config = WeatherConfigure.GetInstance();
                config.IsNoticeViewed = true;
                config.SaveConfiguration();
            }
        }

        private void InitializeComponent()
        {
            this.lblNotice = new System.Windows.Forms.Label();
            this.chkNotice = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblNotice
            // 
            this.lblNotice.Location = new System.Drawing.Point(10, 10);
            this.lblNotice.Name = "lblNotice";
            this.lblNotice.Size = new System.Drawing.Size(460, 160);
            this.lblNotice.Text = "날씨 정보는 인터넷에서 받아옵니다. WIFI가 아닌 데이터 통신으로 받으면 요금제에 따라 데이터 통신요금이 발생할 수 있으며, 해외로밍 중에는 받을 수 없습니다.";
            // 
            // chkNotice
            // 
            this.chkNotice.Location = new System.Drawing.Point(10, 180);
            this.chkNotice.Name = "chkNotice";
            this.chkNotice.Size = new System.Drawing.Size(460, 40);
            this.chkNotice.Text = "다시 보지 않기";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(10, 230);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(220, 50);
            this.btnOK.Text = "확인";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(250, 230);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(220, 50);
            this.btnCancel.Text = "취소";
            // 
            // NoticeForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(480, 290);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.chkNotice);
            this.Controls.Add(this.lblNotice);
            this.Name = "NoticeForm";
            this.Text = "공지사항";
            this.ResumeLayout(false);
        }
    }
}
