/*
 * Demo form that builds two table views of sample controls inside a view controller and switches
 * between them. The first table holds cells with a button, a switch, a slider, a selector and a
 * long text box, while the second holds a single button cell. Pressing the button shows a message
 * and removes the selector cell. Selecting the slider cell or the second table's cell swaps the
 * active view. The waiting indicator is turned off during construction and turned on in OnLoad.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Security.Permissions;
using System.Net;
using System.Drawing;
using System.IO;
using System.Reflection;

using Delegates;

namespace LightWeightComponent
{
    public class Test : LightWeightForm
    {
        private LightWeightView view;
        private LightWeightViewController vc1;
        private LightWeightTableView tv1;
        private LightWeightTableView rtv1;

        private LightWeightTableCell cell4;
        private LightWeightTableCell cell5;

        public Test()
        {
            InitializeComponent();

            // Both images come from embedded resources; a missing name yields a null stream, and
            // the Bitmap constructor then fails.
            bmpNormal = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("LightWeightComponent.1.png"));
            bmpHigh = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("LightWeightComponent.2.png"));

            LightWeightButton button = new LightWeightButton();
            button.Text = "1";

            button.ButtonImageHighlighted = bmpHigh;
            button.ButtonImageNormal = bmpNormal;

            // A press on this button runs lc_OnMouseUp, which removes the selector cell.
            button.Press += new LightWeightPressEventHandler(lc_OnMouseUp);
            LightWeightTableCell cell0 = new LightWeightTableCell();
            cell0.Text = "버튼";
            cell0.setControl(button);

            LightWeightSwitch sw = new LightWeightSwitch();
            sw.Text = "option";
            LightWeightTableCell cell1 = new LightWeightTableCell();
            cell1.Text = "체크박스";
            cell1.setControl(sw);

            LightWeightSlider slider = new LightWeightSlider();
            slider.Text = "Value";
            LightWeightTableCell cell2 = new LightWeightTableCell();
            cell2.Text = "슬라이더";
            cell2.setControl(slider);
            // Selecting the slider cell swaps the active table.
            cell2.Select += this.LWTC_OnSelect;

            LightWeightSelector selector = new LightWeightSelector();
            selector.Options = new String[] { "낮음", "중간", "높음" };
            cell4 = new LightWeightTableCell();
            cell4.Text = "셀렉터";
            cell4.setControl(selector);

            LightWeightTextBox tb = new LightWeightTextBox();
            tb.Width = 480;
            tb.Text = "[앵커멘트]  천안함 함체에서 검출된 화약 성분은 어뢰 폭발로 발생했을 가능성이 높은 것으로 알려졌습니다.  합동조사단은 화약과 금속 파편을 정밀 분석해, 가급적 빠른 시일 안에 조사 결과를 발표할 예정입니다.    취재기자 연결합니다.  홍길동 기자!  침몰 원인 규명 작업이 상당 부분 진행된 것 같은데요 어뢰 쪽으로 사실상 결론이 내려진 건가요?  [리포트]    아직 조사단 차원의 공식 확인이 이뤄진 것은 아닙니다.   다만 천안함에서 검출된 화약성분은 위력이 강한 고폭약으로 어뢰에서 사용되는 화약인 RDX일 가능성이 높은 것으로 알려졌습니다.  정부 고위 관계자는 현재 민군 합동조사단에서 화약 성분을 집중적으로 분석하고 있다면서, 이 성분이 RDX로 최종 확인될 경우 어뢰에 의한 폭발을 입증하는 것이라고 설명했습니다.  절단면 근처에서 발견된 금속 파편의 성분도 분석이 상당 부분 진행된 것으로 전해졌습니다.      함체 조사과정에서 발견된 3, 4개의 조각 금속 파편은 알루미늄과 마그네슘의 합금으로 분석됐는데 역시 어뢰를 구성하는 성분입니다.  정부 고위관계자는 이같은 근거를 들어 천안함 침몰 원인을 어뢰 폭발로 사실상 결론 내렸다고 전했습니다.  이 관계자는 또 합금 파편이 중국, 러시아, 독일 제품인지를 정밀 분석 중이라고 덧붙였습니다.  만약 독일제 어뢰를 사용했다면 북한이 자신들의 소행임을 감추기 위해 그랬을 수 있다는 해석이 가능하다고 설명했습니다.  이에 대해 민군합동조사단은 아직까지 조사가 진행 중이라고 신중한 입장을 보였습니다.  합동조사단 관계자는 화약이나 금속 성분에 대한 추가 정밀 조사가 모두 끝나야 정확한 원인을 알 수 있을 것이라고 밝혔습니다.  합동조사단은 침몰 원인에 대한 논란을 빠른 시일 안에 끝내기 위해 이르면 오는 20일쯤, 늦어도 이 달 안에 조사 결과를 발표할 계획입니다.  지금까지 국방부에서 YTN 홍길동입니다.";
            cell5 = new LightWeightTableCell();
            cell5.Text = "텍스트박스";
            cell5.setControl(tb);
            tb.Left = 0;

            tv1 = new LightWeightTableView();

            LightWeightButton rbutton = new LightWeightButton();
            rbutton.Text = "r";
            LightWeightTableCell rcell1 = new LightWeightTableCell();
            rcell1.Text = "버튼";
            rcell1.setControl(rbutton);
            // This second assignment replaces the earlier label, so the cell shows "Right".
            rcell1.Text = "Right";
            rcell1.Select += new LightWeightSelectedEventHandler(LWTC_OnSelect);

            rtv1 = new LightWeightTableView();
            // rtv1 holds only this cell, and selecting it swaps back to the other table.
            rtv1.Add(rcell1);

            vc1 = new LightWeightViewController();

            tv1.Add(cell0);
            tv1.Add(cell1);
            tv1.Add(cell2);
            tv1.Add(cell4);
            tv1.Add(cell5);
            vc1.AddView(tv1);

            vc1.AddView(rtv1);

            this.Add(vc1);

            // The waiter stays off while the form is being built; OnLoad turns it on.
            this.ShowWaiter = false;
        }

        /// <summary>
        /// Sends a GET with a fixed user-agent string and a 30-second timeout, and returns the body
        /// stream for the caller to close. Error statuses and timeouts surface as WebException from
        /// GetResponse.
        /// </summary>
        private Stream getWebStream(string url)
        {
            // Put a proper user agent so that some servers detecting the problem.
            HttpWebRequest req = HttpWebRequest.Create(url) as HttpWebRequest;
            req.UserAgent = "Mozilla/5.0 (Macintosh; U; Intel Mac OS X 10.5; ko; rv:1.9.1.2) Gecko/20090729 Firefox/3.5.2";

            // Method GET 
            req.Method = "GET";

            // Set timeout for 30sec
            req.Timeout = 30000;
            HttpWebResponse res = req.GetResponse() as HttpWebResponse;

            Stream st = res.GetResponseStream();


            return st;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.ShowWaiter = true;
        }

        /// <summary>
        /// Shows a message, then removes the selector cell, which makes tv1 restack the remaining
        /// cells and shrink, and requests a repaint of tv1.
        /// </summary>
        public void lc_OnMouseUp(object sender)
        {
            MsgBox("알림", "테스트입니다.\n텍스트박스를 지웁니다.", null, new string[0]);
            tv1.Remove(cell4);
            tv1.RefreshNotify(tv1);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Handles selection of the slider cell and of the second table's cell. It clears the
        /// cell's Selected flag, then asks the controller to replace the active view with whichever
        /// table is not active.
        /// </summary>
        private void LWTC_OnSelect(object obj, int SelectedIndex)
        {
            LightWeightTableCell tc = (LightWeightTableCell)obj;
            tc.Selected = false;

            if (vc1.ActiveView == tv1)
                vc1.ReplaceActiveView(rtv1);
            else
                vc1.ReplaceActiveView(tv1);
        }

        Bitmap bmpNormal;
        Bitmap bmpHigh;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The designer container is disposed only on an explicit Dispose, not from a finalizer;
        /// the base form is disposed in both cases.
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
        /// Designer setup: it creates the component container and a main menu, and sets DPI
        /// scaling, the caption and auto-scrolling.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.Menu = this.mainMenu1;
            //
            // Test
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Text = "Test";
            this.AutoScroll = true;
        }

        private System.Windows.Forms.MainMenu mainMenu1;
    }
}
