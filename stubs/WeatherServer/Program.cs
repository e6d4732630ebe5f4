// Stand-in for the weather server (http://www.calvenor.example/weather/<City>.xml) and the icon
// server (http://www.google.com/ig/images/weather/<name>.gif) that Weather reads. The program
// reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the URLs in the code stay.
//   WeatherServer.exe PORT      serves on 127.0.0.1:PORT until it is stopped
// A city it knows gets today's forecast (UTC clock): the weather is worked out from the city's
// latitude, the season and a value drawn from the city and the date. Any other city gets a
// problem_cause. Icons are drawn on request.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace WeatherServer
{
    static class Program
    {
        // The cities it knows: name, latitude, longitude.
        static readonly object[,] Cities = {
            { "Seoul", 37.57, 126.98 }, { "Busan", 35.18, 129.08 }, { "Incheon", 37.46, 126.71 },
            { "Daegu", 35.87, 128.60 }, { "Daejeon", 36.35, 127.38 }, { "Gwangju", 35.16, 126.85 },
            { "Ulsan", 35.54, 129.31 }, { "Suwon", 37.26, 127.03 }, { "Jeju", 33.50, 126.53 },
            { "Seogwipo", 33.25, 126.56 }, { "Chuncheon", 37.88, 127.73 }, { "Gangneung", 37.75, 128.88 },
            { "Sokcho", 38.21, 128.59 }, { "Wonju", 37.34, 127.92 }, { "Jeonju", 35.82, 127.15 },
            { "Cheongju", 36.64, 127.49 }, { "Cheonan", 36.81, 127.15 }, { "Pohang", 36.02, 129.34 },
            { "Gyeongju", 35.86, 129.22 }, { "Andong", 36.57, 128.73 }, { "Changwon", 35.23, 128.68 },
            { "Jinju", 35.18, 128.11 }, { "Mokpo", 34.81, 126.39 }, { "Yeosu", 34.76, 127.66 },
            { "Gunsan", 35.97, 126.74 }, { "Chungju", 36.99, 127.93 }, { "Ulleung", 37.48, 130.90 }
        };

        // Icon name, condition text; later entries bring more rain. The first eight are drawn; in
        // frost the last three give way to snow.
        static readonly string[,] Conditions = {
            { "sunny", "맑음" }, { "mostly_sunny", "대체로 맑음" }, { "partly_cloudy", "구름 조금" },
            { "mostly_cloudy", "대체로 흐림" }, { "cloudy", "흐림" }, { "chance_of_rain", "비 올 확률" },
            { "rain", "비" }, { "storm", "뇌우" }, { "chance_of_snow", "눈 올 확률" }, { "snow", "눈" }
        };

        static readonly string[] Days = { "일", "월", "화", "수", "목", "금", "토" };
        static readonly string[] Winds = { "북", "북동", "동", "남동", "남", "남서", "서", "북서" };

        static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        // Answers one request (the proxy form: GET http://host/path HTTP/1.1) and closes.
        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                Uri url;
                int status = 404;
                string type = "text/plain";
                byte[] body = new byte[0];
                if (request.Length == 3 && request[0] == "GET" && Uri.TryCreate(request[1], UriKind.Absolute, out url))
                {
                    string name = Path.GetFileNameWithoutExtension(url.AbsolutePath);
                    if (url.Host == "www.calvenor.example" && url.AbsolutePath.StartsWith("/weather/"))
                    {
                        status = 200; type = "text/xml; charset=utf-8"; body = Forecast(name, DateTime.UtcNow);
                    }
                    else if (url.Host == "www.google.com" && url.AbsolutePath.StartsWith("/ig/images/weather/"))
                    {
                        status = 200; type = "image/gif"; body = Icon(name);
                    }
                }
                string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: " + type
                    + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        // A value from 0 to 999 drawn from the city and the day, the same all that day.
        static int Draw(string city, DateTime day, int salt)
        {
            int h = (int)(day.Date.Ticks / TimeSpan.TicksPerDay) * 31 + salt * 7919;
            foreach (char c in city) h = h * 131 + c;
            h ^= h >> 13; h *= 16777619; h ^= h >> 15;
            return (h & 0x7fffffff) % 1000;
        }

        // Daily mean temperature (°C): colder further north, coldest in late January, with
        // milder winters in the south.
        static double Mean(double latitude, DateTime day)
        {
            double north = latitude - 37.5;
            return 13 - 1.2 * north - (14 + 1.2 * north) * Math.Cos(2 * Math.PI * (day.DayOfYear - 20) / 365.25);
        }

        static int Condition(string city, DateTime day, double mean)
        {
            int c = Draw(city, day, 1) * 8 / 1000;
            return c >= 5 && mean < 1 ? (c == 5 ? 8 : 9) : c;
        }

        static byte[] Forecast(string city, DateTime now)
        {
            int index = -1;
            for (int i = 0; i < Cities.GetLength(0); i++)
                if ((string)Cities[i, 0] == city) index = i;

            XmlDocument doc = new XmlDocument();
            XmlElement weather = (XmlElement)doc.AppendChild(doc.CreateElement("xml_api_reply")).AppendChild(doc.CreateElement("weather"));
            if (index < 0)
            {
                Add(weather, "problem_cause", "");
                return Encoding.UTF8.GetBytes(doc.OuterXml);
            }
            double latitude = (double)Cities[index, 1];
            XmlElement e = Add(weather, "forecast_information", null);
            Add(e, "city", city);
            Add(e, "postal_code", city);
            Add(e, "latitude_e6", ((int)(latitude * 1e6)).ToString());
            Add(e, "longitude_e6", ((int)((double)Cities[index, 2] * 1e6)).ToString());
            Add(e, "forecast_date", now.ToString("yyyy-MM-dd"));
            Add(e, "current_date_time", now.ToString("yyyy-MM-dd HH:mm:ss") + " +0000");
            Add(e, "unit_system", "SI");

            // Now: between the day's low and high (as in the forecast below), warmest at 15:00
            // local time (UTC+9).
            double today = Mean(latitude, now) + (Draw(city, now, 2) - 500) / 150.0;
            int condition = Condition(city, now, today);
            double hour = (now.Hour + 9) % 24 + now.Minute / 60.0;
            int tempC = (int)Math.Round(today + (5 - Math.Min(condition, 7) / 2.0) * Math.Cos(2 * Math.PI * (hour - 15) / 24));
            int windFrom = Draw(city, now, 3) * Winds.Length / 1000;
            e = Add(weather, "current_conditions", null);
            Add(e, "condition", Conditions[condition, 1]);
            Add(e, "temp_f", ((int)Math.Round(tempC * 9 / 5.0 + 32)).ToString());
            Add(e, "temp_c", tempC.ToString());
            Add(e, "humidity", "습도: " + (40 + Math.Min(condition, 7) * 6 + Draw(city, now, 4) % 10) + "%");
            Add(e, "icon", "/ig/images/weather/" + Conditions[condition, 0] + ".gif");
            Add(e, "wind_condition", "바람: " + Winds[windFrom] + "풍, " + (1 + Draw(city, now, 5) % 8) + " m/s");

            for (int d = 0; d < 4; d++)
            {
                DateTime day = now.AddDays(d);
                double mean = Mean(latitude, day) + (Draw(city, day, 2) - 500) / 150.0;
                int c = Condition(city, day, mean);
                e = Add(weather, "forecast_conditions", null);
                Add(e, "day_of_week", Days[(int)day.DayOfWeek]);
                Add(e, "low", ((int)Math.Round(mean - 5 + Math.Min(c, 7) / 2.0)).ToString());
                Add(e, "high", ((int)Math.Round(mean + 5 - Math.Min(c, 7) / 2.0)).ToString());
                Add(e, "icon", "/ig/images/weather/" + Conditions[c, 0] + ".gif");
                Add(e, "condition", Conditions[c, 1]);
            }
            return Encoding.UTF8.GetBytes(doc.OuterXml);
        }

        static XmlElement Add(XmlElement parent, string name, string data)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            if (data != null) e.SetAttribute("data", data);
            return (XmlElement)parent.AppendChild(e);
        }

        // A 40x40 icon: a sun, clouds, rain drops or snow flakes as the name says.
        static byte[] Icon(string name)
        {
            using (Bitmap bitmap = new Bitmap(40, 40))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (MemoryStream png = new MemoryStream())
            {
                g.Clear(Color.FromArgb(16, 69, 75));
                if (name.Contains("sunny") || name == "partly_cloudy")
                    g.FillEllipse(Brushes.Orange, name == "sunny" ? 8 : 4, 4, 22, 22);
                if (name.Contains("cloud") || name.Contains("rain") || name.Contains("snow") || name == "storm")
                {
                    Brush cloud = name == "mostly_sunny" || name == "partly_cloudy" ? Brushes.White : Brushes.LightGray;
                    g.FillEllipse(cloud, 10, 14, 20, 14);
                    g.FillEllipse(cloud, 18, 10, 18, 18);
                    g.FillRectangle(cloud, 14, 20, 18, 8);
                }
                if (name.Contains("rain") || name == "storm")
                    for (int x = 14; x < 34; x += 6)
                        g.DrawLine(Pens.DeepSkyBlue, x, 30, x - 2, 36);
                if (name.Contains("snow"))
                    for (int x = 14; x < 34; x += 6)
                        g.FillEllipse(Brushes.White, x - 2, 31, 4, 4);
                if (name == "storm")
                    g.DrawLines(Pens.Yellow, new[] { new Point(24, 28), new Point(20, 34), new Point(25, 34), new Point(21, 39) });
                bitmap.Save(png, ImageFormat.Gif);
                return png.ToArray();
            }
        }
    }
}
