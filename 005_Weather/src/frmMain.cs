/*
 * Shows current conditions and a four-day forecast for a chosen city on one form, painting
 * everything in OnPaint at the positions of hidden layout labels. Start-up runs in stages: a
 * one-second intro timer runs introInit, which shows a notice and raises chkIntroCnt; the paint
 * that follows asks about roaming and Wi-Fi to set agreeFlag, then calls Init to select the
 * default city and load data. getWeatherDataThread reads a cached XML file or downloads one, saves
 * it, and walks its elements into WO, WD and WW, fetching icons through a file cache. Failed loads
 * and the update button both set ForcedUpdate and enable tmrWeatherGetter, whose tick reloads and
 * repaints.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Net;
using Microsoft.WindowsMobile.Status;

using System.Reflection;

namespace Weather
{
    public class frmMain : Form
    {
        /// <summary>
        /// Low and high of the previous forecast day, carried between loop passes in
        /// drawWeeklyWeather so each graph segment starts where the last one ended.
        /// </summary>
        private int PrevLow;
        private int PrevHigh;
        /// <summary>
        /// Coldest low and warmest high seen in forecast data. Both start at 0 and only widen
        /// during parsing, so the range always includes 0, and it sets the graph scale.
        /// </summary>
        private int MinTemp;
        private int MaxTemp;
        /// <summary>
        /// Screen y of 0 degrees: the vertical middle of lblGraph, recomputed on every weekly draw.
        /// </summary>
        private int TempCenterY;
        /// <summary>
        /// Prefix joined to the icon paths read from the XML to form each icon's download address.
        /// </summary>
        private string WeatherSite = "http://www.google.com";
        /// <summary>
        /// Base of the forecast address; the romanized city name from ctE plus ".xml" is appended
        /// to it.
        /// </summary>
        private string WeatherAPI="http://www.calvenor.example/weather/";
        /// <summary>
        /// Folder of the running assembly; the weather\data cache folder and its files are built
        /// under it.
        /// </summary>
        private string AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private string message = "";
        /// <summary>
        /// Consecutive failed loads: getWeatherData retries silently while this is 0 or 1 and asks
        /// the user from 2 on. A successful load resets it to 0.
        /// </summary>
        private int exceptionCnt=0;
        /// <summary>
        /// True until Init runs; it gates the intro notice, the connection check and the first data
        /// load.
        /// </summary>
        private bool isFistFlag = true;
        /// <summary>
        /// Cleared only when the data reports problem_cause, which stops the final save of the
        /// document.
        /// </summary>
        private bool saveFlag = true;
        /// <summary>
        /// Index into both ct and ctE for the selected city, read from the combo box before each
        /// load.
        /// </summary>
        private int cityIndex;
        /// <summary>
        /// Last loaded forecast document, kept so the city attribute rewritten during parsing can
        /// be saved with it.
        /// </summary>
        private XmlDocument xd;
        /// <summary>
        /// Shared configuration; only its IsNoticeViewed flag is read here.
        /// </summary>
        WeatherConfigure _configValue = WeatherConfigure.GetInstance();

        private Font fntMax;
        private Font fntBig;
        private Font fntMain;
        private Font fntSmall;
        private Font fntTiny;
        private Font fntTime;
        private Font fntCity;
        private Font fntCondition;
        private SolidBrush brsMain;
        private SolidBrush brsGreen;
        private Pen penMain;
        private Pen penRed;
        private Pen penBlue;
        private Pen penThin;
        private Pen penSub;
        /// <summary>
        /// WO holds the forecast header, WD the current conditions and WW the per-day forecasts;
        /// parsing fills them and the draw methods read them.
        /// </summary>
        private WeatherOutline WO;
        private WeatherData WD;
        private WeatherWeekly[] WW;
        private MainMenu mainMenu1;
        private Label lblCity;
        private Label lblDate;
        private Label lblCondition;
        private Label lblTemp;
        private Label lblHumidity;
        private Label lblWind;
        private Label lblWeekly;
        private ComboBox cbCities;
        private Label lblGraph;
        private Timer tmrWeatherGetter;
        private PictureBox pbUpdateBt;
        private Label lbProduct;
        private MenuItem menuItem1;
        /// <summary>
        /// ctE holds the romanized names used in the download address, ct the Korean names listed
        /// in the combo box. Both are filled in OnLoad and must stay in the same order, since one
        /// index selects from both.
        /// </summary>
        private string[] ctE;
        private string[] ct;
        /// <summary>
        /// Set once the user has accepted the connection check, or by processWeather; painting and
        /// loading wait for it.
        /// </summary>
        public  bool agreeFlag = false;
        /// <summary>
        /// Makes chkWifi run on the first qualifying paint only.
        /// </summary>
        private int chkWifiCnt = 0;
        /// <summary>
        /// Stays 0 until introInit has run, which keeps OnPaint blank during the intro.
        /// </summary>
        private int chkIntroCnt = 0;
        /// <summary>
        /// Network state sampled once in OnLoad; chkWifi reads these saved values, not the live
        /// state.
        /// </summary>
        private bool isWifi = false;
        private bool isRoaming = false;
        /// <summary>
        /// Set while a fresh download is wanted. It skips the cache, shows the updating box in
        /// OnPaint and makes the parser store the combo box's city name. A successful load clears
        /// it.
        /// </summary>
        private bool ForcedUpdate =false;
        private Timer tmrIntro;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Creates the drawing resources and empty data holders before the designer layout. WW gets
        /// five slots, while parsing fills at most four.
        /// </summary>
        public frmMain()
        {
            /*
             * 폰트 설정
             */
            fntCity   = new Font(FontFamily.GenericSerif, 12, FontStyle.Regular);
            fntMain   = new Font(FontFamily.GenericSerif, 10, FontStyle.Regular);
            fntMax    = new Font(FontFamily.GenericSerif, 24, FontStyle.Bold);
            fntBig    = new Font(FontFamily.GenericSerif, 16, FontStyle.Bold);
            fntSmall  = new Font(FontFamily.GenericSerif,  8, FontStyle.Regular);
            fntTiny   = new Font(FontFamily.GenericSerif,  6, FontStyle.Regular);
            fntTime   = new Font(FontFamily.GenericSerif,  5, FontStyle.Regular);
            fntCondition = new Font(FontFamily.GenericSerif, 9, FontStyle.Regular);

            /*
             * 브러쉬/펜 설정
             */
            brsMain = new SolidBrush(System.Drawing.Color.White);
            brsGreen = new SolidBrush(System.Drawing.Color.FromArgb(16,69,75));
            penMain = new Pen(System.Drawing.Color.White, 2f);
            penThin = new Pen(System.Drawing.Color.White, 1f);
            penSub = new Pen(System.Drawing.Color.Gray, 1f);
            penRed = new Pen(System.Drawing.Color.Red, 3f);
            penBlue = new Pen(System.Drawing.Color.LightBlue, 3f);

            WO = new WeatherOutline();
            WD = new WeatherData();
            WW = new WeatherWeekly[5];

            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Every control tagged "HIDE" is hidden, so those labels serve only as position
            // anchors for the painting code.
            foreach (Control ctrl in Controls)
            {
                if (ctrl.Tag == "HIDE")
                    ctrl.Hide();
            }

            // Sizes the button to its image so the hit test in OnMouseDown matches the picture
            // OnPaint draws. The button itself is hidden, and OnMouseDown handles its clicks.
            pbUpdateBt.Width = pbUpdateBt.Image.Width;
            pbUpdateBt.Height = pbUpdateBt.Image.Height;
            pbUpdateBt.Visible = false;
            // The city box stays hidden until drawWeeklyWeather has drawn a full forecast once.
            cbCities.Visible = false;

            #region Seoul City Name

             // Korean names in the same order as ctE below; the combo box lists these, and its
             // index picks the matching romanized name.
             ct = new string[] {
            "강릉",
            "강진",
            "강화",
            "거제",
            "경산",
            "경주",
            "고양",
            "고창",
            "고흥",
            "광명",
            "광주",
            "구미",
            "군산",
            "군포",
            "금산",
            "김해",
            "남원",
            "남해",
            "당진",
            "대구",
            "대전",
            "동두천",
            "동해",
            "마산",
            "목포",
            "문경",
            "밀양", 
            "보령",
            "봉화",
            "부산",
            "부안",
            "부천",
            "산청",
            "삼척",
            "상주",
            "서산",
            "서귀포",
            "서울",
            "성남",
            "속초",
            "수원",
            "순천",
            "시흥",
            "안동",
            "안산",
            "안양",
            "양산",
            "양평",
            "여수",
            "영월",
            "영주",
            "영덕",
            "영천",
            "오산",
            "완도",
            "용인",
            "울릉도",
            "울산",
            "울진",
            "원주",
            "유성",
            "의정부",
            "익산", 
            "이천", 
            "인제",
            "인천",
            "임실", 
            "장수", 
            "장흥",
            "전주", 
            "정읍", 
            "제주",
            "제천",
            "진도",
            "진주",
            "진해",
            "창원", 
            "천안",
            "철원",
            "청주",
            "춘천",
            "충주",   
            "태백",
            "태안",
            "통영",
            "파주", 
            "평택",
            "포항","함양","합천","해남","홍천"
            };

             // Romanized names, one per entry of ct at the same index; the selected one is
             // appended to WeatherAPI for the download.
             ctE = new string[] { 
            "Gangneung", 
            "Gangjin",
            "Ganghwa", 
            "Geoje",
            "Gyeongsan",
            "Gyeongju",
            "Goyang",
            "Gochang", 
            "goheung",
            "Gwangmyeong",
            "Gwangju", 
            "Gumi",
            "Gunsan",
            "Gunpo", 
            "geumsan",
            "Gimhae",
            "Namwon", 
            "Namhae", 
            "Dangjin", 
            "Daegu",
            "Daejeon",
            "Dongducheon",
            "Donghae",
            "Masan", 
            "Mokpo",
            "mungyeong",
            "miryang",
            "Boryeong",
            "Bonghwa",
            "Busan",
            "Buan", 
            "Bucheon",
            "Sancheong", 
            "Samcheok",
            "Sangju",
            "Seosan",
            "Seogwipo",
            "Seoul",
            "Seongnam",
            "Sokcho",
            "Suwon",
            "Suncheon",
            "Siheung",
            "Andong", 
            "Ansan",
            "Anyang",
            "Yangsan", 
            "Yangpyeong",
            "Yeosu",
            "Yeongwol", 
            "Yeongju",
            "Yeongdeok", 
            "Yeongcheon", 
            "Osan", 
            "Wando",
            "Yongin",
            "Ulleung", 
            "Ulsan",
            "Uljin", 
            "Wonju", 
            "Daejeon",  
            "Uijeongbu",
            "Iksan",  
            "Icheon", 
            "Inje",
            "Incheon", 
            "Imsil", 
            "Jangsu",
            "Jangheung",
            "Jeonju", 
            "Jeongeup", 
            "Jeju", 
            "Jecheon",
            "Jindo",
            "Jinju",
            "Jinhae", 
            "Changwon",
            "Cheonan",
            "Cheorwon",
            "Cheongju", 
            "Chuncheon",
            "Chungju", 
            "Taebaek", 
            "Taean", 
            "Tongyeong", 
            "Paju",
            "Pyeongtaek", 
            "Pohang",
            "Hamyang", 
            "Hapcheon",
            "Haenam",
            "Hongcheon"
            };
            #endregion

            // Read once here; chkWifi decides on these values.
            isRoaming = NetUtil.IsRoaming;
            isWifi = NetUtil.IsWiFiConnected;



            /*
             * Base class
             */
            base.OnLoad(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Paints the whole screen in stages; each early return leaves it black until the state
            // guarding that return changes.
            Graphics g = e.Graphics;
            g.Clear(System.Drawing.Color.FromArgb(0,0,0));
            // Nothing is drawn until the intro timer has run introInit.
            if (chkIntroCnt == 0)
                return;

            // The connection question is asked once; chkWifi raises chkWifiCnt before anything
            // else.
            if(chkWifiCnt == 0)
                chkWifi();

            // After a refusal the application is already exiting; otherwise agreement is still
            // pending.
            if (!agreeFlag)
            {
                return;
            }

            // The first agreed paint loads data through Init. Init clears isFistFlag, so the
            // return below is skipped on that same paint.
            if (chkIntroCnt > 0 && isFistFlag)
                Init();

            

            #region Weather Part
            /*
             * 최초 기동이거나 다른 도시 선택시 수행됨
             */
            if (isFistFlag) return;

            if (agreeFlag)
            {
                // TempC stays null until a current_conditions block has been parsed, so nothing is
                // drawn before data exists.
                if (WD.TempC == null) return;
                drawWeatherData(g);
                drawWeeklyWeather(g);
            }
            #endregion

            // Overlay shown while a forced download is pending. OnMouseDown invalidates before the
            // timer fires, so the overlay appears before the load blocks the form.
            if (ForcedUpdate)
            {
                Rectangle r = new Rectangle(100, 200, 280, 200);                
                g.FillRectangle(brsGreen, r);
                g.DrawRectangle(penMain, r);
                g.DrawString("업데이트중입니다", fntMain, brsMain, 135, 280);                
            }
            // The hidden update button is drawn here at its own position.
            g.DrawImage(pbUpdateBt.Image, pbUpdateBt.Left, pbUpdateBt.Top);
            
            base.OnPaint(e);
        }

        #region initialize
        /// <summary>
        /// Runs once. It binds ct to the combo box and selects the Korean name for Seoul, so
        /// SelectedIndex points at the matching ctE entry. It then loads data on the UI thread
        /// during this paint.
        /// </summary>
        private void Init()
        {
            if (isFistFlag)
            {               
                isFistFlag = false;
                cbCities.DataSource = ct;
                cbCities.SelectedItem = "서울";
                cityIndex = cbCities.SelectedIndex;
                getWeatherData();
            }
        }

        private void introInit()
        {
            // On the first run the notice is shown unless it has been viewed. Cancel closes the
            // form and leaves chkIntroCnt at 0, so OnPaint never passes its first check.
            if (isFistFlag)
            {
                // Run notice form
                if (!_configValue.IsNoticeViewed)
                {
                    DialogResult result = DialogResult.None;
                    using (NoticeForm noticeFrm = new NoticeForm())
                    {
                        result = noticeFrm.ShowDialog();
                        noticeFrm.Close();
                    }
                    
                    if (result == DialogResult.Cancel)
                    {
                        // Close
                        Close();
                        return;
                    }
                }
                // Counted once the notice is answered: Mono's ShowDialog disables this form, and
                // the repaint that follows must not start the download behind the notice.
                chkIntroCnt++;
            }
            else
            {
                chkIntroCnt++;
            }

            // Starts the paint that asks about the connection and then loads data.
            Invalidate();
            
        }

        private void chkWifi()
        {
            // Raised first so that a second paint never repeats the question, even if the user is
            // still answering.
            chkWifiCnt++;
            if (!agreeFlag && isFistFlag )
            {
                // Roaming always ends the application. Without Wi-Fi the user must confirm with a
                // Yes/No box whose default is No; with Wi-Fi, agreement is automatic.
                if (isRoaming)
                {
                    message = "해외로밍 중에는 날씨정보를 수신할 수 없습니다.";
                    MessageBox.Show(message);
                    // The return after Exit leaves agreeFlag false, so OnPaint stops at its
                    // agreement check.
                    Application.Exit();
                    return;
                }

                if (!isWifi)
                {
                    message = "WIFI가 활성화 되지 않았습니다. 데이터 통신 요금제에 따라 추가적인 데이터 통신요금이 발생할 수 있습니다. 계속하시겠습니까?";
                    if (MessageBox.Show(message, "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        Application.Exit();
                        return;
                    }
                    agreeFlag = true;
                }
                else
                {
                    agreeFlag = true;
                }    
            }
        }

        /// <summary>
        /// Closing this form ends the whole application.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.Exit();
        }

        #endregion
        

        #region drawWeather

        /// <summary>
        /// 오늘의 기온, 날씨상태, 습도, 풍속등을 그려주는 메소드
        /// </summary>
        /// <param name="g"></param>
        private void drawWeatherData(Graphics g)
        {
            // 먼저 날씨에 맞는 image를 표시합니다.
            if (WD.Picture != null)
            {
                // The icon is drawn at its own size at the top left, with a 5 pixel margin.
                g.DrawImage(WD.Picture,
                    new Rectangle(5, 5, WD.Picture.Width, WD.Picture.Height),
                    new Rectangle(0, 0, WD.Picture.Width, WD.Picture.Height),
                    GraphicsUnit.Pixel);
            }

            // Text goes at the hidden labels' positions; the labels only supply coordinates.
            g.DrawString(WD.TempC + "℃", fntMax, brsMain, lblTemp.Left, lblTemp.Top);
            SizeF area = g.MeasureString(WD.Condition, fntMain);
            // If the condition text in fntMain would be too wide, the smaller fntCondition is used
            // instead: the text has the width from the label to the form's right edge.
            if (area.Width >= ClientSize.Width - lblCondition.Left)
            {
                g.DrawString(WD.Condition, fntCondition, brsMain, lblCondition.Left, lblCondition.Top);
            }
            else
            {
                g.DrawString(WD.Condition, fntMain, brsMain, lblCondition.Left, lblCondition.Top);
            }
           
            
            g.DrawString(WD.Humidity, fntSmall, brsMain, lblHumidity.Left, lblHumidity.Top);
            g.DrawString(WD.WindCondition, fntSmall, brsMain, lblWind.Left, lblWind.Top);
            // The first 19 characters must be a date-time laid out as "yyyy-MM-dd HH:mm:ss" for
            // getUpdateTime; a shorter string throws here.
            string updateTime = WO.CurrentDateTime.Substring(0,19);
            
            g.DrawString(WO.City.ToUpper(), fntCity, brsMain, lblCity.Left, lblCity.Top);
            // Placed 25 pixels above the city combo box.
            g.DrawString("업데이트시각:"+getUpdateTime(updateTime), fntTime, brsMain, cbCities.Left, cbCities.Top-25);
            // ForecastDate is split on '-', so parts 1 and 2 give the month and the day, shown as
            // "MM/DD".
            string[] splitDate = WO.ForecastDate.Split(new Char[] { '-' });
            g.DrawString("오늘 (" + splitDate[1] + "/" + splitDate[2] + ")" , fntMain, brsMain, lblDate.Left, lblDate.Top);
        }


        /// <summary>
        /// Public entry that sets agreement directly, without the questions in chkWifi.
        /// </summary>
        public void processWeather()
        {
            agreeFlag = true;
        }

        /// <summary>
        /// 업데이트 날짜가 UTC기준이므로 +9를 해주어야 한다.
        /// </summary>
        /// <param name="updateTime">데이타 업데이트 시간</param>
        /// <returns>로컬시각</returns>
        private string getUpdateTime(string updateTime)
        {
            double TIME_DIFFER = 9; // UTC 시각을 한국으로 바꾸려면 9를 더해야 한다.

            // Each field is read from a fixed offset, so any single character may separate them.
            // For example, 23:30:00 becomes 08:30:00 of the next day after the 9 hour shift. The
            // result uses the current culture's default DateTime text.
            int nYear=int.Parse(updateTime.Substring(0,4));
            int nMonth=int.Parse(updateTime.Substring(5,2));
            int nDay=int.Parse(updateTime.Substring(8,2));
            int nHour=int.Parse(updateTime.Substring(11,2));
            int nMin=int.Parse(updateTime.Substring(14,2));
            int nSec=int.Parse(updateTime.Substring(17,2));
            DateTime dt = new DateTime(nYear,nMonth,nDay,nHour,nMin,nSec);
            return dt.AddHours(TIME_DIFFER).ToString();
        }


        /// <summary>
        /// 주간단위 정보를 가져온다
        /// </summary>
        /// <param name="g"></param>
        private void drawWeeklyWeather(Graphics g)
        {
            /*
             * 그래프 그릴 준비
             */
            TempCenterY = lblGraph.Top + lblGraph.Height / 2;
            // Scale: three times the larger absolute extreme spans the graph height, so that
            // extreme lands a sixth of the height from the center. With design height 160, MaxTemp
            // 15 and MinTemp -3, 160 / 45 gives 3 pixels per degree, putting 15 degrees 45 pixels
            // above center. Integer division can yield 0, which draws flat lines.
            int pixelsPerDegree = 0;
            // MinTemp never rises above 0 and MaxTemp never falls below it, so equal values mean
            // both are 0; this branch avoids dividing by zero.
            if (MaxTemp == MinTemp)
            {
                pixelsPerDegree = 0;
            }
            else
            {
                int iMaxValue = Math.Max(Math.Abs(MaxTemp), Math.Abs(MinTemp));
                pixelsPerDegree = lblGraph.Height / (iMaxValue * 3);
            }

            /*
             * 제한영역
             */
            SizeF TempSize;
            int areaY = lblWeekly.Top;
            int areaX = lblWeekly.Left;
            int areaWidth = lblWeekly.Width;
            int areaHeight = lblWeekly.Height;
            // Day text and icon use the top four fifths of the weekly area, and the condition text
            // uses the last fifth.
            int picY = (areaHeight / 5) * 4;
            int padX = 3;
            int padY = 3;
            
            g.DrawLine(penThin, areaX, areaY, areaX + areaWidth, areaY); // line 01
            g.DrawLine(penThin, areaX, areaY + picY, areaX + areaWidth, areaY + picY); // line 02
            g.DrawLine(penThin, areaX, areaY + areaHeight, areaX + areaWidth, areaY + areaHeight); // line 03

            // Four columns, each a quarter of the width. With the design width 466, integer
            // division puts them at offsets 0, 116, 233 and 349. Dividers are drawn only between
            // columns.
            for (int i = 0; i < 4; i++)
            {
                if (i != 0)
                    g.DrawLine(penThin, areaX + (areaWidth * i / 4), areaY, areaX + (areaWidth * i / 4), areaY + areaHeight);

                /*
                 * 이미지 먼저 붙이고 날짜를 표시해야 글씨가 안그려지지 않는다.
                 */
                if (WW[i].Picture != null)
                {
                    g.DrawImage(WW[i].Picture, areaX + (areaWidth * i / 4) + padX, areaY + padY + 15);
                }

                TempSize = g.MeasureString(WW[i].DayOfWeek + " " + WW[i].Low + "℃/" + WW[i].High + "℃", fntTiny);
                // Centered in its column: the x offset is half of the column width minus the
                // measured text width.
                g.DrawString(WW[i].DayOfWeek + " " + WW[i].Low + "℃/" + WW[i].High + "℃", fntTiny, brsMain, areaX + (areaWidth * i / 4) + (((areaWidth / 4) - TempSize.Width) / 2), areaY + padY);

                TempSize = g.MeasureString(WW[i].Condition, fntTime);
                // Condition text is centered the same way, half its own height below the divider
                // line.
                g.DrawString(WW[i].Condition, fntTime, brsMain, areaX + (areaWidth * i / 4) + (((areaWidth / 4) - TempSize.Width) / 2), areaY + picY + (TempSize.Height/2));

                // The first day only records its values; each later day draws a segment back from
                // the previous day's point.
                if (i == 0)
                {
                    PrevLow = int.Parse(WW[i].Low);
                    PrevHigh = int.Parse(WW[i].High);
                }
                else
                {
                    g.DrawLine(penThin, lblGraph.Left + (lblGraph.Width * i / 4), lblGraph.Top, (lblGraph.Left + (lblGraph.Width * i / 4)), lblGraph.Top + lblGraph.Height); // 선굿기

                    // An eighth of the graph width is half a column, so each point sits at its
                    // column's center.
                    int pointAdj = lblGraph.Width / 8;

                    // Blue joins the lows and red joins the highs. A higher temperature gives a
                    // smaller y, because screen y grows downward.
                    g.DrawLine(penBlue,
                        (lblGraph.Left + (lblGraph.Width * (i - 1) / 4) + pointAdj),
                        (TempCenterY - PrevLow * pixelsPerDegree),
                        (lblGraph.Left + (lblGraph.Width * i / 4) + pointAdj),
                        (TempCenterY - (int.Parse(WW[i].Low) * pixelsPerDegree)));

                    g.DrawLine(penRed,
                        lblGraph.Left + (lblGraph.Width * (i - 1) / 4) + pointAdj,
                        (TempCenterY - PrevHigh * pixelsPerDegree),
                        (lblGraph.Left + (lblGraph.Width * i / 4) + pointAdj),
                        (TempCenterY - (int.Parse(WW[i].High) * pixelsPerDegree)));

                    // Kept as the start of the next day's segment.
                    PrevLow = int.Parse(WW[i].Low);
                    PrevHigh = int.Parse(WW[i].High);
                }
            }

            /*
             * 가로선 밑작업
             */
            int graphY = lblGraph.Height / 8;
            TempSize = g.MeasureString("0℃", fntTiny);
            g.DrawString("0℃", fntTiny, brsMain, lblGraph.Left + (padX * 6) - TempSize.Width, TempCenterY - (TempSize.Height / 2));
            // The zero line lies at TempCenterY.
            g.DrawLine(penThin, lblGraph.Left + (padX * 6), TempCenterY, lblGraph.Left + lblGraph.Width, TempCenterY);

            for (int i = 0; i < 8; i++)
            {
                if (i != 0)
                    g.DrawLine(penSub, lblGraph.Left + (padX * 6), (lblGraph.Top + (graphY * i)), lblGraph.Left + lblGraph.Width, (lblGraph.Top + (graphY * i)));
            }

            g.DrawLine(penThin, lblGraph.Left, lblGraph.Top + lblGraph.Height, lblGraph.Left + lblGraph.Width, lblGraph.Top + lblGraph.Height);
            // The hidden lbProduct supplies only the vertical position of this credit line.
            g.DrawString("product of calvenor (2010)", fntTime, brsMain, 165, lbProduct.Top + 5);

            // 도시 콤보박스
            cbCities.Visible = true;
        }

        /*
         * 지정한 도시의 정보를 가져온다.
         */
        private Stream getWebStream(string url)
        {
            // Sends a GET with a desktop browser user agent and a 5 second timeout, then returns
            // the response body stream, which the caller must close. Network errors and timeouts
            // reach the caller as exceptions.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.UserAgent = "Mozilla/5.0 (Macintosh; U; Intel Mac OS X 10.5; ko; rv:1.9.1.2) Gecko/20090729 Firefox/3.5.2";
            webRequest.Method = "GET";
            webRequest.Timeout = 5000;
            HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
            return webResponse.GetResponseStream();
        }


        private void saveWeatherData(XmlDocument x)
        {
            #region save
            // Creates weather and then weather\data under AppPath if they are missing, then writes
            // the document to weather.xml, replacing the earlier copy. Any failure shows an error
            // and exits the application.
            try {
                DirectoryInfo di = new DirectoryInfo(AppPath + "\\weather");
                if (!di.Exists)
                {
                    di.Create();
                }

                di = new DirectoryInfo(AppPath + "\\weather\\data");
                if (!di.Exists)
                {
                    di.Create();
                }

                XmlWriter wr = XmlWriter.Create(AppPath + "\\weather\\data\\weather.xml");
                x.WriteContentTo(wr);
                wr.Close();
            } 
            catch (Exception)
            {
                MessageBox.Show(" 날씨 정보를 저장하는 중 오류가 발생하였습니다.");
                Application.Exit();
            }
            #endregion
        }

        private Stream loadWeatherData()
        {

            // Returns an open stream over the cached file, or null when there is none;
            // getWeatherDataThread closes it after loading.
            FileInfo fi = new FileInfo(AppPath + "\\weather\\data\\weather.xml");
            if (fi.Exists)
            {
                return fi.Open(FileMode.Open);
            }
            return null;
        }

        private string deleteWeatherData()
        {
            // Result codes: "R" when no cache file exists, "T" when the file is gone after
            // deleting, and "F" on an IOException or when it still exists. Callers in this form
            // discard the result.
            string succFlag = "R";//Result
            #region file delete
            FileInfo fi = new FileInfo(AppPath + "\\weather\\data\\weather.xml");
            if (fi.Exists)
            {

                try
                {
                    File.Delete(AppPath + "\\weather\\data\\weather.xml");
                    fi.Delete();
                    // Refresh makes the FileInfo re-read the file system; without it, Exists would
                    // still report the state from before the delete.
                    fi.Refresh();
                }
                catch(IOException)
                {
                    MessageBox.Show(" 날씨 정보를 삭제중 오류가 발생하였습니다.");
                    succFlag = "F";
                    return succFlag;
                }
                
                if (fi.Exists)
                {
                    succFlag = "F";
                }
                else
                {
                    succFlag = "T";
                }
            }
            #endregion
            return succFlag;
        }

        /*
         * 아이콘 URL에서 확장자를 뺀 파일명을 가져온다.
         */
        private string getWeaterName(string imageURL)
        {
            // Takes the last path segment up to its first dot: "/ig/images/weather/none.gif" gives
            // "none". A name without a dot comes back whole.
            char[] splitPoint = new char[] { '.' };
            string fileName = imageURL.Substring(imageURL.LastIndexOf('/') + 1);
            string[] spFileName = fileName.Split(splitPoint);

            return spFileName[0];
        }

        private Bitmap getWeatherIcon(string ImageURL, string dayType)
        {
            Bitmap rtnBitmap;
            char[] splitPoint = new char[] { '.' };
            // The cache file is named after the file name without its extension. For "none.gif",
            // today's icon is cached as none.jpg and a forecast day's as w_none.jpg, so the two
            // copies stay separate.
            string fileName = ImageURL.Substring(ImageURL.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
            string[] spFileName = fileName.Split(splitPoint);
            FileInfo fi;
            if (dayType.Equals("today"))
            {
                fi = new FileInfo(AppPath + "\\weather\\data\\" + spFileName[0] + ".jpg");
            }
            else
            {
                fi = new FileInfo(AppPath + "\\weather\\data\\w_" + spFileName[0] + ".jpg");
            }
            Stream st;
            // A cached file is loaded directly. Otherwise the image is downloaded, decoded, and
            // written to that path in PNG format before returning.
            if (fi.Exists)
            {
                rtnBitmap = new Bitmap(fi.FullName);
            }
            else
            {
                // Download errors propagate to getWeatherData, which retries.
                st = getWebStream(ImageURL);
                try
                {
                    rtnBitmap = new Bitmap(st);
                }
                finally
                {
                    st.Close();
                }

                rtnBitmap.Save(fi.FullName, System.Drawing.Imaging.ImageFormat.Png);
            }
            return rtnBitmap;
        }

        private void getWeatherData()
        {
            #region try

            // Any exception from the load waits 4 seconds, counts a failure and schedules a forced
            // retry through the timer. Trace: the first failure finds 0 and retries silently, the
            // second finds 1 and retries silently, and the third finds 2 and asks the user. The
            // Sleep blocks the calling thread.
            try
            {
                getWeatherDataThread();
            }
            catch (Exception)
            {
                if (exceptionCnt > 1)
                {
                    message = "네트워크가 응답하지 않습니다.다시 시도해 보시고, 문제가 지속되는 경우 통신환경을 점검해 주시기 바랍니다. 지금 다시 시도하시겠습니까?";
                    // Declining clears the cache and exits. Accepting keeps counting, so each
                    // later failure asks again.
                    if (MessageBox.Show(message, "주의", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        ForcedUpdate = false;
                        cbCities.Visible = false;
                        deleteWeatherData();
                        Application.Exit();
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(4000);
                        exceptionCnt++;
                        forceUpdate();
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(4000);
                    exceptionCnt++;
                    forceUpdate();
                }
            }

            #endregion
        }

        private void getWeatherDataThread()
        {
            #region main
            // With no resolver, loading does not fetch external references such as a DTD.
            xd = new XmlDocument();
            xd.XmlResolver = null;
            Stream weatherStream = null;

            // The cached file is used unless a forced update is pending.
            if (!ForcedUpdate)
            {
                weatherStream = loadWeatherData();
            }

            cityIndex = cbCities.SelectedIndex;

            if (weatherStream == null || ForcedUpdate)
            {

                // Downloads from WeatherAPI plus the ctE name plus ".xml". ForcedUpdate is set so
                // that parsing replaces the city with the Korean name.
                weatherStream = getWebStream(WeatherAPI+ ctE[cityIndex]+ ".xml");
                ForcedUpdate = true;
            }
           
            try
            {
                xd.Load(weatherStream);
            }
            finally
            {
                weatherStream.Close();
            }
            // First save, storing the document as it was downloaded or loaded.
            saveWeatherData(xd);
            
            // Expected layout: a root element, one child whose children are the sections, and
            // section children that carry their value in a "data" attribute. The loop runs once
            // per section and advances xn by sibling.
            XmlElement xe = xd.DocumentElement;
            XmlNode xn = xe.FirstChild;

            XmlNodeList xml = xn.ChildNodes;
            xn = xn.FirstChild;

            string url;
            int weeklyWeatherIndex = 0;
            for (int i = 0; i < xml.Count; i++)
            {
                XmlNodeList weatherInfo = xn.ChildNodes;
                XmlNode WeatherNode = xn.FirstChild;
                if (xn.Name == "forecast_information")
                {
                    #region setForecastInformation

                    for (int j = 0; j < weatherInfo.Count; j++)
                    {
                        string str = WeatherNode.Attributes.GetNamedItem("data").Value;

                        switch (WeatherNode.Name)
                        {
                            case "city":
                                // After a download, the combo box's Korean name replaces the city
                                // in both WO and the document, so the cached file shows the same
                                // text. Setting SelectedItem back keeps the combo box on that city
                                // when data comes from the cache.
                                if (ForcedUpdate)
                                {
                                    str = (string)cbCities.SelectedItem;
                                    WeatherNode.Attributes.GetNamedItem("data").Value = (string)cbCities.SelectedItem;
                                }

                                WO.City = str;
                                cbCities.SelectedItem = str;
                                break;
                            case "postal_code":
                                WO.PostalCode = str;
                                break;
                            case "latitude_e6":
                                WO.Latitude = str;
                                break;
                            case "longitude_e6":
                                WO.Longitude = str;
                                break;
                            case "forecast_date":
                                WO.ForecastDate = str;
                                break;
                            case "current_date_time":
                                WO.CurrentDateTime = str;
                                break;
                            case "unit_system":
                                WO.UnitSystem = str;
                                break;
                            default:
                                break;
                        }
                        WeatherNode = WeatherNode.NextSibling;
                    }

                    #endregion
                }
                else if (xn.Name == "current_conditions")
                {
                    #region setCurrentConditions

                    for (int j = 0; j < weatherInfo.Count; j++)
                    {
                        string str = WeatherNode.Attributes.GetNamedItem("data").Value;

                        switch (WeatherNode.Name)
                        {
                            case "condition":
                                WD.Condition = str;
                                break;
                            case "temp_f":
                                WD.TempF = str;
                                break;
                            case "temp_c":
                                WD.TempC = str;
                                break;
                            case "humidity":
                                WD.Humidity = str;
                                break;
                            case "icon":
                                WD.Icon = str;
                                // An empty icon falls back to the none icon path before the
                                // address is built.
                                if (str == "")
                                {
                                    WD.Icon = "/ig/images/weather/none.gif";
                                }
                                url = WeatherSite + WD.Icon;
                                WD.Picture = getWeatherIcon(url, "today");
                                break;
                            case "wind_condition":
                                WD.WindCondition = str;
                                break;
                            default:
                                break;
                        }
                        WeatherNode = WeatherNode.NextSibling;
                    }

                    #endregion

                }
                else if (xn.Name == "forecast_conditions")
                {
                    #region setForecastConditions

                    // At most four forecast days are stored, matching the four columns drawn.
                    if (weeklyWeatherIndex >= 4)
                    {
                        continue;
                    }
                    else
                    {
                        WW[weeklyWeatherIndex] = new WeatherWeekly();
                        for (int j = 0; j < weatherInfo.Count; j++)
                        {
                            string str = WeatherNode.Attributes.GetNamedItem("data").Value;

                            switch (WeatherNode.Name)
                            {
                                case "day_of_week":
                                    WW[weeklyWeatherIndex].DayOfWeek = str;
                                    break;
                                case "low":
                                    WW[weeklyWeatherIndex].Low = str;
                                    // Lows can only lower MinTemp and highs only raise MaxTemp.
                                    // Nothing here resets them, so the range carries over from
                                    // earlier loads.
                                    if (MinTemp > int.Parse(str))
                                        MinTemp = int.Parse(str);
                                    break;
                                case "high":
                                    WW[weeklyWeatherIndex].High = str;
                                    if (MaxTemp < int.Parse(str))
                                        MaxTemp = int.Parse(str);
                                    break;
                                case "icon":
                                    WW[weeklyWeatherIndex].Icon = str;
                                    if (str == "")
                                    {
                                        WW[weeklyWeatherIndex].Icon = "/ig/images/weather/none.gif";
                                    }
                                    url = WeatherSite + WW[weeklyWeatherIndex].Icon;
                                    WW[weeklyWeatherIndex].Picture = getWeatherIcon(url, "week");
                                    break;
                                case "condition":
                                    WW[weeklyWeatherIndex].Condition = str;
                                    break;
                                default:
                                    break;
                            }
                            WeatherNode = WeatherNode.NextSibling;
                        }
                        weeklyWeatherIndex++;
                    }

                    #endregion
                }
                else if (xn.Name == "problem_cause")
                {
                    saveFlag = false; // 잘못된 데이터를 가져오면 저장하지 말자.
                    

                    // Clears the cache so the next start downloads again, then tells the user and
                    // exits.
                    deleteWeatherData();

                    System.Threading.Thread.Sleep(1000);
                    MessageBox.Show("날씨관련 데이타가 올바르지 않습니다. 정보를 사용할 수 없으니 잠시 후 이용해 주세요.");
                    ForcedUpdate = false;
                    cbCities.Visible = false;
                    cbCities.SelectedItem = "서울";
                    Application.Exit();

                }
                xn = xn.NextSibling;
            }// main for
            #endregion

            // This second save stores the document after its city attribute has been rewritten
            // during parsing.
            if (saveFlag)
            {
                saveWeatherData(xd); // 최종결과를 다시 저장함.
            }

            
            
            // Success clears the forced state and the failure count; tmrWeatherGetter_Tick
            // repaints only when the count is 0.
            ForcedUpdate = false;
            exceptionCnt = 0;

        }

        private void forceUpdate()
        {
            // The retry runs on the next tick, 4 seconds later with the designer interval.
            ForcedUpdate = true;
            tmrWeatherGetter.Enabled = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Hit test against the button's bounds, edges included. The control is hidden, so the
            // form receives the click.
            if ((e.X >= pbUpdateBt.Left && e.X <= (pbUpdateBt.Left + pbUpdateBt.Width)) && (e.Y >= pbUpdateBt.Top && e.Y <= (pbUpdateBt.Top + pbUpdateBt.Height)))
            {
                ForcedUpdate = true;
                Invalidate();
                tmrWeatherGetter.Enabled = true;
            }
            base.OnMouseDown(e);
        }

        private void tmrWeatherGetter_Tick(object sender, EventArgs e)
        {
            // Disabled first so the timer fires once per request; forceUpdate enables it again
            // when a retry is needed.
            tmrWeatherGetter.Enabled = false;
            getWeatherData();

            if (exceptionCnt < 1)
            {
                this.Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// Pads to two digits: 7 gives "07" and 12 gives "12".
        /// </summary>
        private string getLpad(int count)
        {
            #region 2 lpad
            string rtn_str = null;
            if (count < 10)
            {
                rtn_str = "0" + count.ToString();
            }
            else
            {
                rtn_str = count.ToString();
            }
            return rtn_str;
            #endregion
        }

        /// <summary>
        /// Handler for the single menu item; it ends the application.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void tmrIntro_Tick(object sender, EventArgs e)
        {
            // Fires once. The timer is disabled before introInit because the notice dialog is
            // modal and further ticks could arrive while it is open, then it is disposed. Any
            // exception closes the form, and OnClosed then exits the application.
            try
            {
                tmrIntro.Enabled = false;
                if (isFistFlag) introInit();
                tmrIntro.Dispose();
            }
            catch (Exception)
            {
                Close();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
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
        /// Designer layout whose label positions and sizes are the coordinates the painting code
        /// uses. AutoScaleMode.Dpi with 192 DPI dimensions scales them on screens with another DPI.
        /// Labels tagged "HIDE" and lbProduct are never shown. tmrIntro starts enabled at 1 second,
        /// and tmrWeatherGetter runs only on demand at 4 seconds.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.lblCity = new System.Windows.Forms.Label();
            this.lblDate = new System.Windows.Forms.Label();
            this.lblCondition = new System.Windows.Forms.Label();
            this.lblTemp = new System.Windows.Forms.Label();
            this.lblHumidity = new System.Windows.Forms.Label();
            this.lblWind = new System.Windows.Forms.Label();
            this.lblWeekly = new System.Windows.Forms.Label();
            this.cbCities = new System.Windows.Forms.ComboBox();
            this.lblGraph = new System.Windows.Forms.Label();
            this.tmrWeatherGetter = new System.Windows.Forms.Timer();
            this.pbUpdateBt = new System.Windows.Forms.PictureBox();
            this.lbProduct = new System.Windows.Forms.Label();
            this.tmrIntro = new System.Windows.Forms.Timer();
            this.SuspendLayout();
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
            // lblCity
            // 
            this.lblCity.Location = new System.Drawing.Point(270, 34);
            this.lblCity.Name = "lblCity";
            this.lblCity.Size = new System.Drawing.Size(200, 32);
            this.lblCity.Tag = "HIDE";
            this.lblCity.Text = "서울";
            // 
            // lblDate
            // 
            this.lblDate.Location = new System.Drawing.Point(270, 70);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(200, 31);
            this.lblDate.Tag = "HIDE";
            this.lblDate.Text = "날짜";
            // 
            // lblCondition
            // 
            this.lblCondition.Location = new System.Drawing.Point(270, 181);
            this.lblCondition.Name = "lblCondition";
            this.lblCondition.Size = new System.Drawing.Size(104, 40);
            this.lblCondition.Tag = "HIDE";
            this.lblCondition.Text = "상태";
            // 
            // lblTemp
            // 
            this.lblTemp.Location = new System.Drawing.Point(270, 114);
            this.lblTemp.Name = "lblTemp";
            this.lblTemp.Size = new System.Drawing.Size(88, 40);
            this.lblTemp.Tag = "HIDE";
            this.lblTemp.Text = "기온";
            // 
            // lblHumidity
            // 
            this.lblHumidity.Location = new System.Drawing.Point(270, 230);
            this.lblHumidity.Name = "lblHumidity";
            this.lblHumidity.Size = new System.Drawing.Size(88, 20);
            this.lblHumidity.Tag = "HIDE";
            this.lblHumidity.Text = "습도";
            // 
            // lblWind
            // 
            this.lblWind.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblWind.Location = new System.Drawing.Point(270, 260);
            this.lblWind.Name = "lblWind";
            this.lblWind.Size = new System.Drawing.Size(73, 20);
            this.lblWind.Tag = "HIDE";
            this.lblWind.Text = "바람";
            // 
            // lblWeekly
            // 
            this.lblWeekly.Location = new System.Drawing.Point(5, 335);
            this.lblWeekly.Name = "lblWeekly";
            this.lblWeekly.Size = new System.Drawing.Size(466, 110);
            this.lblWeekly.Tag = "HIDE";
            this.lblWeekly.Text = "주간";
            // 
            // cbCities
            // 
            this.cbCities.Location = new System.Drawing.Point(5, 635);
            this.cbCities.Name = "cbCities";
            this.cbCities.Size = new System.Drawing.Size(220, 41);
            this.cbCities.TabIndex = 39;
            // 
            // lblGraph
            // 
            this.lblGraph.Location = new System.Drawing.Point(5, 445);
            this.lblGraph.Name = "lblGraph";
            this.lblGraph.Size = new System.Drawing.Size(466, 160);
            this.lblGraph.Tag = "HIDE";
            this.lblGraph.Text = "label1";
            // 
            // tmrWeatherGetter
            // 
            this.tmrWeatherGetter.Interval = 4000;
            this.tmrWeatherGetter.Tick += new System.EventHandler(this.tmrWeatherGetter_Tick);
            // 
            // pbUpdateBt
            // 
            this.pbUpdateBt.Image = ((System.Drawing.Image)(resources.GetObject("pbUpdateBt.Image")));
            this.pbUpdateBt.Location = new System.Drawing.Point(233, 624);
            this.pbUpdateBt.Name = "pbUpdateBt";
            this.pbUpdateBt.Size = new System.Drawing.Size(243, 54);
            // 
            // lbProduct
            // 
            this.lbProduct.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lbProduct.Location = new System.Drawing.Point(202, 677);
            this.lbProduct.Name = "lbProduct";
            this.lbProduct.Size = new System.Drawing.Size(10, 5);
            this.lbProduct.Text = "product";
            this.lbProduct.Visible = false;
            // 
            // tmrIntro
            // 
            this.tmrIntro.Enabled = true;
            this.tmrIntro.Interval = 1000;
            this.tmrIntro.Tick += new System.EventHandler(this.tmrIntro_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 696);
            this.Controls.Add(this.lbProduct);
            this.Controls.Add(this.pbUpdateBt);
            this.Controls.Add(this.lblGraph);
            this.Controls.Add(this.cbCities);
            this.Controls.Add(this.lblWeekly);
            this.Controls.Add(this.lblHumidity);
            this.Controls.Add(this.lblTemp);
            this.Controls.Add(this.lblWind);
            this.Controls.Add(this.lblCondition);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.lblCity);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.Name = "frmMain";
            this.Text = "날씨";
            this.ResumeLayout(false);

        }
    }
}
