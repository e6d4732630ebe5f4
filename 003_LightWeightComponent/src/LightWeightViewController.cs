using System.Drawing;
using System.Windows.Forms;

namespace LightWeightComponent
{
    /// <summary>
    /// Screen-sized holder of views of which one is active: only the active view is painted and
    /// gets input. The first view added is active.
    /// </summary>
    public class LightWeightViewController : LightWeightControl
    {
        private LightWeightView _activeView;
        // The view that took the press keeps the move and the release.
        private LightWeightView _pressedView;

        public LightWeightViewController()
        {
            Rectangle r = Screen.PrimaryScreen.WorkingArea;

            Left = 0;
            Top = 0;
            Width = r.Width;
            Height = r.Height;
        }

        public LightWeightView ActiveView
        {
            get { return _activeView; }
        }

        public void AddView(LightWeightView view)
        {
            Add(view);
            if (_activeView == null)
            {
                _activeView = view;
            }
        }

        public void ReplaceActiveView(LightWeightView view)
        {
            ReplaceActiveView(view, false);
        }

        /// <summary>
        /// Makes view the active one. Going back (back true) drops the view that is left, which
        /// was added for the way forward.
        /// </summary>
        public void ReplaceActiveView(LightWeightView view, bool back)
        {
            LightWeightView left = _activeView;
            _activeView = view;
            if (back && left != null && left != view)
            {
                Remove(left);
            }
            RefreshNotify(null);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            if (!Visible || _activeView == null)
                return;

            _activeView.OnPaint(e);
        }

        protected override void OnMouseDown(object obj, MouseEventArgs e)
        {
            if (_activeView == null || !Enabled)
                return;
            _ChildGotEvent = true;
            _pressedView = _activeView;
            _pressedView.MouseDown(_pressedView, new MouseEventArgs(e.Button, 1, e.X - _pressedView.GetRectangle().X, e.Y - _pressedView.GetRectangle().Y, 0));
        }

        protected override void OnMouseMove(object obj, MouseEventArgs e)
        {
            if (_pressedView == null)
                return;
            _pressedView.MouseMove(_pressedView, new MouseEventArgs(e.Button, 1, e.X - _pressedView.GetRectangle().X, e.Y - _pressedView.GetRectangle().Y, 0));
        }

        protected override void OnMouseUp(object obj, MouseEventArgs e)
        {
            LightWeightView view = _pressedView;
            _pressedView = null;
            if (view == null)
                return;
            view.MouseUp(view, new MouseEventArgs(e.Button, 1, e.X - view.GetRectangle().X, e.Y - view.GetRectangle().Y, 0));
        }
    }
}
