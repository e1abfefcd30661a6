/*
 * Defines the menu node record and the shared session state for the ES client. ESNode holds one
 * menu entry, filled field by field or from an XML element whose first nine children give the
 * values in a fixed order. ESCommon keeps login and project settings in static fields shared
 * across the process. It builds the init request from loginresult and caches the service reply on
 * disk so offline mode can replay it. ESUserPasswordCheck checks a password against length,
 * whitespace, symbol, repetition and sequence rules.
 */
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace ES
{
	/// <summary>
	/// 节点信息
	/// </summary>
	public struct  ESNode
	{
		public string 	name;			//节点名称
		public string 	fathername;		//节点父名称
		public string 	desc;			//节点描述
		public string 	path;			//节点窗口名称
		public string 	resname;		//节点执行功能DLL的函数名
		public string	dllname;		//节点执行功能的DLL名
		public string	resdesc;		//节点执行功能函数描述
		public string	resabbrev;		//节点执行功能函数缩写
		public string	access;			//节点执行权限
		public ESNode(
			string    i_name,
			string    i_fathername,
			string    i_desc,
			string    i_path,
			string    i_res_name,
			string    i_dll_name,
			string    i_res_desc,
			string    i_res_abbrev,
			string    i_access)
		{
			name			=   i_name;
			fathername		=   i_fathername;
			desc			=	i_desc;
			path			=   i_path;
			resname			=   i_res_name;
            dllname			=   i_dll_name;
            resdesc			=   i_res_desc;
			resabbrev		=   i_res_abbrev;
			access		    =   i_access ;
		}

        /// <summary>
        /// xml格式转换成struct格式string
        /// </summary>
        /// <param name="xmlNode">node element</param>
        public ESNode(System.Xml.XmlNode xmlNode)
        {
            // Fields are read by child position, not by element name, so the XML must list its
            // nine children in exactly this order; a node with fewer children makes Item return
            // null and the InnerText access throw.
            this.name = xmlNode.ChildNodes.Item(0).InnerText;
            this.fathername = xmlNode.ChildNodes.Item(1).InnerText;
            this.desc = xmlNode.ChildNodes.Item(2).InnerText;
            this.path = xmlNode.ChildNodes.Item(3).InnerText;
            this.resname = xmlNode.ChildNodes.Item(4).InnerText;
            this.dllname = xmlNode.ChildNodes.Item(5).InnerText;
            this.resdesc = xmlNode.ChildNodes.Item(6).InnerText;
            this.resabbrev = xmlNode.ChildNodes.Item(7).InnerText;
            this.access = xmlNode.ChildNodes.Item(8).InnerText;
        }
	}

    public class ESCommon
    {
        /// <summary>
        /// These fields are static, so every ESCommon instance and every caller sees the same
        /// session values.
        /// </summary>
        public static string es_userid;
        public static string es_username;
        public static string es_key;
        public static string es_comment;
        public static string es_project_ename="";
        public static string es_project_cname="";
        public static string es_project_address="";
        public static bool   es_login=false;

        public ESCommon()
        {
        }

        /// <summary>
        /// 初始化ESClient
        /// </summary>
        /// <returns></returns>
        public string LoadInit()
        {
            string sendbuf=" ";
            string recbuf=" ";
            // Offline mode replays the reply saved by an earlier online call, so that file must
            // already exist in the working directory.
            if(es_offline) //脱机模式
            {
                //调用脱机处理函数,return responding string

                StreamReader sr=new StreamReader(".\\EPLoadInit.xml");
                recbuf=sr.ReadToEnd();
                sr.Close();
                return recbuf;
                
            }
            
            StringWriter  writer = new StringWriter();
            XmlTextWriter textwriter = new XmlTextWriter( writer );
            textwriter.Formatting = System.Xml.Formatting.Indented;
            // The request uses loginresult as the user id, so loginresult must be set before this
            // call.
            WriteQuote( textwriter, loginresult );
            sendbuf = writer.ToString();
            textwriter.Close();
            recbuf=EI.EITuxedo.CallService("esloadinit",sendbuf);

            // Overwrites the cached file with the latest reply in Unicode encoding, for the
            // offline branch to read back.
            StreamWriter sw=new StreamWriter(".\\EPLoadInit.xml",false,System.Text.Encoding.Unicode);
            sw.WriteLine(recbuf);
            sw.Close();

            return recbuf;

        }
        /// <summary>
        /// Produces a REQUEST element containing LOADINITRES, which holds a USERID element with the
        /// given id.
        /// </summary>
        private static void WriteQuote( XmlWriter writer , string id)
        {
            writer.WriteStartElement("REQUEST"); 

            writer.WriteStartElement("LOADINITRES");
            writer.WriteElementString( "USERID", id);

            writer.WriteEndElement();
            
            writer.WriteEndElement();
      
        }

        public static bool es_offline=false;
        public static int es_menumode=0;
        public static string loginresult="";
        /// <summary>
        /// 密码检查规则--小于6位、大于20位、包含空格、包含特殊字符、全部数字重复、全部数字并齐
        /// 若有错返回错误信息
        /// </summary>
        /// <param name="user_pass">用户密码原始字符串</param>
        /// <returns>成功 : SUCCESS 失败 : XXXXXXXXXXXXX </returns>
        public static string ESUserPasswordCheck(string user_pass)
        {
            string errString="";
            //小于6位
            if(user_pass.Length < 6)
            {
                errString="用户密码不能小于6位，请重新输入！";
                return errString;
            }
            //大于20位
            if(user_pass.Length > 20)
            {
                errString="用户密码太长，不能超过20位，请重新输入！";
                return errString;
            }
            //包含空格
            if(Regex.IsMatch(user_pass,@"\s"))
            {
                errString="用户密码中不能有空格，请重新输入！";
                return errString;
            }
            //包含特殊字符
            if(Regex.IsMatch(user_pass,@"\W"))
            {
                // In .NET, \W matches anything other than letters, digits and underscore, so
                // underscores pass this check.
                errString="用户密码中不能有特殊字符，请重新输入！";
                return errString;
            }
            //全部数字重复或并齐
            int ck0=0;
            int ck1=0;
            int reckn=0;
            int recks=0;
            // ck0 holds the last character that continued a run; a character that neither repeats
            // ck0 nor is one above it is skipped, and ck0 does not move.
            for(int i=0;i<user_pass.Length;i++)
            {
                if(i==0)
                {
                    ck0=user_pass[i];
                    continue;
                }
                ck1=user_pass[i];
                if(ck0==ck1)
                {
                    reckn++;
                    ck0=ck1;
                }
                if(ck1==ck0+1)
                {
                    recks++;
                    ck0=ck1;
                }
            }
            // For "aaaaaa", each of the five later characters equals ck0, so reckn is 5, which is
            // the length minus one.
            if(reckn==user_pass.Length-1)
            {
                errString="用户密码不能重复字符，请重新输入！";
                return errString;
            }
            // For "123456", each character is one above the last, so recks reaches 5; a mix such
            // as "112233" gives reckn 3 and recks 2, and it passes.
            if(recks==user_pass.Length-1)
            {
                errString="用户密码不能为连续字符，请重新输入！";
                return errString;
            }
            return "SUCCESS";
        }

    }
}
