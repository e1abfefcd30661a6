/*
 * Drives the main window end to end, as a user would. Each test starts a server, writes
 * EPConfig.xml with its port, resets the static ESCommon flags and creates MainForm. Showing the
 * main window and clicking some items open modal windows whose message loops block the call. So
 * before each such call, WhenShown sets a timer to act on the window (log in, click, close), and
 * the asserts run once the call returns. Private handlers and fields are reached through
 * reflection.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ES.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Acts on the first shown form of type T once the message loop (a modal dialog's, here)
        /// runs. Checks are made after the loop returns, not in here.
        /// </summary>
        internal static void WhenShown<T>(Action<T> act) where T : Form
        {
            // This timer ticks on the UI thread through whatever message loop is pumping, so it
            // still fires while a modal window's loop holds the caller. It polls every 50 ms until
            // a visible form of type T is open.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is T && form.Visible)
                    {
                        // Stopped before act runs, so act runs only once even if it opens another
                        // modal window. If no such form ever appears, the timer keeps polling.
                        timer.Stop();
                        act((T)form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        static void Invoke(object target, string method, params object[] args)
        {
            // Finds a non-public instance method by name so that a test can call a private event
            // handler directly.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return ScreenTests.Find<T>(parent, name);
        }

        /// <summary>
        /// Starts the program's main window with the server stand-in behind EPConfig.xml and logs
        /// in as admin on the login window it shows.
        /// </summary>
        static MainForm StartAsAdmin()
        {
            TestFolder.Enter();
            TestFolder.WriteConfig(TestServer.Start());
            // WSNADDR is emptied so that the program has to take the address from EPConfig.xml;
            // the first start test checks that it was set again.
            EI.EITuxedoAPI.tuxputenv("WSNADDR=");
            ESCommon.es_login = false;
            ESCommon.es_offline = false;
            MainForm main = new MainForm();
            // Scheduled before Show because Show blocks in the login window's loop until the login
            // has run.
            WhenShown<ESLogin>(login => login.ESCheckUserPasswd("admin", "Abc135"));
            main.Show();
            return main;
        }

        [Fact]
        public void StartPicksTheServerLogsInAndShowsTheMenu()
        {
            MainForm main = StartAsAdmin();
            int port = Convert.ToInt32(Environment.GetEnvironmentVariable("WSNADDR").Substring(12));

            Assert.Equal("//127.0.0.1:" + port, Environment.GetEnvironmentVariable("WSNADDR"));
            Assert.Equal("ESTEST", ESCommon.es_project_ename);
            Assert.Equal("测试系统", ESCommon.es_project_cname);
            Assert.Equal("//127.0.0.1:" + port, ESCommon.es_project_address);
            Assert.Equal("ESTEST", EF.EF_Args.epEname);
            Assert.True(ESCommon.es_login);
            // TreeMain holds 4 top-level nodes after the admin login.
            Assert.Equal(4, Find<TreeView>(main, "TreeMain").Nodes.Count);
            Assert.True(main.Visible);
            main.Close();
        }

        [Fact]
        public void ClosingSavesUnsavedFeverForTheNextStart()
        {
            MainForm main = StartAsAdmin();
            // Compared to 9 decimal places.
            Assert.Equal(100, main.TourFeverCal[0], 9);
            main.TourFever[3, 0] = 1;
            // needsave marks the change as unsaved, which makes the close save it.
            main.needsave = true;
            main.Close();

            MainForm again = new MainForm();
            Assert.Equal(1, again.TourFever[3, 0]);
            // The new window reads the saved table, and the derived value at index 3 is 60 + 20 ×
            // 100 / 60 = 93.333333333.
            Assert.Equal(60 + 20 * 100.0 / 60, again.TourFeverCal[3], 9);
        }

        [Fact]
        public void ExitAtTheLoginEndsTheProgram()
        {
            TestFolder.Enter();
            TestFolder.WriteConfig(TestServer.Start());
            ESCommon.es_login = false;
            MainForm main = new MainForm();
            // Calls the login window's private exit handler rather than logging in.
            WhenShown<ESLogin>(login => Invoke(login, "efButtonExit_Click", login, EventArgs.Empty));
            main.Show();

            Assert.False(ESCommon.es_login);
            // The main window is disposed and es_login stays false.
            Assert.True(main.IsDisposed);
        }

        [Fact]
        public void MenuOpensFeverWithTheMainForm()
        {
            MainForm main = StartAsAdmin();
            // The C1 menu hosts a MenuStrip as its first child control. The Fever item is the
            // first entry under the third top-level menu.
            MenuStrip bar = (MenuStrip)Find<C1.Win.C1Command.C1MainMenu>(main, "c1MainMenuALL").Controls[0];
            ToolStripMenuItem fever = (ToolStripMenuItem)((ToolStripMenuItem)bar.Items[2]).DropDownItems[0];
            MainForm owner = null;
            WhenShown<FormFever>(form =>
            {
                owner = form.mainForm;
                Find<Button>(form, "buttonPC").PerformClick();
                Find<Button>(form, "button1").PerformClick();
            });
            // Returns after the Fever window closes. By then the button clicks have set
            // TourFever[0, 0] on the main window and marked it unsaved.
            fever.PerformClick();

            Assert.Same(main, owner);
            Assert.Equal(6, main.TourFever[0, 0]);
            Assert.True(main.needsave);
            main.Close();
        }

        [Fact]
        public void ToolbarButtonsReloadListAFolderAndOpenAForm()
        {
            MainForm main = StartAsAdmin();
            // The C1 toolbar likewise hosts a ToolStrip as its first child control. It has 12
            // items, and item 4 opens FormCalcModeSelector.
            ToolStrip bar = (ToolStrip)Find<C1.Win.C1Command.C1ToolBar>(main, "c1ToolBarMain").Controls[0];
            ListView list = Find<ListView>(main, "ListSub");
            TreeView tree = Find<TreeView>(main, "TreeMain");
            Assert.Equal(12, bar.Items.Count);
            Assert.Equal("帮助", bar.Items[0].Text);
            Assert.Equal("歌曲计算模式选择FormCalcModeSelector", bar.Items[4].Text);
            Assert.Equal("未定义", bar.Items[11].Text);

            // Item 2 fills ListSub with 3 entries.
            bar.Items[2].PerformClick();
            Assert.Equal(3, list.Items.Count);
            Assert.Equal("计划报表", list.Items[2].Text);

            tree.SelectedNode = tree.Nodes[2];
            // With the third root node selected, item 1 reloads the tree, keeping 4 roots, and
            // leaves the selection on the favourites node.
            bar.Items[1].PerformClick();
            Assert.Equal(4, tree.Nodes.Count);
            Assert.Equal("我的收藏", tree.SelectedNode.Text);

            MainForm owner = null;
            WhenShown<FormCalcModeSelector>(form =>
            {
                // The window's owner is kept in a private field, so it is read by reflection.
                owner = (MainForm)typeof(FormCalcModeSelector).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                form.Close();
            });
            bar.Items[4].PerformClick();
            Assert.Same(main, owner);
            main.Close();
        }

        [Fact]
        public void ShortcutBoxListsAFolderByPathAndOpensAFormByName()
        {
            MainForm main = StartAsAdmin();
            ESFrontShow front = Find<ESFrontShow>(main, "esFrontShow1");
            EF.EFLabelText shortcut = Find<EF.EFLabelText>(main, "efLT_short_cut");
            ListView list = Find<ListView>(main, "ListSub");

            shortcut.EFEnterText = "A1";
            // Enter on the shortcut box with the path "A1" lists that folder's 2 entries.
            Invoke(front, "efLT_short_cut_DoEnterPress", shortcut, EventArgs.Empty);
            Assert.Equal(2, list.Items.Count);
            Assert.Equal("修改密码", list.Items[0].Text);

            bool opened = false;
            WhenShown<FormCalcModeSelector>(form =>
            {
                opened = true;
                Find<Button>(form, "button3").PerformClick();
            });
            // The form name is typed in upper case and still opens FormCalcModeSelector. Clicking
            // button3 on it makes UserData.xml appear in the working folder.
            shortcut.EFEnterText = "FORMCALCMODESELECTOR";
            Invoke(front, "efLT_short_cut_DoEnterPress", shortcut, EventArgs.Empty);
            Assert.True(opened);
            Assert.True(System.IO.File.Exists("UserData.xml"));
            main.Close();
        }

        [Fact]
        public void OfflineLoginShowsTheMenuOfTheLastOnlineLoad()
        {
            // One online start and close first, so there is a menu for the offline start to show.
            StartAsAdmin().Close();
            // Port 1 has no server, so the new start cannot go online.
            TestFolder.WriteConfig(1);
            ESCommon.es_login = false;
            MainForm main = new MainForm();
            // Double-clicking the project name on the login window turns es_offline on, and the
            // tree then shows the menu of the last online load.
            WhenShown<ESLogin>(login => Invoke(login, "efLabel_project_cname_DoubleClick", login, EventArgs.Empty));
            try
            {
                main.Show();
                Assert.True(ESCommon.es_offline);
                TreeView tree = Find<TreeView>(main, "TreeMain");
                Assert.Equal(4, tree.Nodes.Count);
                Assert.Equal("设定Fever", tree.Nodes[0].Nodes[0].Text);
            }
            finally
            {
                // Restored even if an assert fails, so the next test starts online.
                ESCommon.es_offline = false;
                main.Close();
            }
        }
    }
}
