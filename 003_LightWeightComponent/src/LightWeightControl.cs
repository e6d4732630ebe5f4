using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LightWeightComponent
{
    /// <summary>
    /// Base lightweight control. Positions are relative to Parent, and mouse input arrives relative
    /// to this control and is passed on to the child that took the press. Dispose also disposes the
    /// children.
    /// </summary>
    public class LightWeightControl : IDisposable
    {
        public LightWeightControl Parent;
        public string Name;

        private bool _visible = true;
        /// <summary>
        /// 보이기 지정
        /// </summary>
        public bool Visible{
            get{
                return _visible;
            }set{
                _visible = value;
                RefreshNotify(this);
            }
        }
        private bool _enabled = true;
        /// <summary>
        /// 사용 지정
        /// </summary>
        public bool Enabled {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }
        
        protected string _text;
        protected SizeF _textSize;
        protected Color _bgColor = Color.Transparent;
        protected Color _fgColor = LightWeightConfiguration.Theme.ForegroundColor;
        /// <summary>
        /// 배경색 지정
        /// </summary>
        public Color BgColor
        {
            get { return _bgColor; }
            set {
                _bgColor = value;
                // The background brush exists only after BgColor has been set. Until then OnPaint
                // fills nothing.
                if(_brsBack!=null) { _brsBack.Dispose(); }
                _brsBack = new SolidBrush(_bgColor);
            }
        }
        public object Tag; 
        protected SolidBrush _brsBack;
        
        /// <summary>
        /// Stored relative to Parent. The Left and Top getters add the parent chain's offsets.
        /// </summary>
        protected int mLeft;
        protected int mTop;
        protected int mWidth;
        protected int mHeight;

        /// <summary>
        /// 좌측 시작 지점을 반환
        /// </summary>
        /// <remarks>상위 컨트롤의 Left 값을 자동 계산함</remarks>
        public int Left
        {
            // Walks the whole parent chain on each call. Example: mLeft 10 inside a parent with
            // mLeft 40 gives Left 50.
            get
            {
                int parentLeft = 0;
                LightWeightControl parentC = this;
                while ((parentC = parentC.Parent) != null)
                {
                    parentLeft += parentC.mLeft;
                }
                return mLeft + parentLeft;
            }
            set
            {
                mLeft = value;
            }
        }
        /// <summary>
        /// 상단 시작 지점을 반환
        /// </summary>
        /// <remarks>상위 컨트롤의 Top 값을 자동 계산함</remarks>
        public int Top
        {
            get
            {
                int parentTop = 0;
                LightWeightControl parentC = this;
                while ((parentC = parentC.Parent) != null)
                {
                    parentTop += parentC.mTop;
                }
                return mTop + parentTop;
            }
            set
            {
                mTop = value;
            }
        }
        public int LeftBias;
        public int TopBias;
        /// <summary>
        /// 문자열 지정
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
        /// <summary>
        /// 컨트롤 너비 지정
        /// </summary>
        public int Width { get { return mWidth; } set { mWidth = value; } }
        /// <summary>
        /// 컨트롤 높이 지정
        /// </summary>
        public int Height { get { return mHeight; } set { mHeight = value; } }
        

        public bool BypassEvent;
        /// <summary>
        /// 하위 컨트롤 반환
        /// </summary>
        public List<LightWeightControl> Childs { get { return mChilds; } }
        
        protected bool mCancelTouchTransaction;
        
        /// <summary>
        /// LW-EVENT: 마우스 이벤트 대리자 설정
        /// </summary>
        public Delegates.LightWeightMouseEventHandler MouseDown, MouseMove, MouseUp;
        /// <summary>
        /// LW-NOTIFY: Refresh에 대한 OnRefreshNotify 이벤트 설정
        /// </summary>
        public Delegates.LightWeightRefrshNotify RefreshNotify;
        /// <summary>
        /// 하위 컨트롤이 이벤트를 소모했는지 여부 반환
        /// </summary>
        public bool ChildGotEvent { get { return _ChildGotEvent; } }


        protected List<LightWeightControl> mChilds;

        private LightWeightControl LastEventControl;
        
        protected bool _ChildGotEvent;
        private bool _disposed = false;


        /// <summary>
        /// 생성자 함수
        /// </summary>
        public LightWeightControl()
        {
            // Every control requires LightWeightConfiguration.Activated before construction and
            // throws otherwise.
            if (!LightWeightConfiguration.Activated)
            {
                throw new Exception("Not Activated");
            }
            mChilds = new List<LightWeightControl>();
            // Until the control is added to a form or parent, refresh requests such as a Visible
            // change go nowhere.
            RefreshNotify = new Delegates.LightWeightRefrshNotify(NullNotifyHandler);
            MouseDown = new Delegates.LightWeightMouseEventHandler(OnMouseDown);
            MouseMove = new Delegates.LightWeightMouseEventHandler(OnMouseMove);
            MouseUp = new Delegates.LightWeightMouseEventHandler(OnMouseUp);

            Width = 150;
            Height = 60;
        }
        /// <summary>
        /// 하위 컨트롤 추가
        /// </summary>
        public virtual void Add(LightWeightControl lwc)
        {
            // Child repaint requests are forwarded through this control's own notifier, so they
            // reach the form only once this control has itself been added.
            lwc.SetRefreshNotifier(RefreshChild);
            lwc.Parent = this;
            mChilds.Add(lwc);
        }
        /// <summary>
        /// 하위 컨트롤 제거
        /// </summary>
        public void Remove(LightWeightControl lwc)
        {
            // Removing disposes the child, so its background brush is released.
            lwc.Dispose();
            mChilds.Remove(lwc);
        }
        /// <summary>
        /// 하위 컨트롤 전체 제거
        /// </summary>
        public void RemoveAll()
        {
            // Disposing each child recursively disposes its own children.
            for (int ii = 0; ii < mChilds.Count; ii++) {  mChilds[ii].Dispose(); }
            mChilds.Clear();
        }

        /// <summary>
        /// LW-IMPLEMENT: IDispose 인터페이스
        /// </summary>
        
        public virtual void Dispose()
        {
            RemoveAll();
            if (_brsBack != null) { _brsBack.Dispose(); }
            _brsBack = null;
            // Once disposed, OnPaint skips the background fill.
            _disposed = true;
        }
        /// <summary>
        /// LW-IMPLEMENT: LWF의 RefreshNotify에 등록할 대리자 함수 지정
        /// </summary>
        public void SetRefreshNotifier(Delegates.LightWeightRefrshNotify notifier)
        {
            RefreshNotify = notifier;
        }
        /// <summary>
        /// 컨트롤의 크기 반환
        /// </summary>
        public Rectangle GetRectangle()
        {
            // Parent-relative, matching the coordinates that OnMouseDown receives.
            return new Rectangle(mLeft, mTop, mWidth, mHeight);
        }
        /// <summary>
        /// 컨트롤의 화면상 가시 크기 반환
        /// </summary>
        /// <remarks>상위 컨트롤의 크기는 상속되지 않음</remarks>
        public Rectangle GetRenderRectangle()
        {
            // Absolute form coordinates, used for painting, invalidation and form-level hit tests.
            return new Rectangle(Left, Top, Width, Height);
        }
        /// <summary>
        /// 컨트롤의 화면상 실제 크기 반환
        /// </summary>
        /// <remarks>상위 컨트롤의 크기는 상속되지 않음</remarks>
        public Rectangle GetRenderPaintRectangle()
        {
            // One pixel smaller, so an outline drawn with DrawRectangle stays inside the control's
            // bounds.
            return new Rectangle(Left,Top, Width - 1, Height - 1);
        }
        /// <summary>
        /// 컨트롤 화면 표시 함수
        /// </summary>
        /// <remarks>OnPaint 함수에서 호출해 주어야 함, DoubleBuffer는 LWF가 처리함</remarks>
        public virtual void OnPaint(PaintEventArgs e)
        {
            if (_bgColor != Color.Transparent && _brsBack != null && !_disposed) 
            { 
                e.Graphics.FillRectangle(_brsBack, GetRenderRectangle());
            }
            // Children paint after the background, in list order.
            foreach (LightWeightControl lwc in mChilds)
            {
                Rectangle r = lwc.GetRenderRectangle();
                if (r.IntersectsWith(e.ClipRectangle))
                {
                    lwc.OnPaint(new PaintEventArgs(e.Graphics, Rectangle.Intersect(e.ClipRectangle, r)));
                }
            }
        }
        /// <summary>
        /// LW-NOTIFY: 기본 RefreshNotify 대리자 함수 (아무 작업도 하지 않음)
        /// </summary>
        private void NullNotifyHandler(LightWeightControl lwc)
        {
        }
        /// <summary>
        /// LW-EVENT: LWC의 OnMouseDown 이벤트에 등록할 대리자 함수
        /// </summary>
        protected virtual void OnMouseDown(Object obj, MouseEventArgs e)
        {
            // A disabled control ignores presses, and its children receive nothing.
            if (!_enabled) return;
            _ChildGotEvent = false;
            // A new press clears any cancellation and any capture a cancelled touch left, so moves
            // and releases flow again to the child this press hits, if any.
            mCancelTouchTransaction = false;
            LastEventControl = null;
            
            foreach (LightWeightControl lwc in mChilds)
            {
                // The hit test uses parent-relative rectangles because e is already relative to
                // this control. Example: x 30 here with a child at mLeft 20 reaches the child as x
                // 10.
                Rectangle r = lwc.GetRectangle();
                if (r.Contains(e.X, e.Y) && !lwc.BypassEvent)
                {
                    LastEventControl = lwc;
                    lwc.MouseDown(lwc, new MouseEventArgs(e.Button, 1, e.X - lwc.mLeft, e.Y - lwc.mTop, 0));
                    _ChildGotEvent = true;
                    break;
                }
            }
        }
        /// <summary>
        /// LW-EVENT: LWC의 OnMouseMove 이벤트에 등록할 대리자 함수
        /// </summary>
        protected virtual void OnMouseMove(Object obj, MouseEventArgs e)
        {
            if (!_enabled) return;
            // After CancelTouchTransaction, moves and the release are swallowed until the next
            // press, and the capture stays set.
            if (mCancelTouchTransaction) { return; }
            _ChildGotEvent = false;
            if (LastEventControl != null)
            {
                LastEventControl.MouseMove(LastEventControl, new MouseEventArgs(e.Button, 1, e.X - LastEventControl.mLeft, e.Y - LastEventControl.mTop, 0));
                _ChildGotEvent = true;
            }
            
        }
        /// <summary>
        /// LW-EVENT: LWC의 OnMouseUp 이벤트에 등록할 대리자 함수
        /// </summary>
        protected virtual void OnMouseUp(object obj, MouseEventArgs e)
        {
            if (!_enabled) return;
            if (mCancelTouchTransaction) { return; }
            _ChildGotEvent = false;
            if (LastEventControl != null)
            {
                LastEventControl.MouseUp(LastEventControl, new MouseEventArgs(e.Button, 1, e.X - LastEventControl.mLeft, e.Y - LastEventControl.mTop, 0));
                // The release ends the capture.
                LastEventControl = null;
                _ChildGotEvent = true;
            }
        }
        /// <summary>
        /// LW-NOTIFY: 하위 컨트롤에 대한 Refresh Notify를 받는 이벤트 핸들러
        /// </summary>
        public void RefreshChild(LightWeightControl lwc)
        {
            // Passes the request up the chain until it reaches the form's Refresh.
            RefreshNotify(lwc);
        }
        /// <summary>
        /// 마우스 퍼시스턴스 해제 함수
        /// </summary>
        /// <param name="CancelAllChilds">하위 컨트롤 또한 해제할 것인지 여부</param>
        public virtual void CancelTouchTransaction(bool CancelAllChilds)
        {
            mCancelTouchTransaction = true;
            if (CancelAllChilds)
            {
                // Recurses through the whole subtree when CancelAllChilds is true.
                foreach (LightWeightControl lwc in Childs)
                {
                    lwc.CancelTouchTransaction(CancelAllChilds);
                }
            }
        }
        /// <summary>
        /// 직각을 제거한 사각형 필셀을 반환
        /// </summary>
        protected Point[] MakeRoundedRectangle(int aLeft, int aTop, int aWidth, int aHeight)
        {
            // Eight-point outline with each corner cut 5 pixels diagonally. Example: 0, 0, 100, 40
            // gives (0,5) (5,0) (95,0) (100,5) (100,35) (95,40) (5,40) (0,35).
            Point[] pt = new Point[8];
            pt[0] = new Point(aLeft, aTop + 5);
            pt[1] = new Point(aLeft + 5, aTop);
            pt[2] = new Point(aLeft + aWidth - 5, aTop);
            pt[3] = new Point(aLeft + aWidth, aTop + 5);
            pt[4] = new Point(aLeft + aWidth, aTop + aHeight - 5);
            pt[5] = new Point(aLeft + aWidth - 5, aTop + aHeight);
            pt[6] = new Point(aLeft + 5, aTop + aHeight);
            pt[7] = new Point(aLeft, aTop + aHeight - 5);
            return pt;
        }
        /// <summary>
        /// 직각을 제거한 사각형 필셀을 반환 (컨트롤을 기준으로 함)
        /// </summary>
        protected Point[] MakeRoundedRectangle()
        {
            // Uses absolute coordinates, for drawing on the form's shared buffer.
            return MakeRoundedRectangle(Left, Top, Width, Height);
        }
    }
}
