/*
 * Presents the settings screen as a set of LightWeightTableView pages driven by one
 * LightWeightViewController, and stores the user's choices in the static Configuration class and
 * in the parent HyperTouchMain. The constructor builds the main page at once. Each sub-page is
 * built fresh when its main-page cell is selected, and is swapped back out through its leading
 * "back" cell. Every button, cell, view and control carries an enum tag, and the shared handlers
 * (Button_OnPress, TableCell_OnSelect, TableView_OnSelect, Control_OnValueChanged) switch on that
 * tag to act. On close the parent saves options, and if NeedReload was set and the close was not
 * forced by a phone or SMS state change, the parent also rebuilds its items.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using LightWeightComponent;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;
using Microsoft.WindowsMobile.Telephony;
using OpenNETCF.WindowsMobile;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using Welritro;

namespace HyperTouch
{
    /// <summary>
    /// Options form owned by a HyperTouchMain. Most actions end by calling parent methods such as
    /// saveOptions, deleteAllItems, loadItems, setupAllItemXY and gotoPage, and then closing this
    /// form.
    /// </summary>
    internal class frmOptions : LightWeightForm
    {
        /// <summary>
        /// Flag that SoftReset passes to ExitWindowsEx to ask the device to restart.
        /// </summary>
        const uint EWX_REBOOT = 0x00000002;
        const uint EWX_POWEROFF = 0x00000008;
        /// <summary>
        /// Native shutdown call imported from aygshell.dll. SoftReset passes 0 as the reserved
        /// second argument.
        /// </summary>
        [DllImport("aygshell.dll")]
        private static extern bool ExitWindowsEx(uint uFlags, int dwReserved);
       

        /// <summary>
        /// Root page of the options tree. Every GotoMainMenu cell swaps this view back in.
        /// </summary>
        private LightWeightTableView view1;
        /// <summary>
        /// Controller holding every page. Each sub-page method calls AddView on it and then
        /// ReplaceActiveView to show the new page.
        /// </summary>
        private LightWeightViewController vc;
        /// <summary>
        /// Parent launcher. SetupMainMenu reads its isStandAlone flag during construction, so it
        /// must be non-null when the form is created.
        /// </summary>
        private HyperTouchMain p;

        /// <summary>
        /// Main-page cells in display order. They are collected here first and added to view1 in
        /// one pass at the end of SetupMainMenu.
        /// </summary>
        private List<LightWeightTableCell> Cells;
        /// <summary>
        /// Kept as a field so that Button_OnPress can switch it on after a background image is
        /// picked with the browse button. Both controls are created together in ShowDisplayOption,
        /// so the field is set before that button can be pressed.
        /// </summary>
        private LightWeightSwitch _swUseBackground;

        /// <summary>
        /// Builds the whole main page immediately, so the page reflects radio and Configuration
        /// state as they are at construction time.
        /// </summary>
        public frmOptions(HyperTouchMain parent)
        {
            p = parent;
            SetupMainMenu();
        }

        private LightWeightView view;
        private LightWeightViewController vc1;
        private LightWeightTableView tv1;
        private LightWeightTableView rtv1;
        /// <summary>
        /// Watches phone signal strength. Any change raises _phoneState_Changed, which closes the
        /// form.
        /// </summary>
        private SystemState _phoneState;
        private SystemState _smsState;

        /// <summary>
        /// Subscribes to signal-strength and unread-SMS changes after the base load. Both
        /// subscriptions share one handler, so either kind of change closes the options screen.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _phoneState = new SystemState(SystemProperty.PhoneSignalStrength);
            _phoneState.Changed +=this._phoneState_Changed;
            _smsState = new SystemState(SystemProperty.MessagingSmsUnread);
            _smsState.Changed += this._phoneState_Changed;
        }

        /// <summary>
        /// Releases the two SystemState watchers, but only on an explicit dispose and only if
        /// OnLoad has created them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _phoneState != null) _phoneState.Dispose();
            if (disposing && _smsState != null) _smsState.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Marks the close as forced before calling Close, so OnClosed still saves options but
        /// skips the slower item reload.
        /// </summary>
        void _phoneState_Changed(object sender, ChangeEventArgs args)
        {
            _forcedClose = true;
            Close();
        }


        /// <summary>
        /// Set only by _phoneState_Changed. OnClosed reads it to skip rebuilding items.
        /// </summary>
        private bool _forcedClose = false;
        /// <summary>
        /// Raised by display changes that alter how items are drawn (frame, cover, background
        /// image). OnClosed then deletes and reloads all items.
        /// </summary>
        private bool NeedReload = false;
        /// <summary>
        /// Page that was active before the top-item list opened. TableView_OnSelect uses its
        /// SelectedIndex to find the cell that opened the list and then returns to it.
        /// </summary>
        private LightWeightView _prevView;

        /// <summary>
        /// Pushes the settings to the parent in a fixed order: apply the pinned-line region,
        /// persist the options, refresh the information area, then optionally reload items. Any
        /// exception is swallowed, so closing always completes even if one of these steps fails.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                p.setRegion(Configuration.PinnedLine);
                p.saveOptions();
                p.UpdateInformation();

                // Reload order matters: items are cleared, read back from configuration, laid out
                // with fresh coordinates, and only then is page 0 shown.
                if (NeedReload && !_forcedClose)
                {
                    p.deleteAllItems();
                    p.loadItems();
                    p.setupAllItemXY();
                    p.gotoPage(0);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the root page. Cells with HasChildOption and a CellTags value open sub-pages
        /// through TableCell_OnSelect, while cells holding a button or switch act through the
        /// shared button and value handlers.
        /// </summary>
        public void SetupMainMenu()
        {
            Cells = new List<LightWeightTableCell>();

            vc = new LightWeightViewController();

            view1 = new LightWeightTableView();
            view1.Text = "Options";
            view1.Footer = "Hypertouch copyright by Calvenor 2010";
            // Friction applied to scrolling of the root page. The sub-pages do not set it.
            view1.ScrollFriction = 0.90f;
            vc.AddView(view1);

            LightWeightTableCell cell;
            LightWeightButton button;
            LightWeightSwitch sw;

            // -----------------
            // 돌아가기
            cell = new LightWeightTableCell();
            cell.Text = "돌아가기";
            cell.Description = "하이퍼터치화면으로 돌아갑니다";
            button = new LightWeightButton();
            button.Text = "돌아가기";
            // The Return tag makes Button_OnPress call Close, which goes through OnClosed's save
            // path.
            button.Tag = ButtonTags.Return;
            button.Press += this.Button_OnPress;
            cell.setControl(button);
            cell.Height = 80;
            Cells.Add(cell);

            // ------------------
            // 버전 정보
            cell = new LightWeightTableCell();
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            string sver = "하이퍼터치 " + ver.Major + "." + ver.Minor + "." + ver.Build + "."+ver.Revision ;

            cell.Text = "버전 정보 : " + sver;
            // The description shows the detected device nickname next to the model name, both read
            // from DeviceOemModel.
            cell.Description = DeviceOemModel.getDeviceModel().Nick + " " + DeviceOemModel.getDeviceModel().DeviceModel;
            Cells.Add(cell);

            //-----------------
            // 항목 구성
            cell = new LightWeightTableCell();
            cell.Text = "항목 관리";
            cell.HasChildOption = true;
            cell.Height = 60;
            // ItemMgr routes to ShowItemManager when the cell is selected.
            cell.Tag = CellTags.ItemMgr;
            cell.Select += this.TableCell_OnSelect;
            Cells.Add(cell);


            // -------------------
            // 무선랜            
            if (DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2 && DeviceOemModel.getDeviceModel().Company == DeviceOemModel.Telecom.KTF)
            {
                // For one specific DeviceNick and Telecom combination, the wireless LAN cell gets
                // only the setup button. All other devices also get the on/off and startup
                // switches below.
                cell = new LightWeightTableCell();
                cell.Text = "무선랜";
                button = new LightWeightButton();
                button.Text = "설정";
                button.Tag = ButtonTags.WifiSetup;
                button.Press += this.Button_OnPress;
                cell.setControl(button);

                Cells.Add(cell);
            }
            else
            {
                
                cell = new LightWeightTableCell();
                cell.Text = "무선랜";
                button = new LightWeightButton();
                button.Text = "설정";
                button.Tag = ButtonTags.WifiSetup;
                button.Press += this.Button_OnPress;
                cell.setControl(button);

                sw = new LightWeightSwitch();
                sw.TextNormal = "Off";
                sw.TextHighlighted = "On";
                sw.Tag = ControlTags.WifiOnOff;
                // The switch starts from the live radio state, not from Configuration. The
                // switches use 1 for on and 0 for off.
                sw.Checked = (RadioDeviceHelper.IsOn(RadioType.WiFi) ? 1 : 0);
                sw.ValueChanged += this.Control_OnValueChanged;
                cell.Add(sw);
                // Switch positions are absolute offsets inside the cell: the on/off switch at x
                // 220 and the startup switch at x 120, both 10 from the top.
                sw.Left = 220;
                sw.Top = 10;

                sw = new LightWeightSwitch();
                sw.TextNormal = "자동";
                sw.Tag = ControlTags.WifiOnAtStartup;
                // Mirrors Configuration.TurnOnWifiAtStartup. This form only stores the flag and
                // does not turn the radio on itself.
                sw.Checked = (Configuration.TurnOnWifiAtStartup ? 1 : 0);
                sw.ValueChanged += this.Control_OnValueChanged;
                cell.Add(sw);
                sw.Left = 120;
                sw.Top = 10;

                Cells.Add(cell);                
            }


            // ----------
            // 블루투스
            cell = new LightWeightTableCell();
            cell.Text = "블루투스";
            button = new LightWeightButton();
            button.Text = "설정";
            button.Tag = ButtonTags.BlueToothSetup;
            button.Press += this.Button_OnPress;
            cell.setControl(button);

            sw = new LightWeightSwitch();
            sw.TextNormal = "Off";
            sw.TextHighlighted = "On";
            sw.Tag = ControlTags.BlueToothOnOff;
            // Same pattern as the wireless LAN cell: the live Bluetooth radio state seeds the
            // switch, and changes go straight to RadioDeviceHelper.
            sw.Checked = (RadioDeviceHelper.IsOn(RadioType.Bluetooth) ? 1 : 0);
            sw.ValueChanged += this.Control_OnValueChanged;
            cell.Add(sw);
            sw.Left = 220;
            sw.Top = 10;

            sw = new LightWeightSwitch();
            sw.TextNormal = "자동";
            sw.Tag = ControlTags.BlutetoothOnAtStartup;
            // Stores the startup preference under the BlutetoothOnAtStartup tag, which
            // Control_OnValueChanged maps to TurnOnBluetoothAtStartup.
            sw.Checked = (Configuration.TurnOnBluetoothAtStartup ? 1 : 0);
            sw.ValueChanged += this.Control_OnValueChanged;
            cell.Add(sw);
            sw.Left = 120;
            sw.Top = 10;

            Cells.Add(cell);

            // ------------
            // 무선접속관리자
            cell = new LightWeightTableCell();
            cell.Text = "무선 접속 관리자";
            button = new LightWeightButton();
            button.Text = "실행";
            // Opens a connection-manager program chosen per device in Button_OnPress.
            button.Tag = ButtonTags.WirelessConnectionManager;
            button.Press += this.Button_OnPress;
            cell.setControl(button);
            Cells.Add(cell);

            // -----------------
            // 높이 조절
            cell = new LightWeightTableCell();
            cell.Text = "높이 조절";
            cell.HasChildOption = true;
            cell.Height = 60;
            // Opens the height and pinned-line page built by SetDimension.
            cell.Tag = CellTags.SetDimension;
            cell.Select += this.TableCell_OnSelect;
            Cells.Add(cell);

            // -----------------
            // 표시 옵션 (+ physics ,  feedback
            cell = new LightWeightTableCell();
            cell.Text = "표시 옵션";
            cell.HasChildOption = true;
            cell.Height = 60;
            // Opens ShowDisplayOption, which holds the top-area, physics, feedback, cover and
            // background settings.
            cell.Tag = CellTags.ShowDisplayOption;
            cell.Select += this.TableCell_OnSelect;
            Cells.Add(cell);

            // -----------
            // 하드웨어 키
            if (p.isStandAlone)
            {
                // The hardware key page exists only in standalone mode. Every row inside it also
                // requires standalone mode.
                cell = new LightWeightTableCell();
                cell.Text = "하드웨어 키";
                cell.HasChildOption = true;
                cell.Height = 60;
                cell.Tag = CellTags.ShowHardwareOption;
                cell.Select += this.TableCell_OnSelect;
                Cells.Add(cell);
            }

            // -----------------
            // 시스템 옵션
            cell = new LightWeightTableCell();
            cell.Text = "시스템 옵션";
            cell.HasChildOption = true;
            cell.Height = 60;
            cell.Tag = CellTags.ShowSystemOption;
            cell.Select += this.TableCell_OnSelect;
            Cells.Add(cell);

            // -----------
            // 하이퍼터치 종료
            if (p.isStandAlone)
            {
                // Quit is offered only in standalone mode. The same button also appears on the
                // system options page.
                cell = new LightWeightTableCell();
                cell.Text = "하이퍼터치 종료";
                button = new LightWeightButton();
                button.Text = "종료";
                button.Tag = ButtonTags.Quit;
                button.Press += this.Button_OnPress;
                cell.setControl(button);
                cell.Height = 80;
                Cells.Add(cell);
            }

            // Cells are added in list order, so the order of the blocks above is the on-screen
            // order. Add(vc) then attaches the controller, and with it view1, to the form.
            for (int i = 0; i < Cells.Count; i++)
            {
                view1.Add(Cells[i]);
            }
            Add(vc);
        }

        /// <summary>
        /// Builds the item management page. Each button here either opens a parent dialog (AddItem)
        /// or runs a confirm-then-rebuild action (Init, Search, Compact, Load), and Save copies the
        /// configuration file.
        /// </summary>
        public void ShowItemManager()
        {
            LightWeightTableCell cell;
            LightWeightButton button;
            LightWeightTableView view2;

            view2 = new LightWeightTableView();
            view2.Text = "항목 관리";
            vc.AddView(view2);

            cell = new LightWeightTableCell();
            cell.Text = "< 돌아가기";
            // Leading back cell. Selecting it returns to view1 through the GotoMainMenu case.
            cell.Tag = CellTags.GotoMainMenu;
            cell.Select = this.TableCell_OnSelect;
            view2.Add(cell);

            button = new LightWeightButton();
            button.Text = "항목 추가";
            // All three add buttons go to AddItem, differing only in the ItemType passed on.
            button.Tag = ButtonTags.AddItem;
            button.Press += this.Button_OnPress;
            cell = new LightWeightTableCell();
            cell.Text = "바로가기 추가";
            cell.Description = "바로가기 항목들을 추가합니다";
            cell.setControl(button);
            view2.Add(cell);

            button = new LightWeightButton();
            button.Text = "항목 추가";
            button.Tag = ButtonTags.AddContact;
            button.Press += this.Button_OnPress;
            cell = new LightWeightTableCell();
            cell.Text = "연락처 추가";
            cell.Description = "연락처 항목들을 추가합니다";
            cell.setControl(button);
            view2.Add(cell);

            button = new LightWeightButton();
            button.Text = "항목 추가";
            button.Tag = ButtonTags.AddBookmark;
            button.Press += this.Button_OnPress;
            cell = new LightWeightTableCell();
            cell.Text = "즐겨찾기 추가";
            cell.Description = "즐겨찾기 항목들을 추가합니다";
            cell.setControl(button);
            view2.Add(cell);

            button = new LightWeightButton();
            button.Text = "초기화";
            // Init wipes all items and recreates a single entry after confirmation.
            button.Tag = ButtonTags.Init;
            button.Press += this.Button_OnPress;
            cell = new LightWeightTableCell();
            cell.Text = "초기화";
            cell.Description = "항목을 모두 지웁니다";
            cell.setControl(button);
            view2.Add(cell);

            button = new LightWeightButton();
            button.Text = "탐색";
            // Search rebuilds all items from the installed programs after confirmation.
            button.Tag = ButtonTags.Search;
            button.Press += this.Button_OnPress;
            cell = new LightWeightTableCell();
            cell.Text = "항목탐색";
            cell.Description = "설치된 프로그램을 모두 등록합니다";
            cell.setControl(button);
            view2.Add(cell);

            button = new LightWeightButton();
            button.Text = "정리";
            // Compact removes gaps between items and relays out the pages.
            button.Tag = ButtonTags.Compact;
            button.Press += this.Button_OnPress;
            cell = new LightWeightTableCell();
            cell.Text = "화면 정리";
            cell.Description = "항목 사이의 빈 공간을 제거합니다";
            cell.setControl(button);
            view2.Add(cell);

            button = new LightWeightButton();
            button.Text = "불러오기";
            // Load and Save swap config.xml in the working directory with another XML file.
            button.Tag = ButtonTags.Load;
            button.Press += this.Button_OnPress;
            cell = new LightWeightTableCell();
            cell.Text = "구성파일 불러오기";
            cell.Description = "다른 구성파일을 불러옵니다";
            cell.setControl(button);
            view2.Add(cell);

            button = new LightWeightButton();
            button.Text = "저장";
            button.Tag = ButtonTags.Save;
            button.Press += this.Button_OnPress;
            cell = new LightWeightTableCell();
            cell.Text = "구성파일 저장";
            cell.Description = "현재 구성을 저장합니다";
            cell.setControl(button);
            view2.Add(cell);

            vc.ReplaceActiveView(view2);
        }

        /// <summary>
        /// Builds the height page. PinnedLine is a signed count, where the magnitude is the number
        /// of pinned rows and the sign is their position (positive for top, negative or zero for
        /// bottom). The slider edits the magnitude and the selector edits the sign.
        /// </summary>
        public void SetDimension()
        {
            LightWeightTableCell cell;
            LightWeightSlider sl;
            LightWeightSelector sel;
            LightWeightTableView view2;

            view2 = new LightWeightTableView();
            view2.Text = "높이 조절";
            vc.AddView(view2);

            cell = new LightWeightTableCell();
            cell.Text = "< 돌아가기";
            cell.Tag = CellTags.GotoMainMenu;
            cell.Select = this.TableCell_OnSelect;
            view2.Add(cell);
            cell = new LightWeightTableCell();
            cell.Text = "고정항목 줄 수";
            sl = new LightWeightSlider();
            sl.MinValue = 0;
            sl.MaxValue = 4;
            sl.Tag = ControlTags.PinnedLine;
            sl.ValueChanged += this.Control_OnValueChanged;
            // The slider shows the magnitude only; for example, PinnedLine -2 shows as 2 on a 0 to
            // 4 scale.
            sl.Value = Math.Abs(Configuration.PinnedLine);
            cell.setControl(sl);
            view2.Add(cell);

            cell = new LightWeightTableCell();
            cell.Text = "고정항목 위치";
            sel = new LightWeightSelector();
            string[] opt = { "하단", "상단" };
            sel.Options = opt;
            sel.Tag = ControlTags.PinnedPosition;
            sel.ValueChanged += this.Control_OnValueChanged;
            // Index 1 is the top option and index 0 the bottom option; for example, PinnedLine 3
            // selects index 1, while -2 or 0 select index 0.
            sel.SelectedIndex = Math.Sign(Configuration.PinnedLine) > 0 ? 1 : 0;
            cell.setControl(sel);
            view2.Add(cell);

            // The three rows below are shown only when not standalone, that is, when the launcher
            // runs inside the today screen. There they control its row count and margins.
            if (!(p.isStandAlone))
            {
                cell = new LightWeightTableCell();
                cell.Text = "항목 줄 수";
                cell.Description = "오늘 화면에서의 높이를 조절합니다";
                sl = new LightWeightSlider();
                sl.MinValue = 1;
                sl.MaxValue = 5;
                sl.Tag = ControlTags.TodayLine;
                sl.ValueChanged += this.Control_OnValueChanged;
                // Row limit from 1 to 5. Control_OnValueChanged keeps the pinned-row count below
                // this limit in both directions.
                sl.Value = Configuration.itemDimensionYLimit;
                sl.Height = 60;
                cell.setControl(sl);
                view2.Add(cell);
            }


            if (!(p.isStandAlone))
            {

                cell = new LightWeightTableCell();
                cell.Text = "윗쪽 간격";
                cell.Description = "오늘 화면에서 위 아이템과의 간격을 줍니다";
                sl = new LightWeightSlider();
                sl.MinValue = 0;
                sl.MaxValue = 50;
                // The InformationAreaHeight tag writes Configuration.TopMargin, on a range of 0 to
                // 50.
                sl.Tag = ControlTags.InformationAreaHeight;
                sl.ValueChanged += this.Control_OnValueChanged;
                sl.Value = Configuration.TopMargin;
                sl.Height = 60;
                cell.setControl(sl);
                view2.Add(cell);
            }

            if (!(p.isStandAlone))
            {

                cell = new LightWeightTableCell();
                cell.Text = "아랫쪽 간격";
                cell.Description = "오늘 화면에서 아래 아이템과의 간격을 줍니다";
                sl = new LightWeightSlider();
                sl.MinValue = 0;
                sl.MaxValue = 50;
                // Writes Configuration.BottomMargin, also on a range of 0 to 50.
                sl.Tag = ControlTags.BottomMargin;
                sl.ValueChanged += this.Control_OnValueChanged;
                sl.Value = Configuration.BottomMargin;
                sl.Height = 60;
                cell.setControl(sl);
                view2.Add(cell);
            }

            vc.ReplaceActiveView(view2);
        }

        /// <summary>
        /// Opens a picker for the left or right top-area item. The obj argument is the selected
        /// cell, and its control must be a LightWeightTextBox. Row 0 shows the current choice and
        /// row i+1 stands for TopItemList[i], which is why TableView_OnSelect subtracts one.
        /// </summary>
        public void showTopItemList(object obj)
        {
            LightWeightTableCell cell = (LightWeightTableCell)obj;

            LightWeightTableView view2 = new LightWeightTableView();

            view2.Text = cell.Text;

            view2.Tag = ViewTags.TopItemList;
            // Unlike the other pages, this one reacts through the view-level Select event, so one
            // handler serves every row of the list.
            view2.Select += this.TableView_OnSelect;

            vc.AddView(view2);

            // Reads the current choice from the cell's text box rather than from Configuration.
            // The box was filled from Configuration when the page was built and is updated on
            // every pick.
            LightWeightTextBox t = (LightWeightTextBox)cell.getControl();

            cell = new LightWeightTableCell();
            cell.Text = "현재선택 : " + t.Text;
            view2.Add(cell);

            for (int i = 0; i < Configuration.TopItemList.Length; i++)
            {
                cell = new LightWeightTableCell();
                cell.Text = "< " + Configuration.TopItemList[i];
                view2.Add(cell);
            }

            // Captures the display-options page before replacing it. Its SelectedIndex still
            // points at the left or right cell that opened this list.
            _prevView = vc.ActiveView;
            vc.ReplaceActiveView(view2);            
        }

        /// <summary>
        /// Builds the display options page. The two top-area cells open showTopItemList. The
        /// switches write Configuration directly, and the cover and background changes set
        /// NeedReload.
        /// </summary>
        public void ShowDisplayOption()
        {
            LightWeightTableCell cell;
            LightWeightButton button;
            LightWeightSwitch sw;
            LightWeightTextBox tb;

            LightWeightTableView view2;

            view2 = new LightWeightTableView();
            view2.Text = "표시 옵션";
            vc.AddView(view2);

            cell = new LightWeightTableCell();
            cell.Text = "< 돌아가기";
            cell.Tag = CellTags.GotoMainMenu;
            cell.Select = this.TableCell_OnSelect;
            view2.Add(cell);

            cell = new LightWeightTableCell();
            cell.Text = "좌측 정보 구성";
            cell.HasChildOption = true;
            cell.Tag = CellTags.LeftTopItem;
            cell.Select += this.TableCell_OnSelect;            
            tb = new LightWeightTextBox();
            tb.Width = 250;
            tb.Alignment = LightWeightTextBox.TextAlignment.Right;
            // The text box shows the name at index LeftTopItem, so that index must lie within
            // TopItemList.
            tb.Text = Configuration.TopItemList[Configuration.LeftTopItem];
            tb.BypassEvent = true;
            cell.setControl(tb);
            tb.Left -= 30;
            cell.Height = 60;
            view2.Add(cell);

            cell = new LightWeightTableCell();
            cell.Text = "우측 정보 구성";
            cell.HasChildOption = true;
            cell.Tag = CellTags.RightTopItem;
            cell.Select += this.TableCell_OnSelect;
            tb = new LightWeightTextBox();
            tb.Width = 250;
            tb.Alignment = LightWeightTextBox.TextAlignment.Right;
            tb.Text = Configuration.TopItemList[Configuration.RightTopItem];
            tb.BypassEvent = true;
            cell.setControl(tb);
            tb.Left -= 30;
            cell.Height = 60;
            view2.Add(cell);

            cell = new LightWeightTableCell();
            cell.Text = "Physics 사용";
            cell.Description = "화면 넘김시 감속,탄성 효과를 제어합니다";
            sw = new LightWeightSwitch();
            sw.TextNormal = "Off";
            sw.TextHighlighted = "On";
            sw.Tag = ControlTags.UsePhysics;
            // Switches take the int 1 or 0, converted from the boolean setting.
            sw.Checked = (Configuration.UsePhysics ? 1 : 0);

            sw.ValueChanged += this.Control_OnValueChanged;
            cell.setControl(sw);
            cell.Height = 80;

            view2.Add(cell);

            cell = new LightWeightTableCell();
            cell.Text = "Feed Back 사용";
            cell.Description = "터치시 진동 피드백이 발생합니다";
            sw = new LightWeightSwitch();
            sw.TextNormal = "Off";
            sw.TextHighlighted = "On";
            sw.Tag = ControlTags.UseFeedback;
            sw.Checked = (Configuration.UseFeedback ? 1 : 0);

            sw.ValueChanged += this.Control_OnValueChanged;
            cell.setControl(sw);
            cell.Height = 80;

            view2.Add(cell);

            cell = new LightWeightTableCell();
            cell.Text = "아이콘 커버";
            cell.Description = "아이콘 위에 반투명 커버를 사용합니다";
            sw = new LightWeightSwitch();
            sw.TextNormal = "Off";
            sw.TextHighlighted = "On";
            sw.Tag = ControlTags.DrawDefaultItemCover;
            // A change to this flag sets NeedReload in Control_OnValueChanged, so items are
            // redrawn when the form closes.
            sw.Checked = (Configuration.DrawDefaultItemCover ? 1 : 0);

            sw.ValueChanged += this.Control_OnValueChanged;
            cell.setControl(sw);
            cell.Height = 80;

            view2.Add(cell);

            cell = new LightWeightTableCell();
            cell.Text = "배경이미지 사용";
            cell.Description = "배경이미지를 사용합니다.";
            button = new LightWeightButton();
            button.Text = "배경설정";
            // The browse button picks an image and turns the feature on in one step (see the
            // BrowseBackgroundImage case).
            button.Tag = ButtonTags.BrowseBackgroundImage;
            button.Press += this.Button_OnPress;
            cell.setControl(button);            

            // The switch sits in the same cell as the browse button, at the same absolute offset
            // as the radio switches on the main page.
            _swUseBackground = new LightWeightSwitch();
            _swUseBackground.TextNormal = "Off";
            _swUseBackground.TextHighlighted = "On";
            _swUseBackground.Tag = ControlTags.UseBackgroundImage;
            _swUseBackground.Checked = (Configuration.UseBackgroundImage ? 1 : 0);
            _swUseBackground.ValueChanged += this.Control_OnValueChanged;
            _swUseBackground.Left = 220;
            _swUseBackground.Top = 10;
            
            cell.Add(_swUseBackground);
            cell.Height = 80;
            view2.Add(cell);

            vc.ReplaceActiveView(view2);
            
        }

        /// <summary>
        /// Builds the hardware key page. Every optional row requires standalone mode plus a
        /// specific DeviceNick, so on other devices the page holds only the back cell.
        /// </summary>
        public void ShowHardwareOption()
        {
            LightWeightTableCell cell;
            LightWeightSelector sel;
            LightWeightSwitch sw;

            LightWeightTableView view2;

            view2 = new LightWeightTableView();
            view2.Text = "하드웨어 키";
            vc.AddView(view2);

            cell = new LightWeightTableCell();
            cell.Text = "< 돌아가기";
            cell.Tag = CellTags.GotoMainMenu;
            cell.Select = this.TableCell_OnSelect;
            view2.Add(cell);

            if (p.isStandAlone && DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2)
            {
                cell = new LightWeightTableCell();
                cell.Text = "통화종료키";
                cell.Description = "종료키를 눌렀을 경우의 동작을 설정합니다";
                sel = new LightWeightSelector();
                sel.Width = 270;
                // Options come from Configuration.EndKeyActionList. The stored EndKeyAction is
                // used directly as the index into that list.
                sel.Options = Configuration.EndKeyActionList;
                sel.Tag = ControlTags.EndKeyAction;
                sel.ValueChanged += this.Control_OnValueChanged;
                sel.SelectedIndex = Configuration.EndKeyAction;
                cell.setControl(sel);
                view2.Add(cell); 
            }
            if (p.isStandAlone && DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2)
            {
                cell = new LightWeightTableCell();
                cell.Text = "연속 통화종료키";
                cell.Description = "종료키를 연속으로 눌렀을 경우의 동작을 설정합니다";
                sel = new LightWeightSelector();
                sel.Width = 200;
                // Same pattern with DoubleEndKeyActionList and DoubleEndKeyAction.
                sel.Options = Configuration.DoubleEndKeyActionList;
                sel.Tag = ControlTags.DoubleEndKeyAction;
                sel.ValueChanged += this.Control_OnValueChanged;
                sel.SelectedIndex = Configuration.DoubleEndKeyAction;
                cell.setControl(sel);
                view2.Add(cell);
            }
            if (p.isStandAlone && DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA)
            {
                cell = new LightWeightTableCell();
                cell.Text = "4방향키 사용";
                cell.Description = "방향키를 페이지이동과 부가기능에 사용합니다";
                sw = new LightWeightSwitch();
                sw.TextNormal = "Off";
                sw.TextHighlighted = "On";
                // Arrow-key use is offered only for a different DeviceNick than the two end-key
                // rows above.
                sw.Tag = ControlTags.UseArrowReturnKey;
                sw.Checked = (Configuration.UseArrowReturnKey ? 1 : 0);

                sw.ValueChanged += this.Control_OnValueChanged;
                cell.setControl(sw);

                view2.Add(cell);
            }

            vc.ReplaceActiveView(view2);
        }
        
        /// <summary>
        /// Builds the system options page: an optional autostart switch, a reboot button and, in
        /// standalone mode, the quit button.
        /// </summary>
        public void ShowSystemOption() 
        {
            LightWeightTableCell cell;
            LightWeightButton button;
            LightWeightSwitch sw;

            LightWeightTableView view2;

            view2 = new LightWeightTableView();
            view2.Text = "시스템 옵션";
            vc.AddView(view2);

            cell = new LightWeightTableCell();
            cell.Text = "< 돌아가기";
            cell.Tag = CellTags.GotoMainMenu;
            cell.Select = this.TableCell_OnSelect;
            view2.Add(cell);

            // Autostart is offered only in standalone mode, on one DeviceNick, and on OS version
            // 5.2 with a build number above 21139.
            if (p.isStandAlone && DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2
                && System.Environment.OSVersion.Version.Major == 5
                && System.Environment.OSVersion.Version.Minor == 2
                && System.Environment.OSVersion.Version.Build>21139)
            {
                cell = new LightWeightTableCell();
                cell.Text = "자동 시작";
                cell.Description = "윈도우 재시작시 하이퍼터치를 자동실행합니다";
                sw = new LightWeightSwitch();
                sw.TextNormal = "Off";
                sw.TextHighlighted = "On";
                sw.Tag = ControlTags.AutomaticStartup;
                try
                {
                    // The switch state is taken from whether the shortcut exists in the Startup
                    // folder. If the folder lookup throws, the switch keeps its default state.
                    sw.Checked = (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\HyperTouch.lnk") ? 1 : 0);
                }
                catch { }

                sw.ValueChanged += this.Control_OnValueChanged;
                cell.setControl(sw);
                cell.Height = 80;
                view2.Add(cell);
            }

            cell = new LightWeightTableCell();
            cell.Text = "시스템 재시작";
            button = new LightWeightButton();
            button.Text = "재시작";
            // Reboot asks for confirmation and saves options before SoftReset.
            button.Tag = ButtonTags.Reboot;
            button.Press += this.Button_OnPress;
            cell.setControl(button);
            view2.Add(cell);

            if (p.isStandAlone)
            {
                cell = new LightWeightTableCell();
                cell.Text = "하이퍼터치 종료";
                button = new LightWeightButton();
                button.Text = "종료";
                button.Tag = ButtonTags.Quit;
                button.Press += this.Button_OnPress;
                cell.setControl(button);
                cell.Height = 80;
                view2.Add(cell);
            }

            vc.ReplaceActiveView(view2);
        }

        /// <summary>
        /// Shared press handler. obj must be a LightWeightButton whose Tag is a ButtonTags value,
        /// and the tag alone selects the action.
        /// </summary>
        public void Button_OnPress(object obj)
        {
            LightWeightButton b = (LightWeightButton)obj;

            switch ((ButtonTags)b.Tag)
            {
                case ButtonTags.Quit:
                    // Exits through the parent's menu handler, passing this form as the sender and
                    // null as the event args.
                    p.mnuExit_Click(this, null);
                    break;
                case ButtonTags.Return:
                    Close();
                    break;
                case ButtonTags.WifiSetup:
                    // The setup program depends on DeviceNick and, for one nickname, also on
                    // Telecom. With that nickname and a Telecom value other than the two checked,
                    // nothing is launched.
                    if (DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2)
                    {
                        if (DeviceOemModel.getDeviceModel().Company == DeviceOemModel.Telecom.SKT)
                        {
                            Process.Start("\\windows\\setting_wifi.exe", "");
                        }
                        else if (DeviceOemModel.getDeviceModel().Company == DeviceOemModel.Telecom.KTF)
                        {
                            Process.Start("\\windows\\show wifi.exe", "");
                        }
                    }
                    else
                    {
                        // Other devices open the control panel host with an applet argument.
                        Process.Start("\\windows\\ctlpnl.exe", "cplmain.cpl,17");
                    }
                    break;
                case ButtonTags.BlueToothSetup:
                    if (DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2)
                    {
                        // Bluetooth setup follows the same per-device split, without a Telecom
                        // check.
                        Process.Start("\\windows\\setting_bt.exe", "");
                    }
                    else
                    {
                        Process.Start("\\windows\\ctlpnl.exe", "cplmain.cpl,23");
                    }
                    break;
                case ButtonTags.WirelessConnectionManager:
                    if (DeviceOemModel.getDeviceModel().Nick == DeviceOemModel.DeviceNick.OMNIA2)
                    {
                        Process.Start("\\windows\\setting_a.exe", "");
                    }
                    else
                    {
                        Process.Start("\\windows\\wrlsmgr.exe", "");
                    }
                    break;
                case ButtonTags.Reboot:
                    // The confirmation defaults to the second button, so an accidental confirm
                    // does not reboot.
                    DialogResult t = MessageBox.Show("열려있는 프로그램이나 문서가 없는지 확인하세요. 정말로 시스템을 재시작하시겠습니까?", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                    if (t == DialogResult.Yes)
                    {
                        try
                        {
                            // Saving is best effort, and a failure does not stop the reboot. Going
                            // through Close is skipped, so OnClosed's steps do not run before the
                            // restart.
                            p.saveOptions();
                        }
                        catch { }
                        SoftReset();
                    }
                    break;
                case ButtonTags.Init:
                    Init();
                    break;
                case ButtonTags.AddItem:
                    // AddItem closes the form only if the parent's item count actually grew.
                    AddItem(ItemType.executable);
                    break;
                case ButtonTags.AddContact:
                    AddItem(ItemType.contact);
                    break;
                case ButtonTags.AddBookmark:
                    AddItem(ItemType.bookmark);
                    break;
                case ButtonTags.Compact:
                    Compact();
                    break;
                case ButtonTags.Search:
                    Search();
                    break;
                case ButtonTags.Save:
                    Save();
                    break;
                case ButtonTags.Load:
                    Load();
                    break;
                case ButtonTags.BrowseBackgroundImage:
                    // The picker starts in the images folder under the parent's working directory.
                    // A null file name means nothing was chosen, and then nothing changes.
                    FileDialog f = new FileDialog(p.WorkingDirectory + "\\images");
                    f.ShowDialog();
                    f.Dispose();
                    if (f.getFileName() == null)
                        break;

                    // Records the image and turns the flag on before loadWallpaper. On failure the
                    // flag is cleared again, but BackgroundImage keeps the chosen path.
                    Configuration.BackgroundImage = f.getFileName();
                    Configuration.UseBackgroundImage = true;
                    if (!(p.loadWallpaper()))
                    {
                        Configuration.UseBackgroundImage = false;
                    }
                    else
                    {
                        // NeedReload is set only when the switch was off. If the feature was
                        // already on, a new wallpaper is loaded without an item reload.
                        if (_swUseBackground.Checked == 0)
                        {
                            _swUseBackground.Checked = 1;
                            NeedReload = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// View-level select handler, used only by the top-item list. A null sender is ignored, and
        /// views with other tags fall through the switch.
        /// </summary>
        public void TableView_OnSelect(object obj, int SelectedIndex)
        {
            if (obj == null) return;

            LightWeightTableView view = (LightWeightTableView)obj;

            switch ((ViewTags)view.Tag)
            {
                case ViewTags.TopItemList:
                    // Row 0 is the "current choice" header, so row n maps to list index n-1. For
                    // example, picking row 3 stores index 2, and picking the header row is
                    // ignored.
                    int selectedValue = SelectedIndex - 1;
                    if (selectedValue < 0) return;

                    // Uses the saved previous page to find which cell (left or right) opened the
                    // list.
                    LightWeightTableView currentView = (LightWeightTableView)_prevView;
                    LightWeightTableCell cell = (LightWeightTableCell)currentView.Childs[currentView.SelectedIndex];

                    switch ((CellTags)cell.Tag)
                    {
                        case CellTags.LeftTopItem:
                            Configuration.LeftTopItem = selectedValue;
                            break;
                        case CellTags.RightTopItem:
                            Configuration.RightTopItem = selectedValue;
                            break;
                    }

                    // Updates the visible text box directly, because the display page is reused
                    // rather than rebuilt.
                    LightWeightTextBox tb = (LightWeightTextBox)cell.getControl();
                    tb.Text = Configuration.TopItemList[selectedValue];

                    // Returns to the display options page, not the root page.
                    vc.ReplaceActiveView(currentView, true);
                        
                    break;
            }
        }
        
        /// <summary>
        /// Cell select handler. obj must be a LightWeightTableCell whose Tag is a CellTags value.
        /// The first five cases build and show a new sub-page on each selection.
        /// </summary>
        public void TableCell_OnSelect(object obj, int SelectedIndex)
        {
            LightWeightTableCell cell = (LightWeightTableCell)obj;

            switch ((CellTags)cell.Tag)
            {
                case CellTags.ItemMgr:
                    ShowItemManager();
                    break;
                case CellTags.SetDimension:
                    SetDimension();
                    break;
                case CellTags.ShowDisplayOption:
                    ShowDisplayOption();
                    break;
                case CellTags.ShowSystemOption:
                    ShowSystemOption();
                    break;
                case CellTags.ShowHardwareOption:
                    ShowHardwareOption();
                    break;
                case CellTags.GotoMainMenu:
                    // Every back cell returns to the single root view built in SetupMainMenu.
                    vc.ReplaceActiveView(view1, true);
                    break;
                case CellTags.LeftTopItem:
                case CellTags.RightTopItem:
                    // The cell itself is passed on, so showTopItemList can read its text box and
                    // title.
                    showTopItemList(obj);
                    break;
            }
        }

        /// <summary>
        /// Shared value handler. obj is the control whose Tag is a ControlTags value, and value is
        /// 0 or 1 for switches, the position for sliders, or the selected index for selectors.
        /// </summary>
        public void Control_OnValueChanged(object obj, int value)
        {
            LightWeightControl c = (LightWeightControl)obj;
            switch ((ControlTags)c.Tag)
            {
                case ControlTags.PinnedLine:
                    // Keeps the current side and sets the count. A PinnedLine of 0 counts as
                    // bottom; for example, 0 with a slider value of 2 becomes -2. The row limit is
                    // then raised to stay above the pinned count; for example, a limit of 3 with 3
                    // pinned rows becomes 4.
                    Configuration.PinnedLine = (Configuration.PinnedLine > 0 ? 1 : -1) * value;
                    if (value >= Configuration.itemDimensionYLimit)
                    {
                        Configuration.itemDimensionYLimit = value+1;
                    }
                    break;
                case ControlTags.PinnedPosition:
                    // Keeps the count and sets the side: index 0 gives negative, 1 gives positive.
                    // For example, -2 with index 1 becomes 2. With a count of 0 the side cannot be
                    // stored, since 0 times either sign is 0.
                    Configuration.PinnedLine = Math.Abs(Configuration.PinnedLine) * (value == 0 ? -1 : 1);
                    break;
                case ControlTags.TodayLine:
                    // The reverse rule: lowering the row limit trims the pinned count to limit-1
                    // and keeps its side. For example, a limit of 2 with PinnedLine -3 gives -1.
                    Configuration.itemDimensionYLimit = value;
                    if (Math.Abs(Configuration.PinnedLine) >= Configuration.itemDimensionYLimit)
                    {
                        int linecount = Configuration.itemDimensionYLimit - 1;                    
                        Configuration.PinnedLine = (Configuration.PinnedLine > 0 ? 1 : -1) * linecount;
                    }
                    break;
                case ControlTags.InformationAreaHeight:
                    Configuration.TopMargin = value;
                    break;
                case ControlTags.BottomMargin:
                    Configuration.BottomMargin = value;
                    break;
                case ControlTags.UsePhysics:
                    Configuration.UsePhysics = (value == 1);
                    break;
                case ControlTags.UseFeedback:
                    // Confirmation appears only when turning feedback on from off. Answering No
                    // flips the switch back to 0 and leaves Configuration unchanged.
                    if (value == 1 && !Configuration.UseFeedback)
                    {
                        DialogResult t = MessageBox.Show("진동 피드백은 배터리 사용시간을 단축할 수 있습니다. 피드백을 사용하시겠습니까?", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        if (t == DialogResult.No)
                        {
                            LightWeightSwitch sw = (LightWeightSwitch)obj;
                            sw.Checked = 0;
                            break;
                        }
                    }
                    Configuration.UseFeedback = (value == 1);
                    break;

                case ControlTags.EndKeyAction:
                    // Shows a notice only when a nonzero action different from the stored one is
                    // chosen. The message text is set for values 1 and 2. The value is stored in
                    // every case.
                    if (value != 0 && Configuration.EndKeyAction != value)
                    {
                        string msg = null;
                        if (value == 1)
                        {
                            msg = "일부 프로그램을 통화 종료키를 통해서 종료하실 경우 하이퍼터치가 첫페이지로 이동할 수 있습니다.\n" +
                                "이러한 프로그램은 가급적이면 첫페이지에 등록해두시기 바랍니다";
                        }
                        if (value == 2)
                        {
                            msg = "통화종료키를 이용해서 오늘 화면으로 가신 후에는 하이퍼터치를 다시 실행시켜주시면 " +
                                "하이퍼터치가 재시작되지 않고 하이퍼터치 화면으로 돌아옵니다.\n" +
                                "프로그램 수행 환경에 따라 오늘 화면에서 작업후에 하이퍼터치 화면이 보일 수 있습니다";
                        }
                        MessageBox.Show(msg);
                    }
                    Configuration.EndKeyAction = value;
                    break;
                case ControlTags.DoubleEndKeyAction:
                    // Any change to a nonzero double end-key action shows the same warning before
                    // storing the value.
                    if (value != 0 && Configuration.DoubleEndKeyAction != value)
                    {
                        MessageBox.Show("통화종료키 옵션과 같이 사용하시면 제대로 작동하지 않을 수 있으므로 설정에 유의하시기 바랍니다");
                    }
                    Configuration.DoubleEndKeyAction = value;
                    break;
                case ControlTags.UseArrowReturnKey:
                    Configuration.UseArrowReturnKey = (value == 1);
                    break;
                case ControlTags.DrawDefaultItemFrame:
                    // NeedReload is raised only when the value actually changes, so toggling back
                    // and forth before closing still reloads once.
                    if (Configuration.DrawDefaultItemFrame != (value == 1))
                    {
                        NeedReload = true;
                    }
                    Configuration.DrawDefaultItemFrame = (value == 1);
                    break;
                case ControlTags.DrawDefaultItemCover:
                    if (Configuration.DrawDefaultItemCover != (value == 1))
                    {
                        NeedReload = true;
                    }
                    Configuration.DrawDefaultItemCover = (value == 1);
                    break;
                case ControlTags.WifiOnOff:
                    // Radio switches act on the hardware immediately through RadioDeviceHelper and
                    // do not touch Configuration.
                    RadioDeviceHelper.SetStatus(RadioType.WiFi, value == 1);
                    break;
                case ControlTags.BlueToothOnOff:
                    RadioDeviceHelper.SetStatus(RadioType.Bluetooth, value == 1);
                    break;
                case ControlTags.CellPhoneOnOff:
                    // Turning the phone radio off while it is on asks first. Answering No puts the
                    // switch back to 1, and the radio is not changed.
                    if (RadioDeviceHelper.IsOn(RadioType.Phone) && value == 0)
                    {
                        if (MessageBox.Show("전화를 끄면 걸려오는 전화와 문자 메시지를 수신할 수 없고 3G 인터넷 사용이 불가능합니다. 계속하시겠습니까?", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
                        {
                            LightWeightSwitch sw = (LightWeightSwitch)obj;
                            sw.Checked = 1;
                            break;
                        }
                    }
                    RadioDeviceHelper.SetStatus(RadioType.Phone, value == 1);
                    break;
                case ControlTags.WifiOnAtStartup:
                    Configuration.TurnOnWifiAtStartup = (value == 1);
                    break;
                case ControlTags.BlutetoothOnAtStartup:
                    Configuration.TurnOnBluetoothAtStartup = (value == 1);
                    break;
                case ControlTags.AutomaticStartup:
                    // Turning autostart on creates the Startup-folder shortcut only if it does not
                    // exist, after a confirmation. Answering No resets the switch. The target is
                    // the quoted HyperTouch.exe path in the running assembly's folder.
                    if (value == 1 && !File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\HyperTouch.lnk"))
                    {
                        if (MessageBox.Show("하이퍼터치가 이미 오늘화면으로 등록되어 있다면 이 옵션을 사용하시면 안됩니다. 프로그램 오동작이 있을 수 있습니다. 자동실행과 오늘화면 등록 둘 중 하나만 사용되어야 합니다. 계속하시겠습니까?", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
                        {
                            LightWeightSwitch sw = (LightWeightSwitch)obj;
                            sw.Checked = 0;
                            break;
                        }
                        try
                        {
                            ShortcutHelper.SHCreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\HyperTouch.lnk", "\"" + Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\HyperTouch.exe\"");
                        }
                        catch (Exception e)
                        {
                            // A failed shortcut creation only shows the error message, and the
                            // switch stays on.
                            MessageBox.Show("윈도우 시작 폴더에 바로가기를 만드는 데 실패했습니다\n" + e.Message);
                        }
                    }
                    else if (value == 0 && File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\HyperTouch.lnk"))
                    {
                        try
                        {
                            File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\HyperTouch.lnk");
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("윈도우 시작 폴더에 바로가기를 지우는 데 실패했습니다\n" + e.Message);
                        }
                    }
                    break;
                case ControlTags.ActivateWhenCloseRequest:
                    Configuration.ActivateWhenCloseRequest = (value == 1);
                    break;
                case ControlTags.UseBackgroundImage:
                    // The picker opens only when turning on from off with no image stored yet.
                    // Cancelling resets the switch to 0 and leaves the flag off.
                    if (value == 1 && !Configuration.UseBackgroundImage && Configuration.BackgroundImage == "")
                    {
                        FileDialog f = new FileDialog(p.WorkingDirectory + "\\images");
                        f.ShowDialog();
                        f.Dispose();
                        if (f.getFileName() == null)
                        {
                            LightWeightSwitch sw = (LightWeightSwitch)obj;
                            sw.Checked = 0;
                            break;
                        }

                        Configuration.BackgroundImage = f.getFileName();
                    }
                    if (value == 1)
                    {
                        // The flag is set before loadWallpaper. If loading fails, the flag and the
                        // switch are turned back off, and no reload is requested.
                        Configuration.UseBackgroundImage = true;
                        if (!(p.loadWallpaper()))
                        {
                            Configuration.UseBackgroundImage = false;
                            LightWeightSwitch sw = (LightWeightSwitch)obj;
                            sw.Checked = 0;
                        }
                        else
                        {
                            NeedReload = true;
                        }
                    }
                    else
                    {
                        // Turning off requests a reload only if the feature was actually on.
                        if (Configuration.UseBackgroundImage)
                        {
                            Configuration.UseBackgroundImage = false;
                            NeedReload = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the region, saves, and reloads if needed, then calls Close. Close runs OnClosed,
        /// which applies and saves again.
        /// </summary>
        private void CloseConfig()
        {

            p.setRegion(Configuration.PinnedLine);
            p.saveOptions();

            if (NeedReload)
            {
                p.deleteAllItems();
                p.loadItems();
                p.setupAllItemXY();
                p.gotoPage(0);
            }

            Close();
        }       

        /// <summary>
        /// Detects a successful add by comparing the parent's ProgramCount before and after the
        /// dialog. When something was added, the form closes and the parent shows its last page so
        /// the new item is visible; otherwise the form stays open.
        /// </summary>
        private void AddItem(ItemType type)
        {
            int origCount = p.ProgramCount;
            p.showItemDialog(type);
            if (p.ProgramCount > origCount)
            {
                Close();
                p.gotoPage(p.getLastPage());
            }
        }
        
        /// <summary>
        /// After confirmation, replaces every item with ones built by makeItems. The steps are:
        /// clear, build, lay out, sync the configuration, show page 0, close.
        /// </summary>
        private void Search()
        {
            DialogResult d = MessageBox.Show("현재 항목들을 모두 제거하고 시작 메뉴로부터 다시 읽어들이겠습니까?\n이 작업은 약간의 시간이 걸립니다.", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            if (d == DialogResult.Yes)
            {
                p.deleteAllItems();
                p.makeItems();
                p.setupAllItemXY();
                p.syncConfig();
                p.gotoPage(0);
                Close();
            }
        }

        /// <summary>
        /// Copies the current config.xml to a user-chosen XML file. The 400 by 300 dialog is
        /// centered on a 480 by 695 area: (695-400)/2 = 147 from the top and (480-300)/2 = 90 from
        /// the left.
        /// </summary>
        private void Save()
        {
            string fname = null;
            using (FileDialog f = new FileDialog(p.WorkingDirectory))
            {
                f.setFilter("*.xml");
                f.Height = 400;
                f.Width = 300;
                f.Top = (695 - f.Height) / 2;
                f.Left = (480 - f.Width) / 2;
                f.setOverwriteWarning(true);
                f.ShowDialog();
                fname = f.getFileName();
            }
            if (fname == null) 
                return;

            // Names are compared only by file name, ignoring case and folder, so any file called
            // config.xml or options.xml is refused wherever it is.
            if (new FileInfo(fname).Name.ToLower() == "config.xml")
            {
                MessageBox.Show("원본과 저장본이 같습니다");
                return;
            }
            if (new FileInfo(fname).Name.ToLower() == "options.xml")
            {
                MessageBox.Show("사용할 수 없는 파일입니다.");
                return;
            }

            // save to new filename
            try
            {
                // Overwrites the target. The dialog's overwrite warning is the only confirmation
                // before that.
                File.Copy(p.WorkingDirectory + "\\config.xml", fname, true);
            }
            catch (Exception e)
            {
                MessageBox.Show(fname + " 파일 쓰기중 오류가 발생했습니다.\n" + e.Message);
            }
        }

        /// <summary>
        /// Copies a chosen XML file over config.xml, then rebuilds items from it. The confirmation
        /// is asked before the name checks, and a failed copy returns before any item is touched.
        /// </summary>
        private void Load()
        {
            string fname = null;
            using (FileDialog f = new FileDialog(p.WorkingDirectory))
            {
                f.setFilter("*.xml");
                f.Height = 400;
                f.Width = 300;
                f.Top = (695 - f.Height) / 2;
                f.Left = (480 - f.Width) / 2;
                f.ShowDialog();
                fname = f.getFileName();
            }
            if (fname == null)
                return;

            DialogResult d = MessageBox.Show("이 구성 파일을 불러오시겠습니까? 기존에 사용하던 구성은 삭제됩니다.\n이 작업은 약간의 시간이 걸립니다.", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            if (d == DialogResult.Yes)
            {
                if (new FileInfo(fname).Name.ToLower() == "config.xml")
                {
                    MessageBox.Show("원본과 불러올 파일이 같습니다");
                    return;
                }
                if (new FileInfo(fname).Name.ToLower() == "options.xml")
                {
                    MessageBox.Show("사용할 수 없는 파일입니다.");
                    return;
                }

                try
                {
                    File.Copy(fname, p.WorkingDirectory + "\\config.xml", true);
                }
                catch (Exception e)
                {
                    MessageBox.Show(fname + " 파일 읽기 중 오류가 발생했습니다.\n" + e.Message);
                    return;
                }
                // The rebuild uses loadItems, which reads the new config.xml, then lays out, shows
                // page 0 and closes.
                p.deleteAllItems();
                p.loadItems();
                p.setupAllItemXY();
                p.gotoPage(0);
                Close();
            }
        }
        /// <summary>
        /// After confirmation, removes every item and recreates a single entry through setupItem
        /// with fixed string arguments, then syncs the configuration so the reduced set is stored.
        /// </summary>
        private void Init()
        {
            DialogResult d = MessageBox.Show("항목을 모두 삭제하고 새로 편집하시겠습니까? 기존에 사용하던 구성은 사라집니다.", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            if (d == DialogResult.Yes)
            {
                p.deleteAllItems();
                p.setupItem("3", "Options", "hypertouch", "1", "", "0", "1");
                p.setupAllItemXY();
                p.syncConfig();
                p.gotoPage(0);
                Close();
            }
        }

        /// <summary>
        /// After confirmation, the parent removes gaps between items. The items are then laid out
        /// again, the configuration synced and page 0 shown.
        /// </summary>
        private void Compact()
        {
            DialogResult d = MessageBox.Show("항목 사이의 빈 공간을 제거하고 페이지를 정돈하시겠습니까?", "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (d == DialogResult.Yes)
            {
                p.compactItem();
                p.setupAllItemXY();
                p.syncConfig();
                p.gotoPage(0);
                Close();
            }
        }
        /// <summary>
        /// Asks the OS to restart with EWX_REBOOT. The boolean result is ignored, so a refused
        /// restart simply returns to the options screen.
        /// </summary>
        private void SoftReset()
        {
            ExitWindowsEx(EWX_REBOOT, 0);
        }
    }
}
