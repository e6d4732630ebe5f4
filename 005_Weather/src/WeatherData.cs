/*
 * Holds the current conditions as string fields, with the temperature in both Fahrenheit and
 * Celsius, plus a Bitmap picture.
 */
using System;
using System.Drawing;

namespace Weather
{
    /// <summary>
    /// 오늘의 날씨 (current_conditions)
    /// </summary>
    public class WeatherData
    {
        public string Condition;
        public string TempF;
        public string TempC;
        public string Humidity;
        public string Icon;
        public string WindCondition;
        public Bitmap Picture;
    }
}
