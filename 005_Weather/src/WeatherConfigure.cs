using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Weather

{
    /// <summary>
    /// Weather Gadget 설정파일 class
    /// </summary>
    public class WeatherConfigure
    {
        /// <summary>
        /// Lock object for GetInstance; shared by all callers so only one instance is ever created.
        /// </summary>
        private static object _syncRoot = new Object();
        private static WeatherConfigure _instance = null;

        private bool _isNoticeViewed = false;        //공지사항 표시

        /// <summary>
        /// WeatherConfigure 의 인스턴스 생성
        /// </summary>
        /// <returns></returns>
        public static WeatherConfigure GetInstance()
        {
            // Double-checked lock: the outer test skips locking once the instance exists, the
            // inner test stops two threads that both saw null from each constructing one.
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        // The constructor reads the XML file, so the first call does file I/O and
                        // may show a message box.
                        _instance = new WeatherConfigure();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 공지사항 보기 상태 (true is checked)
        /// </summary>
        public bool IsNoticeViewed
        {
            get { return _isNoticeViewed; }
            set { _isNoticeViewed = value; }
        }


        public String NewsAlarmVer = "";
        /// <summary>
        /// 생성자
        /// </summary>
        private WeatherConfigure()
        {
            // 환경 설정 파일을 읽음
            LoadConfiguration();
        }

        /// <summary>
        /// Weather Gadget 에 설정된 값을 불러옴
        /// </summary>
        private void LoadConfiguration()
        {
            // P.E 가 있는 folder path
            String Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\weather";

            XmlDocument configuration = new XmlDocument();
            FileInfo fInfo = null;
            fInfo = new FileInfo(Path + "\\WeatherConfig.xml");

            // XML 파일이 없으면 디폴트로 생성
            if (!fInfo.Exists) { CreateConfiguration(); }

            // XMl의 Element를 불러옴
            try
            {
                // Reached even when CreateConfiguration just failed; a missing file then throws
                // here and the load error message is shown as well.
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(Path + "\\WeatherConfig.xml"))
                {
                    configuration.Load(reader);
                    reader.Close();
                }

                System.Xml.XmlElement root = configuration.DocumentElement;
                // Only direct children of the root are scanned; unknown elements are ignored, and
                // the last NoticeCheck wins if it appears twice.
                for (int i = 0; i < root.ChildNodes.Count; i++)
                {
                    System.Xml.XmlNode node = root.ChildNodes[i];

                    if (node.Name == "NoticeCheck")
                    {
                        // A NoticeCheck without a Value attribute, or with text other than
                        // True/False, throws and leaves the previous value in place.
                        _isNoticeViewed = Boolean.Parse(node.Attributes.GetNamedItem("Value").Value);
                    }

                    // Has no effect on the loop, which advances by index.
                    node = node.NextSibling;
                }

            }
            catch (Exception)
            {
                MessageBox.Show("설정 파일을 불러오는 중 오류가 발생했습니다. 파일이 삭제되었는지 확인해 주시기 바랍니다.");
            }
        }

        /// <summary>
        /// Gadget에 설정된 값을 xml 파일에 저장
        /// </summary>
        public void SaveConfiguration()
        {
            // Saving rewrites the whole file from the in-memory values, so any hand-added elements
            // are lost.
            CreateConfiguration();
        }

        /// <summary>
        /// Gadget에 설정된 값을 xml 파일에 저장
        /// </summary>
        public void CreateConfiguration()
        {
            // P.E 가 있는 folder path
            String Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\weather";
            XmlDocument configuration = new XmlDocument();

            try
            {
                // XML 헤더 생성
                XmlElement root = configuration.CreateElement("Configure");
                configuration.AppendChild(root);

                XmlElement element = configuration.CreateElement("ConfigurationXML");
                element.SetAttribute("Value", "WeatherConfig.xml");
                root.AppendChild(element);

                // 공지사항 보기 체크 상태
                element = configuration.CreateElement("NoticeCheck");
                // Boolean formats as "True" or "False", which Boolean.Parse reads back on load.
                element.SetAttribute("Value", String.Format("{0}", IsNoticeViewed));
                root.AppendChild(element);



                // Overwrites any existing file; the weather folder must already exist or this
                // throws.
                using (XmlWriter writer = XmlWriter.Create(Path + "\\WeatherConfig.xml"))
                {
                    configuration.WriteContentTo(writer);

                    writer.Close();
                }

            }
            catch (Exception)
            {
                MessageBox.Show("설정 파일을 저장하는 중 오류가 발생했습니다. 스토리지에 충분한 공간이 있는지, 혹은 쓰기금지 파일이 있는지 확인해주시기 바랍니다.");
            }
        }

        /// <summary>
        /// WeatherConfigure 인스턴스 refresh
        /// </summary>
        public void Refresh()
        {
            // Rereads the file into the same instance, overwriting unsaved in-memory changes.
            LoadConfiguration();
        }
    }
}
