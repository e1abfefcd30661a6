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
    /// The program's main window. At the start it reads the server settings and shows the login;
    /// after a login it shows the menu shell (ESFrontShow) and opens the forms the menu names. It
    /// holds the songs, the idol groups and the fever grades that FormFever and
    /// FormCalcModeSelector read and write.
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

        private ES.ESFrontShow esFrontShow1;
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
            this.esFrontShow1 = new ES.ESFrontShow();
            this.SuspendLayout();
            // 
            // esFrontShow1
            // 
            this.esFrontShow1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.esFrontShow1.Location = new System.Drawing.Point(0, 0);
            this.esFrontShow1.Name = "esFrontShow1";
            this.esFrontShow1.Size = new System.Drawing.Size(1014, 698);
            this.esFrontShow1.TabIndex = 0;
            this.esFrontShow1.CallForm += new ES.ESFrontShow.FrameEventHandler(this.esFrontShow1_CallForm);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(1014, 698);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ES";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Picks the server as the settings say, then logs in; the menu shell is added only after a
        /// login, because it loads the menu of the user who logged in. Without a login the program
        /// ends.
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            ESGetXml.ReadConfigXml();
            ESGetXml.ChangeWSANDDR("", "");
            // The project ChangeWSANDDR("", "") picks: the first whose ENVIRONMENT is 9.
            int i = ESGetXml.GetProject(" ", 9);
            if (i >= 0)
            {
                ESCommon.es_project_ename = ESGetXml.sp_info[i].ename;
                ESCommon.es_project_cname = ESGetXml.sp_info[i].cname;
                ESCommon.es_project_address = ESGetXml.sp_info[i].wsn_address;
                EF.EF_Args.epEname = ESGetXml.sp_info[i].ename;
            }
            ESLogin login = new ESLogin();
            login.ShowDialog();
            login.Dispose();
            if (!ESCommon.es_login)
            {
                this.Close();
                return;
            }
            this.Text = ESCommon.es_project_cname;
            this.Controls.Add(this.esFrontShow1);
        }

        /// <summary>
        /// Opens the program's form that the menu names; the names are matched in any case,
        /// because the shortcut box turns what is typed into capitals.
        /// </summary>
        private bool esFrontShow1_CallForm(object sender, FrameEventArgs args)
        {
            System.Windows.Forms.Form form;
            switch (args.form_name.ToUpper())
            {
                case "FORMFEVER":
                    form = new FormFever(this);
                    break;
                case "FORMCALCMODESELECTOR":
                    form = new FormCalcModeSelector(this);
                    break;
                case "ESNEWPASS":
                    form = new ESNewPass();
                    break;
                default:
                    MessageBox.Show("程序中没有窗体[" + args.form_name + "]", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
            }
            form.ShowDialog(this);
            form.Dispose();
            return true;
        }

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
                TourFeverCal[i] = 60.0 + (sum - 6) * 100.0 / 60.0;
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
