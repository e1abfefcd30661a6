/*
 * Holds a tour's fixed-size data tables and a dialog that edits a 30-day grid of Fever grades. The
 * dialog is built from mainForm.TourFever: the constructor must assign mainForm and create panel1
 * before initUI runs, because initUI reads those grades and parents every day's group box to the
 * panel. Each trackbar's name carries its day and slot, so one shared Scroll handler can find the
 * matching grade label and group box title. The preset buttons change whole combo or score rows
 * directly. The save button, or answering Yes when closing, copies all 180 values back into
 * mainForm.TourFever, calls mainForm.CalcTourFever and sets mainForm.needsave.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace ES
{
    /// <summary>
    /// A plain data holder whose arrays get fixed sizes at field initialization; nothing in this
    /// class resizes them or checks indexes.
    /// </summary>
    public class Tour
    {
        /// <summary>
        /// Thirty rows of four Music references; the constructor fills none of them, so they stay
        /// null until assigned elsewhere.
        /// </summary>
        public Music[,] MusicList = new Music[30, 4];

        /// <summary>
        /// Holds boxed ints; the constructor adds five zeros, so indexes 0 to 4 are valid and reads
        /// need an (int) unboxing cast.
        /// </summary>
        public ArrayList ActivityCardLevel = new ArrayList();

        /// <summary>
        /// Gets five new Card objects from the constructor, one per index 0 to 4, kept in step with
        /// ActivityCardLevel and ActivityScale.
        /// </summary>
        public ArrayList ActivityCard = new ArrayList();

        /// <summary>
        /// A 6 by 6 lookup whose rows 0 to 2 stay zero and rows 3 to 5 rise across their columns,
        /// as set in the constructor.
        /// </summary>
        public double[,] scaleTable = new double[6, 6];

        public double[] ActivityScale = new double[5];

        public string TourName = "";

        public double[] ScoreHigh = new double[30];

        public double[] ScorePT = new double[30];

        public double[] PT = new double[30];

        public double[] PT3double = new double[30];

        public double[] PT10 = new double[30];

        public double[] PT10double = new double[30];

        public double[] PT30 = new double[30];

        public double[] PT30double = new double[30];

        public bool TourTypeIsCNSpecial;

        public bool TourLimit;

        /// <summary>
        /// Gives the three five-entry activity collections matching indexes 0 to 4, then fills
        /// scaleTable.
        /// </summary>
        public Tour()
        {
            for (int i = 0; i < 5; i++)
            {
                ActivityCardLevel.Add(0);
                ActivityScale[i] = 0.0;
                ActivityCard.Add(new Card());
            }
            // Rows 0 to 2 are all zero for every column.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    scaleTable[i, j] = 0.0;
                }
            }
            // Column 0 is zero in every row, and values grow with both row and column; for example
            // scaleTable[4, 2] is 0.15 and scaleTable[5, 5] is 1.5.
            scaleTable[3, 0] = 0.0;
            scaleTable[3, 1] = 0.01;
            scaleTable[3, 2] = 0.02;
            scaleTable[3, 3] = 0.03;
            scaleTable[3, 4] = 0.04;
            scaleTable[3, 5] = 0.05;
            scaleTable[4, 0] = 0.0;
            scaleTable[4, 1] = 0.05;
            scaleTable[4, 2] = 0.15;
            scaleTable[4, 3] = 0.25;
            scaleTable[4, 4] = 0.35;
            scaleTable[4, 5] = 0.5;
            scaleTable[5, 0] = 0.0;
            scaleTable[5, 1] = 0.2;
            scaleTable[5, 2] = 0.5;
            scaleTable[5, 3] = 0.75;
            scaleTable[5, 4] = 1.0;
            scaleTable[5, 5] = 1.5;
        }
    }

    /// <summary>
    /// Dialog that edits, for each of 30 days, six grades: combo for songs 1 to 3 in slots 0 to 2,
    /// and score for songs 1 to 3 in slots 3 to 5. Slot k of day i matches
    /// mainForm.TourFever[i, k], and each per-slot list holds one control per day in day order.
    /// </summary>
    public class FormFever : Form
    {
        /// <summary>
        /// initUI appends exactly one entry per day, in day order, to every list below, so an index
        /// into any of them is a day index from 0 to 29.
        /// </summary>
        private ArrayList lArrayCombo = new ArrayList();

        private ArrayList lArrayScore = new ArrayList();

        private ArrayList lArrayM1 = new ArrayList();

        private ArrayList lArrayM2 = new ArrayList();

        private ArrayList lArrayM3 = new ArrayList();

        /// <summary>
        /// Trackbar lists: M1 to M3 name the song, C the combo row (slots 0 to 2) and S the score
        /// row (slots 3 to 5).
        /// </summary>
        private ArrayList tArrayM1C = new ArrayList();

        private ArrayList tArrayM1S = new ArrayList();

        private ArrayList tArrayM2C = new ArrayList();

        private ArrayList tArrayM2S = new ArrayList();

        private ArrayList tArrayM3C = new ArrayList();

        private ArrayList tArrayM3S = new ArrayList();

        /// <summary>
        /// Grade labels shown to the right of the trackbar with the same day and slot; they must be
        /// updated by hand whenever a trackbar value changes.
        /// </summary>
        private ArrayList lArrayM1C = new ArrayList();

        private ArrayList lArrayM1S = new ArrayList();

        private ArrayList lArrayM2C = new ArrayList();

        private ArrayList lArrayM2S = new ArrayList();

        private ArrayList lArrayM3C = new ArrayList();

        private ArrayList lArrayM3S = new ArrayList();

        /// <summary>
        /// Each day's GroupBox, whose title shows that day's Fever percentage.
        /// </summary>
        private ArrayList gArray = new ArrayList();

        /// <summary>
        /// Both the source of the initial grades and the target that save writes back into.
        /// </summary>
        public MainForm mainForm;

        /// <summary>
        /// Set only by the save button, so the closing handler does not prompt a second time after
        /// it has already written back.
        /// </summary>
        private bool saved;

        private IContainer components;

        private Panel panel1;

        private Button button1;

        private Button buttonSPlus;

        private Button buttonS;

        private Button buttonPC;

        private Button buttonFC;

        private Label label1;

        /// <summary>
        /// InitializeComponent must come first because initUI parents controls to panel1, and
        /// mainForm must be set before initUI reads TourFever.
        /// </summary>
        public FormFever(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;
            initUI();
        }

        private void FormFever_Load(object sender, EventArgs e)
        {
        }

        public void initUI()
        {
            // Days 0 to 14 go in the left column and days 15 to 29 in the right one; rows are 83
            // px apart inside the scrolling panel.
            int top = 72;
            int left = 6;
            int columnWidth = 341;
            int rowHeight = 83;
            for (int i = 0; i < 30; i++)
            {
                GroupBox groupBox = new GroupBox();
                groupBox.Parent = panel1;
                groupBox.Name = "G" + i;
                groupBox.Size = new System.Drawing.Size(335, 77);
                // For i = 15, the box lands at x = 6 + 1 * 341 = 347 and y = 72 + 0 * 83 = 72, the
                // top of the second column.
                groupBox.Location = new System.Drawing.Point(left + i / 15 * columnWidth, top + i % 15 * rowHeight);
                gArray.Add(groupBox);
                Label comboLabel = new Label
                {
                    Parent = groupBox,
                    Text = "连击",
                    AutoSize = false,
                    Size = new System.Drawing.Size(29, 12),
                    Location = new System.Drawing.Point(7, 34)
                };
                lArrayCombo.Add(comboLabel);
                Label scoreLabel = new Label
                {
                    Parent = groupBox,
                    Text = "得分",
                    AutoSize = false,
                    Size = new System.Drawing.Size(29, 12),
                    Location = new System.Drawing.Point(comboLabel.Location.X, comboLabel.Location.Y + 20)
                };
                lArrayScore.Add(scoreLabel);
                for (int j = 0; j < 3; j++)
                {
                    Label label = new Label
                    {
                        Parent = groupBox,
                        Text = "歌曲" + (j + 1),
                        AutoSize = false,
                        Size = new System.Drawing.Size(40, 12),
                        Location = new System.Drawing.Point(70 + 98 * j, 17)
                    };
                    if (j == 0)
                    {
                        lArrayM1.Add(label);
                    }
                    if (j == 1)
                    {
                        lArrayM2.Add(label);
                    }
                    if (j == 2)
                    {
                        lArrayM3.Add(label);
                    }
                }
                // k % 3 picks the song column and k / 3 picks the row, combo for k 0 to 2 and
                // score for k 3 to 5.
                for (int k = 0; k < 6; k++)
                {
                    TrackBar trackBar = new TrackBar();
                    trackBar.Parent = groupBox;
                    trackBar.AutoSize = false;
                    trackBar.Size = new System.Drawing.Size(75, 20);
                    trackBar.LargeChange = 1;
                    // For k = 4 (song 2 score), the location is x = 39 + 1 * 98 = 137 and y = 32 +
                    // 1 * 20 = 52.
                    trackBar.Location = new System.Drawing.Point(39 + k % 3 * 98, 32 + k / 3 * 20);
                    // The name encodes day and slot, for example "TrackBar7_4", and
                    // TrackBar_Scroll parses it back, so this format must stay in step with that
                    // parser.
                    trackBar.Name = "TrackBar" + i + "_" + k;
                    // The range is set before Value, and each stored TourFever grade must lie in 1
                    // to 6, because TrackBar throws ArgumentOutOfRangeException for a value
                    // outside Minimum and Maximum.
                    trackBar.Maximum = 6;
                    trackBar.Minimum = 1;
                    trackBar.Value = mainForm.TourFever[i, k];
                    trackBar.TickStyle = TickStyle.None;
                    // Scroll fires only for user moves, not when code sets Value, which is why the
                    // preset buttons refresh labels and titles themselves.
                    trackBar.Scroll += TrackBar_Scroll;
                    if (k == 0)
                    {
                        tArrayM1C.Add(trackBar);
                    }
                    if (k == 1)
                    {
                        tArrayM2C.Add(trackBar);
                    }
                    if (k == 2)
                    {
                        tArrayM3C.Add(trackBar);
                    }
                    if (k == 3)
                    {
                        tArrayM1S.Add(trackBar);
                    }
                    if (k == 4)
                    {
                        tArrayM2S.Add(trackBar);
                    }
                    if (k == 5)
                    {
                        tArrayM3S.Add(trackBar);
                    }
                }
                // The label text is taken from the stored grade, not the trackbar, which gives the
                // same result here because the trackbar was just set from that grade.
                for (int l = 0; l < 6; l++)
                {
                    Label label2 = new Label
                    {
                        Parent = groupBox,
                        Text = getGradeFromTrackbar(mainForm.TourFever[i, l]),
                        AutoSize = false,
                        Size = new System.Drawing.Size(18, 12),
                        Location = new System.Drawing.Point(114 + l % 3 * 98, 34 + l / 3 * 20),
                        Name = "Label" + i + "_" + l
                    };
                    if (l == 0)
                    {
                        lArrayM1C.Add(label2);
                    }
                    if (l == 1)
                    {
                        lArrayM2C.Add(label2);
                    }
                    if (l == 2)
                    {
                        lArrayM3C.Add(label2);
                    }
                    if (l == 3)
                    {
                        lArrayM1S.Add(label2);
                    }
                    if (l == 4)
                    {
                        lArrayM2S.Add(label2);
                    }
                    if (l == 5)
                    {
                        lArrayM3S.Add(label2);
                    }
                }
                // The title is set after the day's six trackbars exist, because getGroupBoxValue
                // reads index i from all six trackbar lists.
                groupBox.Text = "Day " + (i + 1) + "  Fever:" + Math.Round(getGroupBoxValue(i), 2) + "%";
            }
        }

        private void TrackBar_Scroll(object sender, EventArgs e)
        {
            TrackBar trackBar = sender as TrackBar;
            // "TrackBar12_3" becomes "12_3", giving day 12 and slot 3, which is song 1's score
            // label.
            string input = trackBar.Name.Replace("TrackBar", "");
            int day = Convert.ToInt32(input.Substring(0, input.IndexOf("_")));
            int slot = Convert.ToInt32(input.Substring(input.IndexOf("_") + 1));
            if (slot == 0)
            {
                ((Label)lArrayM1C[day]).Text = getGradeFromTrackbar(trackBar.Value);
            }
            if (slot == 1)
            {
                ((Label)lArrayM2C[day]).Text = getGradeFromTrackbar(trackBar.Value);
            }
            if (slot == 2)
            {
                ((Label)lArrayM3C[day]).Text = getGradeFromTrackbar(trackBar.Value);
            }
            if (slot == 3)
            {
                ((Label)lArrayM1S[day]).Text = getGradeFromTrackbar(trackBar.Value);
            }
            if (slot == 4)
            {
                ((Label)lArrayM2S[day]).Text = getGradeFromTrackbar(trackBar.Value);
            }
            if (slot == 5)
            {
                ((Label)lArrayM3S[day]).Text = getGradeFromTrackbar(trackBar.Value);
            }
            ((GroupBox)gArray[day]).Text = "Day " + (day + 1) + "  Fever:" + Math.Round(getGroupBoxValue(day), 2) + "%";
        }

        /// <summary>
        /// Adds the day's six grades, each from 1 to 6, and maps the sum linearly so that a sum of
        /// 6 gives 60 and each extra step adds 100/60. All S (sum 30) gives 60 + 24 * 100 / 60 =
        /// 100, all S+ (sum 36) gives 110, and a sum of 7 gives 61.666..., shown as 61.67 after
        /// rounding. Multiplying by 100.0 keeps the division in floating point.
        /// </summary>
        public double getGroupBoxValue(int dayIndex)
        {
            int sum = 0;
            sum += ((TrackBar)tArrayM1C[dayIndex]).Value;
            sum += ((TrackBar)tArrayM2C[dayIndex]).Value;
            sum += ((TrackBar)tArrayM3C[dayIndex]).Value;
            sum += ((TrackBar)tArrayM1S[dayIndex]).Value;
            sum += ((TrackBar)tArrayM2S[dayIndex]).Value;
            sum += ((TrackBar)tArrayM3S[dayIndex]).Value;
            return 60.0 + (sum - 6) * 100.0 / 60.0;
        }

        /// <summary>
        /// Maps trackbar values 1 to 6 to "-", C, B, A, S and S+.
        /// </summary>
        public string getGradeFromTrackbar(int i)
        {
            if (i == 1)
            {
                return "-";
            }
            if (i == 2)
            {
                return "C";
            }
            if (i == 3)
            {
                return "B";
            }
            if (i == 4)
            {
                return "A";
            }
            if (i == 5)
            {
                return "S";
            }
            // Any value other than 1 to 5 falls through to "S+".
            return "S+";
        }

        /// <summary>
        /// Writes every trackbar back to its matching TourFever slot, then lets mainForm
        /// recalculate and marks its data as needing save.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 30; i++)
            {
                mainForm.TourFever[i, 0] = ((TrackBar)tArrayM1C[i]).Value;
                mainForm.TourFever[i, 1] = ((TrackBar)tArrayM2C[i]).Value;
                mainForm.TourFever[i, 2] = ((TrackBar)tArrayM3C[i]).Value;
                mainForm.TourFever[i, 3] = ((TrackBar)tArrayM1S[i]).Value;
                mainForm.TourFever[i, 4] = ((TrackBar)tArrayM2S[i]).Value;
                mainForm.TourFever[i, 5] = ((TrackBar)tArrayM3S[i]).Value;
            }
            mainForm.CalcTourFever();
            mainForm.needsave = true;
            // saved must be set before Close, because Close raises FormClosing, which would
            // otherwise prompt again.
            saved = true;
            Close();
        }

        /// <summary>
        /// Runs for every close path; it returns at once after a save, and otherwise asks whether
        /// to keep the edits.
        /// </summary>
        private void FormFever_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (saved)
            {
                return;
            }
            // Yes writes back and closes, No closes and discards the edits, and Cancel keeps the
            // dialog open.
            DialogResult dialogResult = MessageBox.Show("窗口将关闭，是否保存设定的Fever值？", "提示", MessageBoxButtons.YesNoCancel);
            if (dialogResult == DialogResult.Yes)
            {
                for (int i = 0; i < 30; i++)
                {
                    // On this path, each day's percentage is also stored in mainForm.TourFeverCal
                    // before the grades are written.
                    mainForm.TourFeverCal[i] = getGroupBoxValue(i);
                    mainForm.TourFever[i, 0] = ((TrackBar)tArrayM1C[i]).Value;
                    mainForm.TourFever[i, 1] = ((TrackBar)tArrayM2C[i]).Value;
                    mainForm.TourFever[i, 2] = ((TrackBar)tArrayM3C[i]).Value;
                    mainForm.TourFever[i, 3] = ((TrackBar)tArrayM1S[i]).Value;
                    mainForm.TourFever[i, 4] = ((TrackBar)tArrayM2S[i]).Value;
                    mainForm.TourFever[i, 5] = ((TrackBar)tArrayM3S[i]).Value;
                }
                mainForm.CalcTourFever();
                mainForm.needsave = true;
            }
            else if (dialogResult == DialogResult.Cancel)
            {
                // Cancelling the closing event leaves the dialog open with its current edits.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Sets every day's combo row to 5 (S) and refreshes each label and title by hand, because
        /// setting Value in code does not raise Scroll.
        /// </summary>
        private void buttonFC_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 30; i++)
            {
                ((TrackBar)tArrayM1C[i]).Value = 5;
                ((TrackBar)tArrayM2C[i]).Value = 5;
                ((TrackBar)tArrayM3C[i]).Value = 5;
                ((Label)lArrayM1C[i]).Text = getGradeFromTrackbar(5);
                ((Label)lArrayM2C[i]).Text = getGradeFromTrackbar(5);
                ((Label)lArrayM3C[i]).Text = getGradeFromTrackbar(5);
                ((GroupBox)gArray[i]).Text = "Day " + (i + 1) + "  Fever:" + Math.Round(getGroupBoxValue(i), 2) + "%";
            }
        }

        /// <summary>
        /// Sets every day's combo row to 6 (S+) and refreshes each label and title.
        /// </summary>
        private void buttonPC_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 30; i++)
            {
                ((TrackBar)tArrayM1C[i]).Value = 6;
                ((TrackBar)tArrayM2C[i]).Value = 6;
                ((TrackBar)tArrayM3C[i]).Value = 6;
                ((Label)lArrayM1C[i]).Text = getGradeFromTrackbar(6);
                ((Label)lArrayM2C[i]).Text = getGradeFromTrackbar(6);
                ((Label)lArrayM3C[i]).Text = getGradeFromTrackbar(6);
                ((GroupBox)gArray[i]).Text = "Day " + (i + 1) + "  Fever:" + Math.Round(getGroupBoxValue(i), 2) + "%";
            }
        }

        /// <summary>
        /// Sets every day's score row to 5 (S) and refreshes each label and title.
        /// </summary>
        private void buttonS_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 30; i++)
            {
                ((TrackBar)tArrayM1S[i]).Value = 5;
                ((TrackBar)tArrayM2S[i]).Value = 5;
                ((TrackBar)tArrayM3S[i]).Value = 5;
                ((Label)lArrayM1S[i]).Text = getGradeFromTrackbar(5);
                ((Label)lArrayM2S[i]).Text = getGradeFromTrackbar(5);
                ((Label)lArrayM3S[i]).Text = getGradeFromTrackbar(5);
                ((GroupBox)gArray[i]).Text = "Day " + (i + 1) + "  Fever:" + Math.Round(getGroupBoxValue(i), 2) + "%";
            }
        }

        /// <summary>
        /// Sets every day's score row to 6 (S+) and refreshes each label and title.
        /// </summary>
        private void buttonSPlus_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 30; i++)
            {
                ((TrackBar)tArrayM1S[i]).Value = 6;
                ((TrackBar)tArrayM2S[i]).Value = 6;
                ((TrackBar)tArrayM3S[i]).Value = 6;
                ((Label)lArrayM1S[i]).Text = getGradeFromTrackbar(6);
                ((Label)lArrayM2S[i]).Text = getGradeFromTrackbar(6);
                ((Label)lArrayM3S[i]).Text = getGradeFromTrackbar(6);
                ((GroupBox)gArray[i]).Text = "Day " + (i + 1) + "  Fever:" + Math.Round(getGroupBoxValue(i), 2) + "%";
            }
        }

        /// <summary>
        /// Disposes the designer container when one exists; the controls built in initUI are owned
        /// through panel1 and are disposed with the form's control tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds only the fixed header: the save button, four preset buttons and a note. panel1
        /// fills the form and auto-scrolls, so the 15 rows of day boxes added later, reaching y =
        /// 72 + 14 * 83 = 1234, can be scrolled within the 450 px client area.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            button1 = new Button();
            buttonFC = new Button();
            buttonPC = new Button();
            buttonS = new Button();
            buttonSPlus = new Button();
            label1 = new Label();
            panel1.SuspendLayout();
            SuspendLayout();
            // panel1
            panel1.AutoScroll = true;
            panel1.Controls.Add(label1);
            panel1.Controls.Add(buttonSPlus);
            panel1.Controls.Add(buttonS);
            panel1.Controls.Add(buttonPC);
            panel1.Controls.Add(buttonFC);
            panel1.Controls.Add(button1);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(693, 450);
            panel1.TabIndex = 0;
            // button1
            button1.Location = new System.Drawing.Point(458, 3);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(223, 49);
            button1.TabIndex = 7;
            button1.Text = "保存并返回";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // buttonFC
            buttonFC.Location = new System.Drawing.Point(12, 3);
            buttonFC.Name = "buttonFC";
            buttonFC.Size = new System.Drawing.Size(217, 23);
            buttonFC.TabIndex = 8;
            buttonFC.Text = "所有歌曲连击设为S级";
            buttonFC.UseVisualStyleBackColor = true;
            buttonFC.Click += buttonFC_Click;
            // buttonPC
            buttonPC.Location = new System.Drawing.Point(235, 3);
            buttonPC.Name = "buttonPC";
            buttonPC.Size = new System.Drawing.Size(217, 23);
            buttonPC.TabIndex = 9;
            buttonPC.Text = "所有歌曲连击设为S+级";
            buttonPC.UseVisualStyleBackColor = true;
            buttonPC.Click += buttonPC_Click;
            // buttonS
            buttonS.Location = new System.Drawing.Point(12, 29);
            buttonS.Name = "buttonS";
            buttonS.Size = new System.Drawing.Size(217, 23);
            buttonS.TabIndex = 10;
            buttonS.Text = "所有歌曲得分设为S级";
            buttonS.UseVisualStyleBackColor = true;
            buttonS.Click += buttonS_Click;
            // buttonSPlus
            buttonSPlus.Location = new System.Drawing.Point(235, 29);
            buttonSPlus.Name = "buttonSPlus";
            buttonSPlus.Size = new System.Drawing.Size(217, 23);
            buttonSPlus.TabIndex = 11;
            buttonSPlus.Text = "所有歌曲得分设为S+级";
            buttonSPlus.UseVisualStyleBackColor = true;
            buttonSPlus.Click += buttonSPlus_Click;
            // label1
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 55);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(575, 12);
            label1.TabIndex = 12;
            label1.Text = "注：游戏中Fever值存在且计算时使用了小数，但显示时进行了取整。主程序中的计算结果仿照游戏中进行。";
            // FormFever
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(693, 450);
            Controls.Add(panel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormFever";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "设定Fever";
            FormClosing += FormFever_FormClosing;
            Load += FormFever_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
