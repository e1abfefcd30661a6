/*
 * Builds a window where the user picks, for each song, which of two score calculations to use and
 * whether its SP variant is calculated too, then writes those picks back into the Music objects in
 * mainForm.MusicList. When the form is first shown, initUI adds one group box per entry in
 * mainForm.IdolGroupList plus one extra box, and each box gets one row per matching non-SP song.
 * Each row's two radio buttons are appended to RadioButtonGroup1 and RadioButtonGroup2 in the same
 * pass, so index i in both lists is the same song, and every handler relies on that pairing. Song
 * names travel in control names, which the save button strips back out to find the songs, set
 * MultiCalcModeUseZimu and CalcSP, and call SaveUserData before closing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ES
{
    public class FormCalcModeSelector : Form
    {
        /// <summary>
        /// SP checkboxes in creation order, one per song that has an SP variant; the save handler
        /// and the enable/disable-all buttons walk this list.
        /// </summary>
        private ArrayList CheckButtonGroup = new ArrayList();
        private IContainer components = null;
        /// <summary>
        /// Group boxes in the order added; the last entry decides where the next box starts.
        /// </summary>
        private ArrayList GroupPanel = new ArrayList();
        /// <summary>
        /// Supplies MusicList and IdolGroupList, and receives SaveUserData when the user saves.
        /// </summary>
        private MainForm mainForm;
        private Panel panel1;
        private Button button1;
        private Button button3;
        private Button button2;
        private Button button5;
        private Button button4;
        /// <summary>
        /// First-choice radio button of each row. It always has the same length and order as
        /// RadioButtonGroup2, because both are appended in the same loop pass.
        /// </summary>
        private ArrayList RadioButtonGroup1 = new ArrayList();
        private ArrayList RadioButtonGroup2 = new ArrayList();

        /// <summary>
        /// InitializeComponent builds only the fixed button row; no song rows exist until the Shown
        /// event runs initUI.
        /// </summary>
        public FormCalcModeSelector(MainForm mainForm)
        {
            this.InitializeComponent();
            this.mainForm = mainForm;
        }

        /// <summary>
        /// Stacks one group box per call below the previous one. It lists that group's non-SP songs
        /// as rows 27 pixels apart.
        /// </summary>
        public void AddGroupPanel(IdolGroup group)
        {
            GroupBox box = new GroupBox();
            box.Name = "GroupBox" + group.GroupName;
            box.Text = group.GroupName;
            box.Parent = this.panel1;
            int rowCount = 0;
            // The first box starts 41 pixels down, leaving room for the button row at the top of panel1.
            if (this.GroupPanel.Count == 0)
            {
                // 12 (top of the button row) + 23 (its height) + 6 (gap) gives 41.
                box.Location = new Point(12, 41);
            }
            else
            {
                // Places the box 6 pixels below the previous box. Example: a previous box at Y 41
                // with height 110 puts this one at 41 + 110 + 6 = 157.
                box.Location = new Point(12, ((GroupBox)this.GroupPanel[this.GroupPanel.Count - 1]).Location.Y + ((GroupBox)this.GroupPanel[this.GroupPanel.Count - 1]).Height + 6);
            }
            // Leaves a 12-pixel margin on each side; at panel1's designer width of 1090 the box is
            // 1066 wide.
            box.Width = this.panel1.Width - 24;
            Panel panel = new Panel();
            panel.Parent = box;
            panel.Dock = DockStyle.Fill;
            panel.AutoScroll = true;
            for (int i = 0; i < this.mainForm.MusicList.Count; i++)
            {
                Music music = (Music)this.mainForm.MusicList[i];
                // Songs are matched on Group1 only; "（SP）" variants get no row of their own and
                // are handled through the base song's checkbox.
                if ((music.Group1 == group.GroupName) && !music.MusicName.Contains("（SP）"))
                {
                    // Each row gets its own panel because WinForms radio buttons in one container
                    // form one exclusive set; this keeps a song's two choices exclusive without
                    // linking them to other rows.
                    Panel panel2 = new Panel();
                    panel2.Parent = panel;
                    panel2.Height = 24;
                    panel2.Width = 950;
                    panel2.Location = new Point(3, rowCount * 27 + 3);
                    Label label = new Label();
                    label.Text = music.MusicName;
                    label.AutoSize = true;
                    label.Parent = panel2;
                    label.Location = new Point(10, 5);
                    RadioButton button = new RadioButton();
                    button.Text = "使用字母的计算";
                    if (music.isMusicDetailAutoDetect)
                    {
                        button.Text += "(本曲为自动录铺)";
                    }
                    // An empty MusicDetail replaces the whole text, dropping any suffix added just
                    // above, and disables this choice.
                    if (music.MusicDetail == "")
                    {
                        button.Text = "使用字母的计算(本曲无数据)";
                        button.Enabled = false;
                    }
                    // The name prefix lets button3_Click recover the song name by deleting
                    // "RadioButton1".
                    button.Name = "RadioButton1" + music.MusicName;
                    button.Parent = panel2;
                    button.Location = new Point(250, 3);
                    button.AutoSize = true;
                    this.RadioButtonGroup1.Add(button);
                    RadioButton button2 = new RadioButton();
                    button2.Text = "使用小桃的计算";
                    // LiMusicDetailStatus 0 disables the second choice and 1 only labels it; any
                    // other value leaves it plain and enabled.
                    if (music.LiMusicDetailStatus == 0)
                    {
                        button2.Text += "(本曲无数据)";
                        button2.Enabled = false;
                    }
                    if (music.LiMusicDetailStatus == 1)
                    {
                        button2.Text += "(本曲缺部分数据)";
                    }
                    button2.Name = "RadioButton2" + music.MusicName;
                    button2.Parent = panel2;
                    button2.Location = new Point(550, 3);
                    button2.AutoSize = true;
                    this.RadioButtonGroup2.Add(button2);
                    // The start state follows MultiCalcModeUseZimu and falls back to the other
                    // button when the preferred one is disabled. If both are disabled the fallback
                    // is still checked, so every row starts with exactly one checked button.
                    if (music.MultiCalcModeUseZimu)
                    {
                        if (button.Enabled)
                        {
                            button.Checked = true;
                        }
                        else
                        {
                            button2.Checked = true;
                        }
                    }
                    else if (button2.Enabled)
                    {
                        button2.Checked = true;
                    }
                    else
                    {
                        button.Checked = true;
                    }
                    bool hasSP = false;
                    for (int j = 0; j < this.mainForm.MusicList.Count; j++)
                    {
                        // A song has an SP variant if a listed name is this name followed by "（SP）".
                        if (((Music)this.mainForm.MusicList[j]).MusicName == music.MusicName + "（SP）")
                        {
                            hasSP = true;
                            break;
                        }
                    }
                    // The checkbox is created only for songs with an SP variant, so
                    // CheckButtonGroup can be shorter than the radio lists and its indexes do not
                    // line up with theirs.
                    if (hasSP)
                    {
                        CheckBox spCheckBox = new CheckBox();
                        spCheckBox.Text = "本曲计算时，同时计算SP难度";
                        // The "CheckBox" prefix is stripped again in button3_Click to find the
                        // song.
                        spCheckBox.Name = "CheckBox" + music.MusicName;
                        spCheckBox.Parent = panel2;
                        spCheckBox.Location = new Point(800, 3);
                        spCheckBox.AutoSize = true;
                        this.CheckButtonGroup.Add(spCheckBox);
                        if (music.CalcSP)
                        {
                            spCheckBox.Checked = true;
                        }
                    }
                    rowCount++;
                }
            }
            // Rows × 27, plus 3 top padding, 20 for the caption and 6 at the bottom. Example: 3
            // rows give 81 + 29 = 110, and a group with no songs still gets 29.
            box.Height = rowCount * 27 + 3 + 20 + 6;
            this.GroupPanel.Add(box);
        }

        /// <summary>
        /// Prefers the first calculation in every row, falling back to the second; a row with both
        /// choices disabled keeps its current check. Only the controls change until the save button
        /// runs.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.RadioButtonGroup1.Count; i++)
            {
                RadioButton button = (RadioButton)this.RadioButtonGroup1[i];
                RadioButton button2 = (RadioButton)this.RadioButtonGroup2[i];
                if (button.Enabled)
                {
                    button.Checked = true;
                }
                else if (button2.Enabled)
                {
                    button2.Checked = true;
                }
            }
        }

        /// <summary>
        /// Mirror of button1_Click with the second calculation preferred.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.RadioButtonGroup2.Count; i++)
            {
                RadioButton button = (RadioButton)this.RadioButtonGroup1[i];
                RadioButton button2 = (RadioButton)this.RadioButtonGroup2[i];
                if (button2.Enabled)
                {
                    button2.Checked = true;
                }
                else if (button.Enabled)
                {
                    button.Checked = true;
                }
            }
        }

        /// <summary>
        /// Saves and closes. A row where neither button is checked leaves MultiCalcModeUseZimu
        /// unchanged, and a name missing from MusicList shows a message while the loop goes on with
        /// the remaining rows.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.RadioButtonGroup2.Count; i++)
            {
                RadioButton radioButton1 = (RadioButton)this.RadioButtonGroup1[i];
                RadioButton radioButton2 = (RadioButton)this.RadioButtonGroup2[i];
                // Recovers the song name from the control name set in AddGroupPanel.
                string musicName = radioButton1.Name.Replace("RadioButton1", "");
                bool found = false;
                for (int j = 0; j < this.mainForm.MusicList.Count; j++)
                {
                    Music music = (Music)this.mainForm.MusicList[j];
                    if (music.MusicName == musicName)
                    {
                        if (radioButton1.Checked)
                        {
                            music.MultiCalcModeUseZimu = true;
                        }
                        else if (radioButton2.Checked)
                        {
                            music.MultiCalcModeUseZimu = false;
                        }
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    MessageBox.Show("找不到歌曲：" + musicName, "错误", MessageBoxButtons.OK);
                }
            }
            for (int i = 0; i < this.CheckButtonGroup.Count; i++)
            {
                CheckBox box = (CheckBox)this.CheckButtonGroup[i];
                string musicName = box.Name.Replace("CheckBox", "");
                for (int k = 0; k < this.mainForm.MusicList.Count; k++)
                {
                    Music music = (Music)this.mainForm.MusicList[k];
                    // The base song and its "（SP）" variant get the same CalcSP.
                    if (music.MusicName == musicName || music.MusicName == musicName + "（SP）")
                    {
                        if (box.Checked)
                        {
                            music.CalcSP = true;
                        }
                        else
                        {
                            music.CalcSP = false;
                        }
                    }
                }
            }
            // Runs after both loops so the saved data includes every mode and SP change.
            this.mainForm.SaveUserData();
            this.Close();
        }

        /// <summary>
        /// Checks every SP checkbox; the songs are changed only when the save button runs.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.CheckButtonGroup.Count; i++)
            {
                ((CheckBox)this.CheckButtonGroup[i]).Checked = true;
            }
        }

        /// <summary>
        /// Clears every SP checkbox, again only in the form until saved.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.CheckButtonGroup.Count; i++)
            {
                ((CheckBox)this.CheckButtonGroup[i]).Checked = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void FormCalcModeSelector_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rows are built on Shown, not in the constructor, so mainForm's lists are read when the
        /// window opens. Calling this twice would add duplicate group boxes.
        /// </summary>
        private void FormCalcModeSelector_Shown(object sender, EventArgs e)
        {
            this.initUI();
        }

        /// <summary>
        /// Lays out five buttons in one row at Y 12 inside panel1, which fills the form; the song
        /// boxes are added to panel1 later and start below this row.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.button3 = new Button();
            this.button2 = new Button();
            this.button1 = new Button();
            this.button4 = new Button();
            this.button5 = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.button5);
            this.panel1.Controls.Add(this.button4);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(1090, 608);
            this.panel1.TabIndex = 0;
            this.button3.Location = new Point(628, 12);
            this.button3.Name = "button3";
            this.button3.Size = new Size(100, 23);
            this.button3.TabIndex = 3;
            this.button3.Text = "保存并返回";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            this.button2.Location = new Point(163, 12);
            this.button2.Name = "button2";
            this.button2.Size = new Size(145, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "优先使用小桃的计算";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            this.button1.Location = new Point(12, 12);
            this.button1.Name = "button1";
            this.button1.Size = new Size(145, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "优先使用字母的计算";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button4.Location = new Point(361, 12);
            this.button4.Name = "button4";
            this.button4.Size = new Size(113, 23);
            this.button4.TabIndex = 4;
            this.button4.Text = "启用所有SP难度";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            this.button5.Location = new Point(480, 12);
            this.button5.Name = "button5";
            this.button5.Size = new Size(113, 23);
            this.button5.TabIndex = 5;
            this.button5.Text = "禁用所有SP难度";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1090, 608);
            this.Controls.Add(this.panel1);
            this.Name = "FormCalcModeSelector";
            this.Text = "歌曲计算模式选择";
            this.Load += new EventHandler(this.FormCalcModeSelector_Load);
            this.Shown += new EventHandler(this.FormCalcModeSelector_Shown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Adds group boxes in IdolGroupList order, then one extra box for songs whose Group1 is
        /// "合唱", so that box always comes last.
        /// </summary>
        public void initUI()
        {
            for (int i = 0; i < this.mainForm.IdolGroupList.Count; i++)
            {
                IdolGroup group = (IdolGroup)this.mainForm.IdolGroupList[i];
                this.AddGroupPanel(group);
            }
            // Only GroupName is set, since AddGroupPanel reads nothing else from the group.
            IdolGroup group2 = new IdolGroup();
            group2.GroupName = "合唱";
            this.AddGroupPanel(group2);
        }
    }
}
