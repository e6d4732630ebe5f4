/*
 * Hosts lightweight controls on a full-screen Windows Forms form, draws them through one
 * off-screen bitmap, and routes mouse input to them. A press is hit-tested against the top-level
 * children, or sent straight to a modal control if one is up. That control then receives the
 * following moves and the release. Children report changes through Refresh, which invalidates
 * their area. ShowWaiter and MsgBox put a modal control on top. MsgBox then runs a nested message
 * loop until a button, a click, clearing the waiter or closing the form sets MessageBoxResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LightWeightComponent
{
    public class LightWeightForm : Form
    {
        /// <summary>
        /// Top-level controls in paint order, so later entries draw over earlier ones. Hit testing,
        /// though, gives a press to the first entry in the list that contains the point.
        /// </summary>
        protected List<LightWeightControl> Childs;
        /// <summary>
        /// Capture target: the control that took the last press keeps receiving moves and the
        /// release, even outside its bounds, until a delivered release clears it.
        /// </summary>
        private LightWeightControl LastEventControl;
        /// <summary>
        /// Created once in OnLoad at the form's size at that moment; every paint composes into it.
        /// </summary>
        private Bitmap BackBuffer;
        
        /// <summary>
        /// Set when a press, move or release was handed to a child; a modal press leaves it
        /// unchanged.
        /// </summary>
        protected bool ChildGotEvent;
        /// <summary>
        /// Label of the single button MsgBox adds when it is called with no button texts.
        /// </summary>
        public string DefaultDialogMessageOK = "확인";
        
        /// <summary>
        /// While set, this control is painted after all others and takes every press wherever it
        /// lands.
        /// </summary>
        private LightWeightControl ModalControl;
        
        /// <summary>
        /// -1 means a message box is still waiting. -100 is set when the form closes or the waiter
        /// flag is cleared while a modal control is up. Any other value is the pressed button's Tag
        /// index, or 0 for a click on a button-less box.
        /// </summary>
        private int MessageBoxResult = -1;
        /// <summary>
        /// Environment.TickCount at the last press; OnMouseUp measures the release against it.
        /// </summary>
        private long LastMouseDownTick;
        private bool _waiter;

        /// <summary>
        /// 생성자 함수
        /// </summary>
        public LightWeightForm()
            : base()
        {
            Childs = new List<LightWeightControl>();
            BackColor = LightWeightConfiguration.Theme.BackgroundColor;
            // A Windows Mobile form fills the screen's work area; a desktop form would not.
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.WorkingArea;
        }

        protected override void OnLoad(EventArgs e)
        {
            BackBuffer = new Bitmap(Width, Height);
            base.OnLoad(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// 하위 컨트롤 추가
        /// </summary>
        public void Add(LightWeightControl lwc)
        {
            // The form's Add does not set Parent, so a top-level control's Left and Top are its
            // own offsets. Its RefreshNotify calls invalidate that rectangle on this form.
            lwc.SetRefreshNotifier(Refresh);
            Childs.Add(lwc);
        }
        /// <summary>
        /// 하위 컨트롤 제거
        /// </summary>
        public void Remove(LightWeightControl lwc)
        {
            // Disposing also disposes the control's own children, through its RemoveAll.
            lwc.Dispose();
            Childs.Remove(lwc);
        }
        /// <summary>
        /// 하위 컨트롤 전체 제거
        /// </summary>
        public void RemoveAll()
        {
            for (int ii = 0; ii < Childs.Count; ii++) { Childs[ii].Dispose(); }
            Childs.Clear();
        }

        /// <summary>
        /// Form Event Handler: OnClosing
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Clearing the waiter removes whatever control is modal, which also ends a waiting
            // MsgBox with -100.
            if (ShowWaiter)
            {
                ShowWaiter = false;
            }
            if (ModalControl != null)
            {
                // Kept as well for a modal control that ShowWaiter=false did not remove, so the
                // MsgBox loop can exit while the form closes.
                MessageBoxResult = -100;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Form Event Handler: OnPaint
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The whole buffer is cleared, but only children touching the clip rectangle are
            // repainted; the rest of the buffer is just background until its own paint.
            Graphics canvas = Graphics.FromImage(BackBuffer);
            canvas.Clear(BackColor);
            foreach (LightWeightControl lwc in Childs)
            {
                Rectangle r = lwc.GetRenderRectangle();
                // The modal control is skipped here so it can be drawn last, on top.
                if (r.IntersectsWith(e.ClipRectangle) && ModalControl != lwc)
                {
                    // Children get the form's clip rectangle as is; LightWeightControl.OnPaint
                    // narrows it for its own children instead.
                    lwc.OnPaint(new PaintEventArgs(canvas, e.ClipRectangle));
                }
            }
            if (ModalControl != null)
            {
                // Drawn whether or not it touches the clip rectangle.
                ModalControl.OnPaint(new PaintEventArgs(canvas, e.ClipRectangle));
            }
            // The full buffer is copied at the origin, so the buffer must cover the form's client
            // area.
            e.Graphics.DrawImage(BackBuffer, 0, 0);
            canvas.Dispose();
        }
        /// <summary>
        /// Form Event Handler: OnPaintBackground
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        /// <summary>
        /// Form Event Handler: OnMouseDown
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Recorded before the modal check, so releases on a modal control are filtered too.
            LastMouseDownTick = Environment.TickCount;
            if (ModalControl != null)
            {
                LastEventControl = ModalControl;
                ModalControl.MouseDown(ModalControl,
                    new MouseEventArgs(e.Button, 1, e.X - ModalControl.Left, e.Y - ModalControl.Top, 0));
                return;
            }
            ChildGotEvent = false;
            foreach (LightWeightControl lwc in Childs)
            {
                // At top level the render rectangle equals GetRectangle, since these controls have
                // no Parent.
                Rectangle r = lwc.GetRenderRectangle();
                if (r.Contains(e.X, e.Y) && !lwc.BypassEvent)
                {
                    LastEventControl = lwc;
                    lwc.MouseDown(lwc,
                        new MouseEventArgs(e.Button, 1, e.X - lwc.Left, e.Y - lwc.Top, 0));
                    ChildGotEvent = true;
                    break;
                }
            }
        }
        /// <summary>
        /// Form Event Handler: OnMouseMove
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A move with no earlier captured press reaches no control.
            ChildGotEvent = false;
            if (LastEventControl != null)
            {
                LastEventControl.MouseMove(LastEventControl,
                    new MouseEventArgs(e.Button, 1, e.X - LastEventControl.Left, e.Y - LastEventControl.Top, 0));
                ChildGotEvent = true;
            }
        }
        /// <summary>
        /// Form Event Handler: OnMouseUp
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            long tick = Environment.TickCount;
            // A release counts only if it comes 10 to 2000 ms after the press: a press at tick
            // 5000 with a release at 5300 is delivered, but at 5005 or 7100 it is dropped. A
            // dropped release also leaves LastEventControl set.
            if (tick - LastMouseDownTick < 10) return;
            if (tick - LastMouseDownTick > 2000) return;
            ChildGotEvent = false;
            if (LastEventControl != null)
            {
                LastEventControl.MouseUp(LastEventControl,
                    new MouseEventArgs(e.Button, 1, e.X - LastEventControl.Left, e.Y - LastEventControl.Top, 0));
                // Ends the capture, so the next move goes nowhere until another press.
                LastEventControl = null;
                ChildGotEvent = true;
            }
        }

        /// <summary>
        /// LW-NOTIFY: Refresh에 대한 OnRefreshNotify 이벤트 핸들러
        /// </summary>
        public void Refresh(LightWeightControl lwc)
        {
            // A null control asks for a repaint of the whole form.
            if (lwc == null)
            {
                Invalidate();
                return;
            }
            Rectangle r = lwc.GetRenderRectangle();
            Invalidate(r);
        }
        /// <summary>
        /// Form Event Handler: Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The buffer and the children are released after the base form's own disposal.
            base.Dispose(disposing);
            if (BackBuffer != null)
            {
                BackBuffer.Dispose();
            }
            BackBuffer = null;
            RemoveAll();
        }

        /// <summary>
        /// 대기창 표시
        /// </summary>
        public bool ShowWaiter
        {
            get
            {
                return _waiter;
            }
            set
            {
                _waiter = value;
                if (this._waiter)
                {
                    // Only one modal control at a time: with a message box up, setting true just
                    // sets the flag and shows no waiter.
                    if (ModalControl == null)
                    {
                        LightWeightWaiter lww = new LightWeightWaiter(this);
                        lww.Width = 100;
                        lww.Height = 100;
                        // Centred; e.g. a 480-pixel-wide form gives Left (480-100)/2 = 190.
                        lww.Left = (Width - lww.Width) / 2;
                        lww.Top = (Height - lww.Height) / 2;
                        Add(lww);
                        ModalControl = lww;
                        Invalidate();
                    }
                }
                else
                {
                    // Clearing removes and disposes whatever control is modal, including a message
                    // box, whose waiting MsgBox then returns -100.
                    Childs.Remove(ModalControl);
                    if (ModalControl != null)
                    {
                        // Notified before Dispose, so the area it covered is invalidated and
                        // repainted without it.
                        ModalControl.RefreshNotify(ModalControl);
                        ModalControl.Dispose();
                        ModalControl = null;
                        MessageBoxResult = -100;
                        Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// 메시지박스 표시
        /// </summary>
        public int MsgBox(string Title, string Message)
        {
            // The null binds to the icon, and the params array comes in empty, so the box gets one
            // default button.
            return MsgBox(Title, Message, null);
        }

        /// <summary>
        /// 메시지박스 표시(아이콘 지정)
        /// </summary>
        public int MsgBox(string Title, string Message, Bitmap MessageBoxIcon, params string[] ButtonMessages)
        {
            // mb is disposed when MsgBox returns, after the wait loop has ended.
            using (LightWeightControl mb = new LightWeightControl())
            {
                mb.Name = "MsgBox";
                mb.Width = 400;
                mb.Height = 300;
                mb.Top = 200;
                mb.Left = 40;
                mb.BgColor = Color.FromArgb(53, 96, 170);

                LightWeightImage th_bg = new LightWeightImage();
                th_bg.BypassEvent = true;
                th_bg.getImageFromResource("LightWeightComponent.msgbox_title_bg.jpg");
                th_bg.Left = 0;
                th_bg.Top = 0;
                // The box width follows the title image, so all later horizontal layout derives
                // from that resource.
                mb.Width = th_bg.Width;
                mb.Add(th_bg);

                LightWeightTextBox th_text = new LightWeightTextBox();
                th_text.BypassEvent = true;
                th_text.Width = mb.Width;
                th_text.FgColor = Color.White;
                th_text.Text = Title;
                th_text.Alignment = LightWeightTextBox.TextAlignment.Center;
                // Centres the title vertically inside the title image.
                th_text.Top = (th_bg.Height - th_text.Height) / 2;
                mb.Add(th_text);

                LightWeightTextBox tb_msg = new LightWeightTextBox();
                tb_msg.BypassEvent = true;
                tb_msg.Width = mb.Width - 30;
                // Insets the message 15 pixels on each side: (W - (W-30))/2.
                tb_msg.Left = (mb.Width - tb_msg.Width) / 2;
                tb_msg.Top = th_bg.Height + 20;
                tb_msg.Height = 100;
                tb_msg.FgColor = Color.White;
                tb_msg.Text = Message;
                mb.Add(tb_msg);

                LightWeightControl frame = new LightWeightControl();
                frame.BypassEvent = true;
                frame.BgColor = Color.FromArgb(63, 106, 181);
                frame.Left = 0;
                // The frame is the bottom band where the buttons sit.
                frame.Top = th_bg.Height + 20 + tb_msg.Height + 20;
                frame.Width = mb.Width;
                frame.Height = 61;
                mb.Add(frame);

                if (ButtonMessages.Length == 0)
                {
                    // Added after mb's own OnMouseUp, which runs first and sets ChildGotEvent.
                    // MsgBoxHandler therefore dismisses only on a release that reached no child.
                    mb.MouseUp += MsgBoxHandler;
                    ButtonMessages = new[] { DefaultDialogMessageOK };
                }

                int nButtons = ButtonMessages.Length;
                int SpacingTotal,SpacingOne;
                for (int ii = 0; ii < nButtons; ii++)
                {
                    LightWeightButton b1 = new LightWeightButton();
                    b1.Height = 41;
                    b1.Press += MsgBoxButtonHandler;
                    if (nButtons > 2)
                    {
                        int Space = mb.Width - 10;
                        int Spacing = 10;
                        // With more than two buttons the box is split into equal slots; e.g. width
                        // 460 and 3 buttons gives Space 450, Each 150, width 140 and Lefts 10, 160
                        // and 310.
                        int Each = Space / nButtons;
                        b1.Width = Each - Spacing;
                        if (b1.Width > 250)
                        {
                            // The cap frees the rest of the slot as spacing, and half of that goes
                            // on the left so the button stays centred in its slot.
                            b1.Width = 250;
                            Spacing = Each - b1.Width;
                        }
                        b1.Left = (mb.Width - Space) / 2 + Each * ii + Spacing / 2;
                    }
                    else
                    {
                        // One or two buttons take their size from the embedded images, copied so
                        // they outlive their streams. If a resource is missing, the button keeps
                        // its previous size.
                        using(System.IO.Stream fs0=System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LightWeightComponent.msgbox_btn_up.jpg"))
                        {
                            if(fs0!=null)
                            {
                                Bitmap buttonImage;
                                // The outer copy stays valid after the stream and the first bitmap
                                // are disposed.
                                using(Bitmap loaded=new Bitmap(fs0)) buttonImage=new Bitmap(loaded);
                                b1.ButtonImageNormal=buttonImage;
                                b1.Width=b1.ButtonImageNormal.Width;
                                b1.Height=b1.ButtonImageNormal.Height;
                            }
                        }
                        using(System.IO.Stream fs=System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LightWeightComponent.msgbox_btn_down.jpg"))
                        {
                            if(fs!=null)
                            {
                                Bitmap buttonImage;
                                using(Bitmap loaded=new Bitmap(fs)) buttonImage=new Bitmap(loaded);
                                b1.ButtonImageHighlighted=buttonImage;
                                b1.Width=b1.ButtonImageHighlighted.Width;
                                b1.Height=b1.ButtonImageHighlighted.Height;
                            }
                        }
                        
                        SpacingTotal=b1.Width*nButtons;
                        SpacingOne=10;
                        // For one or two buttons, e.g. width 460 with two 100-pixel buttons:
                        // (460-200)/2 = 130, so Lefts are 130 and 240.
                        b1.Left =
                            (mb.Width - SpacingTotal ) / 2 + b1.Width * ii + SpacingOne * ii;
                    }
                    // Ten pixels below the top of the 61-pixel frame.
                    b1.Top = th_bg.Height + 20 + tb_msg.Height + 20 + 10;
                    // MsgBoxButtonHandler returns this index as the MsgBox result.
                    b1.Tag = ii;
                    b1.FgColor = Color.White;
                    b1.Text = ButtonMessages[ii];
                    mb.Add(b1);
                }
                // Final height is title, gaps, message and frame, so the frame is the box's bottom
                // edge.
                mb.Height = th_bg.Height + 20 + tb_msg.Height + 20 + frame.Height;
                // Centred horizontally and placed 20 pixels above the vertical centre.
                mb.Top = (Height - mb.Height) / 2 - 20;
                mb.Left = (Width - mb.Width) / 2;
                ModalControl = mb;
                // Add makes mb's refreshes invalidate the form. mb's children forward through
                // RefreshChild, which reads mb's notifier at call time, so their refreshes now
                // reach the form too.
                Add(mb);
                mb.RefreshNotify(mb);
                MessageBoxResult = -1;
                // Blocks the caller while DoEvents keeps dispatching paint and input, which is how
                // the handlers get to change the result; the 16 ms sleep keeps the loop from
                // spinning.
                while (MessageBoxResult == -1)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(16);
                }
            }
            return MessageBoxResult;
        }
        /// <summary>
        /// Called with the pressed button, whose Tag holds its index as an int.
        /// </summary>
        private void MsgBoxButtonHandler(Object obj)
        {
            Childs.Remove(ModalControl);
            ModalControl.RefreshNotify(ModalControl);
            ModalControl.Dispose();
            ModalControl = null;
            MessageBoxResult = (int)((LightWeightControl)obj).Tag;
        }
        private void MsgBoxHandler(Object obj, MouseEventArgs e)
        {
            if (obj is LightWeightControl)
            {
                LightWeightControl caller = (LightWeightControl)obj;
                // Dismisses with 0 only when the release went to no child of the box.
                if (!caller.ChildGotEvent)
                {
                    Childs.Remove(ModalControl);
                    ModalControl.RefreshNotify(ModalControl);
                    ModalControl.Dispose();
                    ModalControl = null;
                    MessageBoxResult = 0;
                }
            }
        }

        /// <summary>
        /// Replaces the caller's bitmap with a scaled copy and disposes the original, so the ref
        /// argument ends up pointing at the new image.
        /// </summary>
        private void ResizeImage(ref Bitmap src, int NewWidth, int NewHeight)
        {
            Bitmap newImage = new Bitmap(NewWidth, NewHeight);
            Graphics graphics = Graphics.FromImage(newImage);
            graphics.DrawImage(src, new Rectangle(0, 0, NewWidth, NewHeight), new Rectangle(0, 0, src.Width, src.Height), GraphicsUnit.Pixel);
            graphics.Dispose();
            graphics = null;
            src.Dispose();
            src = newImage;
        }
    }
}
