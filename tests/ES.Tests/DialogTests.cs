/*
 * Drives the Fever and calculation-mode dialogs on a real MainForm and checks what they write back
 * into it or into its saved data. Each test calls TestFolder.Enter before building any form. The
 * helpers reach controls by name through ScreenTests.Find and press buttons with PerformClick, so
 * a renamed control fails with an IndexOutOfRangeException rather than an assertion.
 */
using System.Windows.Forms;
using Xunit;

namespace ES.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Returns the first song in MusicList with exactly this name, or null; a null makes the
        /// caller's property access throw, so a missing song fails as a NullReferenceException.
        /// </summary>
        static Music Song(MainForm main, string name)
        {
            foreach (Music music in main.MusicList)
            {
                if (music.MusicName == name)
                {
                    return music;
                }
            }
            return null;
        }

        static RadioButton Radio(Form form, string name)
        {
            return ScreenTests.Find<RadioButton>(form, name);
        }

        static void Click(Form form, string button)
        {
            ScreenTests.Find<Button>(form, button).PerformClick();
        }

        [Fact]
        public void FeverSaveWritesGradesAndFeverIntoMainForm()
        {
            TestFolder.Enter();
            MainForm main = new MainForm();
            FormFever fever = new FormFever(main);
            fever.Show();
            // buttonPC is pressed first, then button1, whose click is expected to store the
            // grades, flag the main form as needing a save and hide the dialog.
            Click(fever, "buttonPC");
            Click(fever, "button1");

            // Combo grades S+ (6), score grades left at S (5): 60 + (18 + 15 - 6) * 100 / 60.
            Assert.Equal(6, main.TourFever[29, 2]);
            Assert.Equal(5, main.TourFever[29, 3]);
            // Tracing the formula: 18 + 15 - 6 = 27, 27 * 100 / 60 = 45, and 60 + 45 = 105. The
            // third argument compares to nine decimal places.
            Assert.Equal(105, main.TourFeverCal[0], 9);
            Assert.True(main.needsave);
            Assert.False(fever.Visible);
        }

        [Fact]
        public void FeverGradesReadAsLetters()
        {
            TestFolder.Enter();
            FormFever fever = new FormFever(new MainForm());
            // Index 0 is expected to read like the top value 6, not like the bottom value 1.
            Assert.Equal("-", fever.getGradeFromTrackbar(1));
            Assert.Equal("A", fever.getGradeFromTrackbar(4));
            Assert.Equal("S+", fever.getGradeFromTrackbar(6));
            Assert.Equal("S+", fever.getGradeFromTrackbar(0));
        }

        [Fact]
        public void CalcModeSaveWritesUserDataThatTheNextStartReads()
        {
            TestFolder.Enter();
            MainForm main = new MainForm();
            FormCalcModeSelector selector = new FormCalcModeSelector(main);
            selector.Show();
            // The three buttons are pressed in this order on one selector. Only then is a second
            // MainForm built, so every assertion below reads what the new form loads, not the
            // songs the selector changed in main.
            Click(selector, "button2");
            Click(selector, "button4");
            Click(selector, "button3");

            MainForm again = new MainForm();
            Assert.False(Song(again, "晨曦").MultiCalcModeUseZimu);
            Assert.True(Song(again, "晨曦").CalcSP);
            Assert.True(Song(again, "晨曦（SP）").CalcSP);
            Assert.False(Song(again, "星河").CalcSP);
            // No data for the second calculation: the first stays chosen.
            Assert.True(Song(again, "残月").MultiCalcModeUseZimu);
            Assert.False(Song(again, "夜曲").MultiCalcModeUseZimu);
        }

        [Fact]
        public void CalcModeRowsFollowEachSongsData()
        {
            TestFolder.Enter();
            MainForm main = new MainForm();
            // Set on main before the selector is built, so the rows below start from these stored
            // choices.
            Song(main, "夜曲").MultiCalcModeUseZimu = true;
            Song(main, "残月").MultiCalcModeUseZimu = false;
            FormCalcModeSelector selector = new FormCalcModeSelector(main);
            selector.Show();

            // One group box per group and one for the chorus; the SP variant has no row of its own.
            Assert.Single(selector.Controls.Find("GroupBox合唱", true));
            Assert.Empty(selector.Controls.Find("RadioButton1晨曦（SP）", true));
            Assert.Single(selector.Controls.Find("CheckBox晨曦", true));
            Assert.Empty(selector.Controls.Find("CheckBox星河", true));

            // A song with no chart cannot use the first calculation, and one with no data for the
            // second cannot use that; the stored choice gives way to the option left.
            RadioButton empty = Radio(selector, "RadioButton1夜曲");
            Assert.False(empty.Enabled);
            Assert.Equal("使用字母的计算(本曲无数据)", empty.Text);
            // 夜曲 was stored with the first option and 残月 with the second, and each is expected to
            // end on the other option because its stored one is disabled.
            Assert.True(Radio(selector, "RadioButton2夜曲").Checked);
            RadioButton noLi = Radio(selector, "RadioButton2残月");
            Assert.False(noLi.Enabled);
            Assert.True(Radio(selector, "RadioButton1残月").Checked);
            Assert.EndsWith("(本曲缺部分数据)", Radio(selector, "RadioButton2星河").Text);
            Assert.EndsWith("(本曲为自动录铺)", Radio(selector, "RadioButton1星河").Text);
            selector.Close();
        }
    }
}
