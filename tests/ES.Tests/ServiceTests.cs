/*
 * Exercises the server-side services through EI.EITuxedo against a local test server: login reply
 * codes, a password change, adding and removing favourites, loading the menu online and then from
 * its offline cache, and the local password rules. Menu loads go through MenuOf, which sets the
 * static ESCommon flags that LoadInit reads. Because those flags are static and shared, every test
 * that changes es_offline puts it back, and the assembly runs its tests one at a time.
 */
using System.Xml;
using Xunit;

namespace ES.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// LoadXml throws on a reply that is not well-formed XML, so a malformed reply fails the
        /// test here rather than at a later assert.
        /// </summary>
        static XmlDocument Parse(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>
        /// The LOGIN element of the reply to REQUEST/LOGIN, as ESLogin and ESNewPass send it.
        /// </summary>
        internal static XmlNode Call(string service, string userid, string key)
        {
            string request = "<REQUEST><LOGIN><USERID>" + userid + "</USERID><KEYVALUE>" + key + "</KEYVALUE></LOGIN></REQUEST>";
            // Callers read the reply's fields by position in ChildNodes: index 0 holds the result
            // code ("0" on success), and index 4 holds what admin sees as its one enterprise and
            // multi sees as two joined by "|".
            return Parse(EI.EITuxedo.CallService(service, request)).GetElementsByTagName("LOGIN")[0];
        }

        /// <summary>
        /// LoadInit takes the user from the static loginresult, so it has to be set before the
        /// call.
        /// </summary>
        static string MenuOf(string userid)
        {
            // Forces the online path so that the menu comes from the server.
            ESCommon.es_offline = false;
            ESCommon.loginresult = userid;
            return new ESCommon().LoadInit();
        }

        [Fact]
        public void LoadInitReadsTheMenuOnlineThenFromItsCacheOffline()
        {
            TestFolder.Enter();
            TestServer.Start();
            string online = MenuOf("admin");

            // The checks cover the favourites folder (item 0), a favourite under it (item 1) and a
            // form entry with its path and access (item 9).
            XmlNodeList items = Parse(online).GetElementsByTagName("ITEM");
            ESNode first = new ESNode(items[0]);
            ESNode favorite = new ESNode(items[1]);
            ESNode fever = new ESNode(items[9]);
            Assert.Equal("MYFAVORITE", first.name);
            Assert.Equal("root", first.fathername);
            Assert.Equal("FOLDER", first.resname);
            Assert.Equal("MYFAVORITE", favorite.fathername);
            Assert.Equal("FormFever", favorite.resname);
            Assert.Equal("PM01", fever.name);
            Assert.Equal("P1", fever.path);
            Assert.Equal("FormFever", fever.resname);
            Assert.Equal("5", fever.access);
            Assert.Equal(15, items.Count);

            // Port 1 on loopback has no server, so any call that still went online would fail; the
            // offline load has to come from what the online load left behind.
            EI.EITuxedoAPI.tuxputenv("WSNADDR=//127.0.0.1:1");
            ESCommon.es_offline = true;
            try
            {
                // Only the offline result is trimmed, so trailing whitespace in the cached copy
                // does not count as a difference.
                Assert.Equal(online, new ESCommon().LoadInit().TrimEnd());
            }
            finally
            {
                // Restored even when the assert fails, so later tests do not start offline.
                ESCommon.es_offline = false;
            }
        }

        [Fact]
        public void LoginRepliesWithEachUsersCode()
        {
            TestServer.Start();
            XmlNode ok = Call("eslogin", "admin", "Abc135");
            Assert.Equal("0", ok.ChildNodes[0].InnerText);
            Assert.Equal("系统管理员", ok.ChildNodes[1].InnerText);
            Assert.Equal("示例企业", ok.ChildNodes[4].InnerText);
            Assert.Equal("示例企业|电厂", Call("eslogin", "multi", "Mul468").ChildNodes[4].InnerText);
            Assert.Equal("NO", Call("eslogin", "guest", "guest").ChildNodes[4].InnerText);
            // The key differs from admin's only in letter case and is refused with 2003.
            Assert.Equal("2003", Call("eslogin", "admin", "abc135").ChildNodes[0].InnerText);
            Assert.Equal("10004", Call("eslogin", "nobody", "Abc135").ChildNodes[0].InnerText);
            Assert.Equal("10005", Call("eslogin", "locked", "Lock357").ChildNodes[0].InnerText);
            Assert.Equal("20003", Call("eslogin", "olduser", "Old246").ChildNodes[0].InnerText);
            // An unknown service name gives null instead of throwing.
            Assert.Null(EI.EITuxedo.CallService("esnosuch", "<REQUEST />"));
        }

        [Fact]
        public void PasswordChangeIsKeptAndLiftsTheExpiry()
        {
            // Each Start serves its own copy of the seed data, so the changed password here does
            // not reach other tests.
            TestServer.Start();
            // Setting New579 succeeds, then logs in with it, and the old key Old246 is refused
            // with 2003.
            Assert.Equal("0", Call("eslogincheck", "olduser", "New579").ChildNodes[0].InnerText);
            Assert.Equal("0", Call("eslogin", "olduser", "New579").ChildNodes[0].InnerText);
            Assert.Equal("2003", Call("eslogin", "olduser", "Old246").ChildNodes[0].InnerText);
            Assert.Equal("10004", Call("eslogincheck", "nobody", "New579").ChildNodes[0].InnerText);
        }

        [Fact]
        public void FavouriteAddedOnceThenRemovedShowsInTheNextLoad()
        {
            TestFolder.Enter();
            TestServer.Start();
            EI.EIInfo info = new EI.EIInfo();
            info.SetColName(1, "userid");
            info.SetColName(2, "form_name");
            info.SetColVal(1, 1, "admin");
            info.SetColVal(1, 2, "FormCalcModeSelector");

            EI.EITuxedo.CallService("eslike_ins", info);
            // The same favourite is sent twice; admin's count goes from 15 to 16, so the second
            // insert adds nothing.
            EI.EITuxedo.CallService("eslike_ins", info);
            XmlNodeList items = Parse(MenuOf("admin")).GetElementsByTagName("ITEM");
            // The new favourite comes at index 2, under MYFAVORITE after the favourite that is
            // already there.
            ESNode added = new ESNode(items[2]);
            Assert.Equal("MYFAVORITE", added.fathername);
            Assert.Equal("FormCalcModeSelector", added.resname);
            Assert.Equal("歌曲计算模式选择", added.resdesc);
            Assert.Equal(16, items.Count);
            // guest's menu has 14 items here.
            Assert.Equal(14, Parse(MenuOf("guest")).GetElementsByTagName("ITEM").Count);

            EI.EITuxedo.CallService("eslike_del", info);
            // After the delete, admin is back at 15 items.
            Assert.Equal(15, Parse(MenuOf("admin")).GetElementsByTagName("ITEM").Count);
        }

        [Fact]
        public void PasswordRules()
        {
            Assert.Equal("SUCCESS", ESCommon.ESUserPasswordCheck("Abc135"));
            Assert.Equal("用户密码不能小于6位，请重新输入！", ESCommon.ESUserPasswordCheck("Ab135"));
            Assert.Equal("用户密码太长，不能超过20位，请重新输入！", ESCommon.ESUserPasswordCheck("Abc1357913579135791357"));
            Assert.Equal("用户密码中不能有空格，请重新输入！", ESCommon.ESUserPasswordCheck("Abc 135"));
            Assert.Equal("用户密码中不能有特殊字符，请重新输入！", ESCommon.ESUserPasswordCheck("Abc#135"));
            // Six equal characters are refused, yet "112233" passes, so repeated pairs are
            // allowed.
            Assert.Equal("用户密码不能重复字符，请重新输入！", ESCommon.ESUserPasswordCheck("777777"));
            Assert.Equal("用户密码不能为连续字符，请重新输入！", ESCommon.ESUserPasswordCheck("123456"));
            Assert.Equal("SUCCESS", ESCommon.ESUserPasswordCheck("112233"));
        }
    }
}
