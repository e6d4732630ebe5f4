namespace HyperTouch
{
    /// <summary>
    /// Settings of the launcher, loaded from and saved to options.xml by HyperTouchMain.
    /// </summary>
    public static class Configuration
    {
        /// <summary>Items of the top information area, in the order of TopItemList.</summary>
        public enum TopItems { None, Date, Time, Time24, DateTime, DateTime24, Battery, DateTimeAnalog }

        public enum PinnedAreaBackgroundImageType { Image, Rectangle, Shelf, Transparent }

        public static string[] TopItemList = { "표시 안함", "날짜", "시간", "24시간 시간", "날짜와 시간", "날짜와 24시간 시간", "배터리", "아날로그 시계" };
        public static string[] EndKeyActionList = { "기본 동작", "첫 페이지로", "오늘 화면으로" };
        public static string[] DoubleEndKeyActionList = { "사용 안함", "옵션 열기" };

        /// <summary>Pinned item rows: positive at the top, negative at the bottom, 0 none.</summary>
        public static int PinnedLine = -1;
        public static int itemDimensionYLimit = 5;
        public static int TopMargin = 0;
        public static int BottomMargin = 0;
        /// <summary>Indexes into EndKeyActionList and DoubleEndKeyActionList.</summary>
        public static int EndKeyAction = 0;
        public static int DoubleEndKeyAction = 0;
        /// <summary>Indexes into TopItemList.</summary>
        public static int LeftTopItem = (int)TopItems.DateTime;
        public static int RightTopItem = (int)TopItems.Battery;
        /// <summary>How much of the background shows through a transparent pinned area (0-255).</summary>
        public static int PinnedAreaImageAlpha = 128;
        public static bool UsePhysics = true;
        public static bool UseFeedback = false;
        public static bool UseArrowReturnKey = false;
        public static bool DrawDefaultItemFrame = true;
        public static bool DrawDefaultItemCover = true;
        public static bool TurnOnWifiAtStartup = false;
        public static bool TurnOnBluetoothAtStartup = false;
        public static bool ActivateWhenCloseRequest = false;
        public static bool UseBackgroundImage = false;
        /// <summary>"wallpaper" for the Today screen's wallpaper, a file path, or "".</summary>
        public static string BackgroundImage = "";
        public static PinnedAreaBackgroundImageType PinnedAreaImageType = PinnedAreaBackgroundImageType.Image;
    }
}
