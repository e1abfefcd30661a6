/*
 * Drives the client's login, new-password, account-choice, menu and project-config screens against
 * TestServer and checks the static state they leave in ESCommon, EF.EF_Args and the WSNADDR
 * environment variable. Tests clear es_login and common_parameter_10 first, so an assertion can
 * pass only if the call under test sets them. Windows that open inside a login are answered by
 * handlers registered through StartTests.WhenShown before the login call. Find, also used by
 * DialogTests, reaches controls by name.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ES.Tests
{
    public class ScreenTests
    {
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all nested controls and casts the first match. No match throws
            // IndexOutOfRangeException and a match of another type throws InvalidCastException;
            // either one fails the test.
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void LoginWithAValidUserLogsIn()
        {
            TestServer.Start();
            ESCommon.es_login = false;
            EF.EF_Args.common_parameter_10 = "";
            ESLogin login = new ESLogin();
            login.ESCheckUserPasswd("admin", "Abc135");

            Assert.True(ESCommon.es_login);
            Assert.Equal("admin", ESCommon.es_userid);
            Assert.Equal("admin", ESCommon.loginresult);
            Assert.Equal("系统管理员", ESCommon.es_username);
            // One account is taken without asking.
            Assert.Equal("示例企业", EF.EF_Args.common_parameter_10);
            // Cleared again so later tests start logged out.
            ESCommon.es_login = false;
        }

        [Fact]
        public void PasswordTypedOverAFailedLoginsSelectionReplacesIt()
        {
            ESLogin login = new ESLogin();
            TextBox shown = Find<TextBox>(login, "efTextBoxPassword");
            TextBox typed = Find<TextBox>(login, "efTextBoxPassword1");
            shown.Text = typed.Text = "";
            // The key handler is private, so it is fetched by reflection and called with the
            // visible box as sender.
            System.Reflection.MethodInfo press = typeof(ESLogin).GetMethod("efTextBoxPassword_KeyPress",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The backspace removes the 1 typed just before it, leaving wrongX in the hidden box.
            foreach (char key in "wrong1\bX")
            {
                press.Invoke(login, new object[] { shown, new KeyPressEventArgs(key) });
            }
            Assert.Equal("wrongX", typed.Text);

            // A failed login selects the whole password; control keys such as Ctrl+V add nothing.
            shown.SelectAll();
            foreach (char key in "Abc\u0016135")
            {
                press.Invoke(login, new object[] { shown, new KeyPressEventArgs(key) });
            }
            Assert.Equal("Abc135", typed.Text);
            // Six characters are kept and six asterisks shown; the Ctrl+V character counts in
            // neither.
            Assert.Equal("******", shown.Text);
        }

        /// <summary>
        /// Logs in and, on the ESNewPass window that opens, types a new password or leaves;
        /// returns the reason the window showed.
        /// </summary>
        static string LoginAskingNewPassword(ESLogin login, string userid, string key, string newKey)
        {
            string shown = null;
            // The handler must be registered before the login, because ESNewPass opens during
            // ESCheckUserPasswd. If it never opens, shown stays null and the caller's comparison
            // fails.
            StartTests.WhenShown<ESNewPass>(form =>
            {
                shown = Find<Label>(form, "label1").Text;
                if (newKey == null)
                {
                    Find<Button>(form, "efButtonExit").PerformClick();
                    return;
                }
                Find<EF.EFLabelText>(form, "efLabelTextPass1").EFEnterText = newKey;
                Find<EF.EFLabelText>(form, "efLabelTextPass2").EFEnterText = newKey;
                Find<Button>(form, "efButtonLogin").PerformClick();
            });
            ESCommon.es_login = false;
            login.ESCheckUserPasswd(userid, key);
            // Even when a new password is saved, this login call is expected to end without
            // es_login set.
            Assert.False(ESCommon.es_login);
            return shown;
        }

        [Fact]
        public void LoginAsksForANewPasswordWhereItMust()
        {
            TestServer.Start();
            ESCommon.es_userid = null;
            Assert.Equal("登陆的用户过期,强制修改密码", LoginAskingNewPassword(new ESLogin(), "olduser", "Old246", "New579"));
            // The shown ESServer answers eslogin with 0 only for a known, valid user whose
            // password matches and who is not marked expired, so this checks that the expiry was
            // cleared along with the new password.
            Assert.Equal("0", ServiceTests.Call("eslogin", "olduser", "New579").ChildNodes[0].InnerText);
            // guest is refused for a password equal to the user name and weak for 123456. Both
            // leave the window through efButtonExit.
            Assert.Equal("注意: 密码无效,密码和登陆的用户名相同,请修改密码!!!", LoginAskingNewPassword(new ESLogin(), "guest", "guest", null));
            Assert.Equal("登陆的用户,强制修改密码", LoginAskingNewPassword(new ESLogin(), "weak", "123456", null));

            // "修改密码" ticked: a good login changes the password first, and the tick is cleared.
            ESLogin login = new ESLogin();
            CheckBox change = Find<CheckBox>(login, "checkBox1");
            change.Checked = true;
            Assert.Equal("登陆的用户,强制修改密码", LoginAskingNewPassword(login, "admin", "Abc135", null));
            Assert.False(change.Checked);
        }

        [Fact]
        public void LoginWithSeveralAccountsAsksWhichOne()
        {
            TestServer.Start();
            ESCommon.es_login = false;
            EF.EF_Args.common_parameter_10 = "";
            // First pass: leaving the chooser through efButtonExit is expected to abort the login.
            StartTests.WhenShown<ESChoiceZT>(choice => Find<Button>(choice, "efButtonExit").PerformClick());
            new ESLogin().ESCheckUserPasswd("multi", "Mul468");
            Assert.False(ESCommon.es_login);

            object[] listed = null;
            StartTests.WhenShown<ESChoiceZT>(choice =>
            {
                ComboBox accounts = Find<ComboBox>(choice, "efComboBox1");
                listed = new System.Collections.ArrayList(accounts.Items).ToArray();
                // Index 1 picks the second listed account, which must become common_parameter_10.
                accounts.SelectedIndex = 1;
                Find<Button>(choice, "efButtonOK").PerformClick();
            });
            new ESLogin().ESCheckUserPasswd("multi", "Mul468");
            // The shown ESServer sends a user's accounts joined by '|', and the chooser is
            // expected to list them one per item in that order.
            Assert.Equal(new object[] { "示例企业", "电厂" }, listed);
            Assert.True(ESCommon.es_login);
            Assert.Equal("电厂", EF.EF_Args.common_parameter_10);
            ESCommon.es_login = false;
        }

        [Fact]
        public void NewPasswordIsStoredOnTheServer()
        {
            TestServer.Start();
            // Only es_userid names the user here; the check below logs in as olduser with the new
            // password.
            ESCommon.es_userid = "olduser";
            ESNewPass form = new ESNewPass();
            form.Show();
            Find<EF.EFLabelText>(form, "efLabelTextPass1").EFEnterText = "New579";
            Find<EF.EFLabelText>(form, "efLabelTextPass2").EFEnterText = "New579";
            Find<Button>(form, "efButtonLogin").PerformClick();

            // The OK button is expected to hide the form and keep the new password in
            // ESCommon.es_key.
            Assert.False(form.Visible);
            Assert.Equal("New579", ESCommon.es_key);
            Assert.Equal("0", ServiceTests.Call("eslogin", "olduser", "New579").ChildNodes[0].InnerText);
        }

        [Fact]
        public void FrontShowBuildsTreeMenuAndListFromTheMenu()
        {
            TestFolder.Enter();
            TestServer.Start();
            ESCommon.es_offline = false;
            ESCommon.loginresult = "admin";
            Form host = new Form();
            ESFrontShow front = new ESFrontShow();
            // The control sits on a host Form that is shown, and the asserts read what it built
            // from the server's menu reply.
            host.Controls.Add(front);
            host.Show();

            TreeView tree = Find<TreeView>(front, "TreeMain");
            Assert.Equal(4, tree.Nodes.Count);
            // The shown ESServer's esloadinit reply puts the MYFAVORITE folder, described as 我的收藏,
            // ahead of the menu items. Each favourite takes its description from the menu item
            // with the same RESNAME.
            Assert.Equal("我的收藏", tree.SelectedNode.Text);
            Assert.Equal("设定Fever", tree.Nodes[0].Nodes[0].Text);
            Assert.Equal("修改密码", tree.Nodes[1].Nodes[0].Nodes[0].Text);
            // Access codes other than 5 are greyed.
            Assert.Equal(System.Drawing.Color.Gray, tree.Nodes[3].ForeColor);
            Assert.Equal(System.Drawing.Color.Gray, tree.Nodes[1].Nodes[0].Nodes[1].ForeColor);

            C1.Win.C1Command.C1MainMenu menu = Find<C1.Win.C1Command.C1MainMenu>(front, "c1MainMenuALL");
            Assert.Equal(4, menu.CommandLinks.Count);
            C1.Win.C1Command.C1CommandMenu system = (C1.Win.C1Command.C1CommandMenu)menu.CommandLinks[1].Command;
            C1.Win.C1Command.C1CommandMenu users = (C1.Win.C1Command.C1CommandMenu)system.CommandLinks[0].Command;
            Assert.Equal("系统管理", system.Text);
            // Command text is expected as the description followed by ESNewPass. The disabled
            // second command matches the greyed node at the same place in the tree.
            Assert.Equal("修改密码ESNewPass", users.CommandLinks[0].Command.Text);
            Assert.True(users.CommandLinks[0].Command.Enabled);
            Assert.False(users.CommandLinks[1].Command.Enabled);

            ListView list = Find<ListView>(front, "ListSub");
            // The list shows the children of the selected node: one favourite at first, three
            // after the third root node is selected.
            Assert.Single(list.Items);
            Assert.Equal("设定Fever", list.Items[0].Text);

            tree.SelectedNode = tree.Nodes[2];
            Assert.Equal(3, list.Items.Count);
            Assert.Equal("计划报表", list.Items[2].Text);
            host.Close();
        }

        [Fact]
        public void ConfigPicksTheEnvironmentNineProjectOrTheNamedOne()
        {
            string work = TestFolder.Enter();
            // The config goes one level above the work folder, where ReadConfigXml is expected to
            // find it.
            File.WriteAllText(Path.Combine(work, "..", "EPConfig.xml"),
                "<Projects DEFAULTID=\"PRJB\">" +
                "<Project PID=\"PRJA\" CNAME=\"项目A\" ADDRESS=\"//127.0.0.1:7101\" ENVIRONMENT=\"1\" />" +
                "<Project PID=\"PRJB\" CNAME=\"项目B\" ADDRESS=\"//127.0.0.1:7102\" ENVIRONMENT=\"9\" />" +
                "<Project PID=\"PRJC\" CNAME=\"项目C\" ADDRESS=\"//127.0.0.1:7103\" ENVIRONMENT=\"x\" />" +
                "</Projects>");
            ESGetXml.ReadConfigXml();
            Assert.Equal(3, ESGetXml.project_count);
            Assert.Equal("项目A", ESGetXml.sp_info[0].cname);
            // A non-numeric ENVIRONMENT such as x is expected to read as 0.
            Assert.Equal(0, ESGetXml.sp_info[2].environment_id);

            ESGetXml.ChangeWSANDDR("", "");
            // With both arguments empty, PRJB is chosen. It is both the DEFAULTID and the only
            // ENVIRONMENT 9 project, so this line does not tell those two rules apart.
            Assert.Equal("//127.0.0.1:7102", System.Environment.GetEnvironmentVariable("WSNADDR"));
            Assert.Equal("//127.0.0.1:7102", EF.EF_Args.epWsnAddress);

            // The target id is expected to match regardless of case: prja selects PRJA.
            ESGetXml.ChangeWSANDDR("", "prja");
            Assert.Equal("//127.0.0.1:7101", System.Environment.GetEnvironmentVariable("WSNADDR"));

            // An unknown source or target leaves the address as it was.
            ESGetXml.ChangeWSANDDR("NOSUCH", "");
            ESGetXml.ChangeWSANDDR("", "NOSUCH");
            Assert.Equal("//127.0.0.1:7101", System.Environment.GetEnvironmentVariable("WSNADDR"));
        }
    }
}
