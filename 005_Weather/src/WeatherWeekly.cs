/*
 * Public fields only and no behaviour: five strings for one day's forecast and a Bitmap, all null
 * until something sets them.
 */
using System;
using System.Drawing;

namespace Weather
{
    /// <summary>
    /// 하루의 예보 (forecast_conditions)
    /// </summary>
    public class WeatherWeekly
    {
        public string DayOfWeek;
        public string Low;
        public string High;
        public string Icon;
        public string Condition;
        public Bitmap Picture;
    }
}
