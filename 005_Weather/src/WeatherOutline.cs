/*
 * A plain holder of seven public string fields with no behaviour, so every value it carries,
 * numeric or not, stays unparsed text.
 */
using System;

namespace Weather
{
    /// <summary>
    /// 날씨 정보의 개요 (forecast_information)
    /// </summary>
    public class WeatherOutline
    {
        public string City;
        public string PostalCode;
        public string Latitude;
        public string Longitude;
        public string ForecastDate;
        public string CurrentDateTime;
        public string UnitSystem;
    }
}
