/*
 * A full-screen container the user drags vertically, which then coasts under ScrollManager. A
 * press records the start point and stops any coasting. Moves under 20 pixels are ignored, while a
 * larger one cancels the children's touches and shifts Top to follow the finger. On release, a
 * flick speed is estimated from distance and time and handed to ScrollManager, along with a
 * destination at the top or bottom limit. PhysicsNotify then feeds each computed position back
 * into Top until the motion ends. Touch Y is always combined with Top, and the release direction
 * is recorded in _mouseMoveDirection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Delegates;

using Calvenor.Physics;

namespace LightWeightComponent
{
    public class LightWeightView : LightWeightControl
    {
        /// <summary>
        /// Touch phase: Moving while the finger drags the content, VerticalScroll while
        /// ScrollManager animates it after release, and None otherwise.
        /// </summary>
        protected enum State
        {
            None = 0,
            Moving,
            VerticalScroll,
            Replacing
        }

        /// <summary>
        /// When false, touches still record positions and the release direction, but the view never
        /// moves.
        /// </summary>
        public bool Scrollable = true;
        protected State CurrentState;
        protected enum MouseMoveDirection
        {
            None = 0,
            Up, Down, Left, Right
        }
        /// <summary>
        /// Direction of the last completed gesture, chosen on release; vertical movement is checked
        /// before horizontal.
        /// </summary>
        protected MouseMoveDirection _mouseMoveDirection = MouseMoveDirection.None;

        // handling touch event
        // drag = "pan down"
        int OrigX;
        int OrigY;
        int PrevX;
        int PrevY;
        int MoveCount;
        /// <summary>
        /// Total absolute vertical distance of the current drag, used for the release speed.
        /// </summary>
        int MoveLength;
        /// <summary>
        /// Environment.TickCount at the press, in milliseconds.
        /// </summary>
        long MouseDownTick;

        // practical tranform
        ScrollManager sm;
        /// <summary>
        /// Friction handed to ScrollManager for a normal flick; springing back into range uses 1
        /// instead.
        /// </summary>
        public float ScrollFriction = 0.95f;

        public LightWeightView()
        {
            Rectangle r = Screen.PrimaryScreen.WorkingArea;

            Left = 0;
            Top = 0;
            Width = r.Width;
            Height = r.Height;

            CurrentState = State.None;

            // ScrollManager reports each step of its motion through PhysicsNotify.
            sm = new ScrollManager(0, 0, 0, 0, PhysicsNotify);
        }

        public enum ScrollBarType
        {
            None,
            Show,
            Auto
        }

        public bool IsScrolling
        {
            get
            {
                return CurrentState == State.VerticalScroll || CurrentState == State.Moving;
            }
        }
        public ScrollBarType ShowScrollBar = ScrollBarType.Auto;

        public int ScrollBarMarginTop = 0;
        public int ScrollBarMarginBottom = 0;

        public override void OnPaint(PaintEventArgs e)
        {
            if (!Visible)
                return;

            base.OnPaint(e);
            DrawScrollBar(e);
        }

        public void DrawScrollBar(PaintEventArgs e)
        {
            // No scrollbar is drawn when the content is shorter than the working area.
            if (Screen.PrimaryScreen.WorkingArea.Height > Height)
                return;

            if (this.ShowScrollBar == ScrollBarType.Show ||
                (ShowScrollBar == ScrollBarType.Auto && IsScrolling))
            {
                SolidBrush brsScrollBarColor = new SolidBrush(_fgColor);
                Rectangle r = Screen.PrimaryScreen.WorkingArea;
                // Bar length is the visible fraction of the content times the track height. For
                // example, 800 visible of 1600 with no margins gives a 400-pixel bar, and mTop at
                // -400 puts it at 400 / 1600 * 800 = 200.
                int lengthY = (int)((double)r.Height / Height * (Screen.PrimaryScreen.WorkingArea.Height - ScrollBarMarginTop - ScrollBarMarginBottom));
                int scrollBarY =
                    (int)((double)-mTop / Height * (Screen.PrimaryScreen.WorkingArea.Height - ScrollBarMarginTop - ScrollBarMarginBottom)) + ScrollBarMarginTop;
                // The bar is 5 pixels wide and sits at the right edge of the view.
                e.Graphics.FillRectangle(brsScrollBarColor, new Rectangle(Width - 5, scrollBarY, 5, lengthY));
                brsScrollBarColor.Dispose();
                brsScrollBarColor = null;
            }
        }

        protected override void OnMouseDown(object obj, MouseEventArgs e)
        {
            base.OnMouseDown(obj, e);

            OrigX = PrevX = e.X;
            OrigY = PrevY = e.Y + Top;

            if (Scrollable == true)
            {
                // A new press stops any coasting so the content stays under the finger.
                sm.stop();
                CurrentState = State.None;
                MoveCount = 0;
                MoveLength = 0;
                MouseDownTick = Environment.TickCount;
            }
        }

        protected override void OnMouseMove(object obj, MouseEventArgs e)
        {
            base.OnMouseMove(obj, e);

            if (Scrollable == true)
            {
                // Nothing scrolls until the finger has moved 20 pixels vertically from the press;
                // once a drag has begun, smaller moves are followed too.
                if (Math.Abs((e.Y + Top) - OrigY) < SCROLL_PIXEL_THRESHOLD)
                {
                    if (CurrentState == State.None)
                        return;
                }

                if (CurrentState == State.None)
                {
                    // Children are told to cancel the current touch as soon as the drag begins.
                    foreach (LightWeightControl child in Childs)
                    {
                        child.CancelTouchTransaction(true);
                    }
                    CurrentState = State.Moving;
                }

                // This variable need, because of reaction about Touch Up Event.
                int deltaY = e.Y + Top - PrevY;
                PrevY = e.Y + Top;
                // The view moves by the same vertical amount the finger moved since the previous
                // event.
                Top += deltaY;
                MoveCount++;
                MoveLength += Math.Abs(deltaY);
                RefreshNotify(null);
            }
        }

        private const int SCROLL_PIXEL_THRESHOLD = 20;

        protected override void OnMouseUp(object obj, MouseEventArgs e)
        {
            // Event chain
            base.OnMouseUp(obj, e);

            int diffX = e.X - OrigX;
            int diffY = e.Y + Top - OrigY;

            // Vertical movement over the threshold takes priority; horizontal movement is
            // considered only when it is not met.
            if (Math.Abs(diffY) > SCROLL_PIXEL_THRESHOLD)
            {
                if (diffY > 0)
                    _mouseMoveDirection = MouseMoveDirection.Down;
                else
                    _mouseMoveDirection = MouseMoveDirection.Up;
            }
            else if (Math.Abs(diffX) > SCROLL_PIXEL_THRESHOLD)
            {
                if (diffX > 0)
                    _mouseMoveDirection = MouseMoveDirection.Right;
                else
                    _mouseMoveDirection = MouseMoveDirection.Left;
            }
            else
            {
                _mouseMoveDirection = MouseMoveDirection.None;
            }

            if (Scrollable == true)
            {
                // if user cancel moving (by small move), 
                if (CurrentState != State.Moving)
                    return;

                CurrentState = State.VerticalScroll;
                sm.setPosition(Top);
                sm.setFriction(ScrollFriction);
                long touchTime = Environment.TickCount - MouseDownTick;

                // Speed is drag length per 20 ms of touch time; for example, 300 pixels in 200 ms
                // gives 300 / 4 = 75. A drag held longer than 500 ms starts with no speed.
                int speed = (int)(MoveLength / (touchTime * 0.02));
                if (touchTime > 500)
                    speed = 0;

                sm.setSpeed(speed);

                // Content shorter than the screen always returns to Top 0, with speed 15 and
                // friction 1.
                if (Height < Screen.PrimaryScreen.WorkingArea.Height)
                {
                    sm.setDestination(0);
                    sm.setSpeed(15);
                    sm.setFriction(1f);
                }
                else if ((e.Y + Top) < OrigY)
                {
                    // Reached when the release point is above the press point. The target is the
                    // bottom limit, where the last screen of content is visible, and the view
                    // springs back with the fixed settings if it is already past that limit.
                    sm.setDestination(-(Height - Screen.PrimaryScreen.WorkingArea.Height));
                    if (Top < -(Height - Screen.PrimaryScreen.WorkingArea.Height))
                    {
                        sm.setSpeed(15);
                        sm.setFriction(1f);
                    }
                }
                else
                {
                    // A downward drag aims at Top 0, and springs back the same way if the view was
                    // pulled below it.
                    sm.setDestination(0);
                    if (Top > 0)
                    {
                        sm.setSpeed(15);
                        sm.setFriction(1f);
                    }
                }
                sm.start();
            }
        }

        /// <summary>
        /// Callback from ScrollManager. It applies the position only in the VerticalScroll state
        /// and sets the state back to None once the motion stops.
        /// </summary>
        private void PhysicsNotify(bool moving, int Value, int Speed)
        {
            if (CurrentState == State.VerticalScroll)
                Top = Value;

            if (!moving)
                CurrentState = State.None;

            RefreshNotify(null);
        }

        public override void Dispose()
        {
            // event chain
            base.Dispose();
        }
    }
}
