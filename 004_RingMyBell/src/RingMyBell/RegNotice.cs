/*
 * Shows a full-screen notice built from images embedded in the assembly: a centred background, a
 * toggle image button and an OK button. The toggle starts checked when Ringtone.getCurrentMp3
 * returns "beatnikfile". Both buttons share btn_Press, which acts on the button's ImgButtonTag.
 * Pressing the toggle only records the choice and swaps images. The ringtone setting is written
 * only when OK is pressed after the toggle was used, and OK then closes the form with
 * DialogResult.OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using LightWeightComponent;
using System.IO;
using System.Drawing;
using ArmHelper;
using KTDrm;

namespace RingMyBell
{
    public class RegNotice : LightWeightForm
    {
        #region enum
        /// <summary>
        /// The tag decides what btn_Press does. On the toggle it also records the current state and
        /// is flipped on every press.
        /// </summary>
        public enum ImgButtonTag
        {            
            OK,
            Checked,
            NoChecked
        }

        #endregion
        #region Fields
        /// <summary>
        /// isRegChecked holds the state the user last chose and starts false. choiceCheckd tells
        /// whether the toggle was pressed at all; without it, an untouched toggle would look like a
        /// choice to uncheck.
        /// </summary>
        bool isRegChecked;
        private bool choiceCheckd;
        private frmMain f;
        #endregion

        public RegNotice()
        {

            LightWeightConfiguration.Activate(1);
                
            LightWeightImage logo = new LightWeightImage();

            using (Stream imgStream = GetImageStream("rmb_bg.jpg"))
            {
                logo.getImageFromStream(imgStream);
                imgStream.Close();
            }
            logo.BypassEvent = true;
            logo.Width = logo.Image.Width;
            logo.Height = logo.Image.Height;
            // Centres the background. For example, a 480-pixel-wide form with a 400-pixel-wide
            // image gives Left = (480 - 400) / 2 = 40.
            logo.Top = (this.Height - logo.Height) / 2;
            logo.Left = (this.Width - logo.Width) / 2;
            this.Add(logo);

            LightWeightButton chkbox = new LightWeightButton();
                        
            // 설정값에 따라서 체크의 정/역방향 결정          
            string currMp3 = Ringtone.getCurrentMp3();
            
            // The two states swap which image is the normal one and which is highlighted, so the
            // resting image shows the state.
            if (currMp3.Equals("beatnikfile"))
            {
                SetBtnImage(ref chkbox, "rmb_ch_up.jpg", "rmb_ch_down.gif");                
                chkbox.Tag = ImgButtonTag.Checked;                
            }
            else
            {
                SetBtnImage(ref chkbox, "rmb_ch_down.gif", "rmb_ch_up.jpg");                
                chkbox.Tag = ImgButtonTag.NoChecked;                
            }

            LightWeightButton btn = new LightWeightButton();
            SetBtnImage(ref btn, "rmb_ok_down.jpg", "rmb_ok_up.jpg");
            btn.Tag = ImgButtonTag.OK;
            btn.Press += new Delegates.LightWeightPressEventHandler(btn_Press);
            chkbox.Press += new Delegates.LightWeightPressEventHandler(btn_Press);

            // The toggle has a fixed position. The OK button goes 20 pixels below it and is
            // centred on the background, using the sizes SetBtnImage already set.
            chkbox.Top = 378;
            chkbox.Left = 370;
            btn.Top = chkbox.Top + chkbox.Height + 20;
            btn.Left = logo.Left + (logo.Width - btn.Width) / 2;
            this.Add(btn);
            this.Add(chkbox);            
        }
        /// <summary>
        /// 이미지 리소스 스트림 읽기
        /// </summary>
        /// <param name="imgName"></param>
        /// <returns></returns>
        private Stream GetImageStream(string imgName)
        {
            // Resource names take the prefix "RingMyBell.ringmybell.". GetManifestResourceStream
            // returns null when no embedded resource has that name.
            if (imgName == null)
                return null;
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("RingMyBell.ringmybell." + imgName);            
        }
        /// <summary>
        /// The normal image decides the button's size. The button object itself is changed, so
        /// callers see the new images and size.
        /// </summary>
        private void SetBtnImage(ref LightWeightButton lwb, string imgUpName, string imgDownName)
        {
            // A toggle's new images replace the old ones, which are released below.
            System.Drawing.Bitmap oldUp = lwb.ButtonImageNormal, oldDown = lwb.ButtonImageHighlighted;
            using (Stream ssUp = GetImageStream(imgUpName))
            {
                lwb.ButtonImageNormal = new System.Drawing.Bitmap(ssUp);
                lwb.Width = lwb.ButtonImageNormal.Width;
                lwb.Height = lwb.ButtonImageNormal.Height;
                ssUp.Close();
            }
            using (Stream ssDown = GetImageStream(imgDownName))
            {
                lwb.ButtonImageHighlighted = new System.Drawing.Bitmap(ssDown);
                ssDown.Close();
            }
            if (oldUp != null) oldUp.Dispose();
            if (oldDown != null) oldDown.Dispose();
        }

        private void btn_Press(object sender)
        {
            if (sender is LightWeightButton)
            {
                LightWeightButton btn = (LightWeightButton)sender;

                if (btn.Tag is ImgButtonTag)
                {
                    switch ((ImgButtonTag)btn.Tag)
                    {
                        // The stored ringtone is read from frmMain's configuration only to have a
                        // value to write back when the toggle ends unchecked. The frmMain instance
                        // is disposed right after.
                        case ImgButtonTag.OK:
                            {
                                //OK 버튼이 눌러지기 전에는 설정값이 변하지 않다가 눌러야 변하도록 구현
                                f = new frmMain();
                                f.LoadConfiguration();
                                string tmpMp3 = f.regxmlVal;
                                f.Dispose();
                                
                                if (choiceCheckd) // 체크 버튼의 선택값이 변했을 경우만 갱신
                                {
                                    if (!isRegChecked)
                                        Ringtone.setCurrentMp3(tmpMp3);
                                    else
                                        Ringtone.setCurrentMp3("beatnikfile");
                                }
                                choiceCheckd = false; // 사용한 값 초기화                                
                                base.DialogResult = DialogResult.OK;
                                this.Close();
                                break;
                            }
                        // Pressing a checked toggle unchecks it: the state and tag flip and the
                        // images swap back. Nothing is saved until OK.
                        case ImgButtonTag.Checked:
                            {
                                isRegChecked = false;
                                choiceCheckd = true;
                                btn.Tag = ImgButtonTag.NoChecked;
                                SetBtnImage(ref btn, "rmb_ch_down.gif", "rmb_ch_up.jpg");                                
                                break;
                            }
                        case ImgButtonTag.NoChecked:
                            {                                
                                isRegChecked = true;
                                choiceCheckd = true;
                                btn.Tag = ImgButtonTag.Checked;
                                SetBtnImage(ref btn, "rmb_ch_up.jpg", "rmb_ch_down.gif");                                
                                break;
                            }
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        /// <summary>
        /// components is created only in InitializeComponent, so the null check lets Dispose run
        /// even when that method was not called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

                                
        /// <summary>
        /// Sets DPI-based scaling, an empty main menu, the title and scrolling. The visible content
        /// is built by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.Menu = mainMenu1;

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            this.Text = "RegNotice";
            this.AutoScroll = true;
        }

        #region Designer generated code

        private System.Windows.Forms.MainMenu mainMenu1;

        private System.ComponentModel.IContainer components;
        #endregion
    }
}
