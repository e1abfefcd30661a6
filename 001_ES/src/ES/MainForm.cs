using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace ES
{
    /// <summary>
    /// The program's main window. It holds the songs, the idol groups and the fever grades that
    /// FormFever and FormCalcModeSelector read and write.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Songs and groups shipped with the program, read from the working folder.
        /// </summary>
        private const string MusicDataFile = "MusicData.xml";
        /// <summary>
        /// Each song's calculation choices and the fever grades, written by SaveUserData and read
        /// back at the start.
        /// </summary>
        private const string UserDataFile = "UserData.xml";

        public ArrayList MusicList = new ArrayList();
        public ArrayList IdolGroupList = new ArrayList();
        /// <summary>
        /// [day, slot] grades 1 to 6: slots 0 to 2 are the combo grades of songs 1 to 3, slots 3
        /// to 5 their score grades, as FormFever shows them.
        /// </summary>
        public int[,] TourFever = new int[30, 6];
        /// <summary>
        /// Each day's fever in percent, from CalcTourFever.
        /// </summary>
        public double[] TourFeverCal = new double[30];
        public bool needsave = false;

        private System.ComponentModel.IContainer components = null;

        public MainForm()
        {
            InitializeComponent();
            LoadMusicData();
            LoadUserData();
            CalcTourFever();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(1014, 698);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ES";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.ResumeLayout(false);
        }
        #endregion

        private void LoadMusicData()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(MusicDataFile);
            foreach (XmlElement node in doc.GetElementsByTagName("IdolGroup"))
            {
                IdolGroup group = new IdolGroup();
                group.GroupName = node.GetAttribute("GroupName");
                IdolGroupList.Add(group);
            }
            foreach (XmlElement node in doc.GetElementsByTagName("Music"))
            {
                Music music = new Music();
                music.MusicName = node.GetAttribute("MusicName");
                music.MusicColor = node.GetAttribute("MusicColor");
                music.Group1 = node.GetAttribute("Group1");
                music.MusicDetail = node.GetAttribute("MusicDetail");
                music.isMusicDetailAutoDetect = node.GetAttribute("isMusicDetailAutoDetect") == "true";
                music.LiMusicDetailStatus = Convert.ToInt32(node.GetAttribute("LiMusicDetailStatus"));
                MusicList.Add(music);
            }
        }

        /// <summary>
        /// Without a user data file every grade is S (5), which is a fever of 100%.
        /// </summary>
        private void LoadUserData()
        {
            for (int i = 0; i < 30; i++)
            {
                for (int k = 0; k < 6; k++)
                {
                    TourFever[i, k] = 5;
                }
            }
            if (!File.Exists(UserDataFile))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(UserDataFile);
            foreach (XmlElement node in doc.GetElementsByTagName("Music"))
            {
                foreach (Music music in MusicList)
                {
                    if (music.MusicName == node.GetAttribute("MusicName"))
                    {
                        music.MultiCalcModeUseZimu = Convert.ToBoolean(node.GetAttribute("MultiCalcModeUseZimu"));
                        music.CalcSP = Convert.ToBoolean(node.GetAttribute("CalcSP"));
                    }
                }
            }
            foreach (XmlElement node in doc.GetElementsByTagName("Day"))
            {
                int day = Convert.ToInt32(node.GetAttribute("Index"));
                string[] grades = node.InnerText.Split(',');
                for (int k = 0; k < 6; k++)
                {
                    TourFever[day, k] = Convert.ToInt32(grades[k]);
                }
            }
        }

        /// <summary>
        /// Each day's fever from its six grades, as FormFever shows it: 60% for all "-" (1), and
        /// 100/60 of a percent more for each grade step, so all S (5) is 100% and all S+ (6) 110%.
        /// </summary>
        public void CalcTourFever()
        {
            for (int i = 0; i < 30; i++)
            {
                int sum = 0;
                for (int k = 0; k < 6; k++)
                {
                    sum += TourFever[i, k];
                }
                TourFeverCal[i] = 60.0 + Convert.ToDouble(sum - 6) * 100.0 / 60.0;
            }
        }

        public void SaveUserData()
        {
            XmlTextWriter writer = new XmlTextWriter(UserDataFile, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartElement("UserData");
            foreach (Music music in MusicList)
            {
                writer.WriteStartElement("Music");
                writer.WriteAttributeString("MusicName", music.MusicName);
                writer.WriteAttributeString("MultiCalcModeUseZimu", music.MultiCalcModeUseZimu.ToString());
                writer.WriteAttributeString("CalcSP", music.CalcSP.ToString());
                writer.WriteEndElement();
            }
            for (int i = 0; i < 30; i++)
            {
                string[] grades = new string[6];
                for (int k = 0; k < 6; k++)
                {
                    grades[k] = TourFever[i, k].ToString();
                }
                writer.WriteStartElement("Day");
                writer.WriteAttributeString("Index", i.ToString());
                writer.WriteString(String.Join(",", grades));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Close();
            needsave = false;
        }

        private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (needsave)
            {
                SaveUserData();
            }
        }
    }
}
