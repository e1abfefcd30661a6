/*
 * Loads project entries from an EPConfig.xml file into a shared static table and switches the
 * active server address between them. ReadConfigXml fills sp_info and project_count. It must run
 * before GetProject or ChangeWSANDDR, which otherwise see a count of zero and find nothing.
 * GetProject searches the loaded rows by name or by environment flag 9. ChangeWSANDDR uses it to
 * pick a target row, whose wsn_address is written to EF.EF_Args.epWsnAddress and passed to
 * tuxputenv as a WSNADDR setting. Read and lookup errors are printed to the console instead of
 * being thrown.
 */
using System;
using System.Xml;


namespace ES
{
    /// <summary>
    /// One row of the project table. ReadConfigXml fills rows field by field from Project
    /// attributes, so a field whose attribute is absent keeps its previous value, which is null on
    /// the first load.
    /// </summary>
    public struct ESProjectConfig
    {
        //员工系统名称
        public string ename;
        //员工系统中文名称
        public string cname;
        //从交易中心服务器IP、为IP1相同
        public string wsn_address;
        //系统服务器IP
        public string wsn_address_1;
        //备用服务器IP
        public string wsn_address_2;
        //系统主机IP
        public string wsn_address_3;
        //备用主机IP
        public string wsn_address_4;

        //下载网址
        public string download_address;
        //环境标志
        public int environment_id;

        public ESProjectConfig(string ename_str, string cname_str,
            string wsn_address_str,
            string wsn_address_1_str,
            string wsn_address_2_str,
            string wsn_address_3_str,
            string wsn_address_4_str,
            string download_address_str,
            int env_id)
        {
            ename = ename_str;
            cname = cname_str;
            wsn_address = wsn_address_str;
            wsn_address_1=wsn_address_1_str;
            //增加备用地址赋值
            wsn_address_2 = wsn_address_2_str;
            wsn_address_3=wsn_address_3_str;
            wsn_address_4 = wsn_address_4_str;
            download_address=download_address_str;
            environment_id = env_id;
        }
    }

	/// <summary>
	/// ESGetXml 的摘要说明
	/// </summary>
    public class ESGetXml
	{
        //系统信息内容结构
        public static ESProjectConfig[] sp_info = new ESProjectConfig[100];
        //系统个数
        public static int project_count = 0;

        //构造函数
        public ESGetXml()
		{
		}
        /// <summary>
        /// 读取配置文件EPConfig.xml
        /// </summary>
        /// <returns></returns>
        ///
        public static int ReadConfigXml()   //获取xml中的数据
        {
            #region xml解析
            // i indexes the next free row and becomes project_count. Writing to a 101st row throws
            // IndexOutOfRangeException, which the outer catch prints and which stops the read.
            int i = 0;
            XmlTextReader text = null;
            string default_project_name = " ";
            try
            {
                // The path is relative, so the file is looked for in the parent of the process's
                // current directory.
                text = new XmlTextReader("..\\EPConfig.xml");
                // A null resolver keeps the reader from fetching external resources, such as DTDs,
                // that the file refers to.
                text.XmlResolver = null;
                while (text.Read())
                {
                    if (text.NodeType == XmlNodeType.Element && text.Name == "Projects" && text.HasAttributes)    //查找属性名为Projects的首个节点
                    {
                        while (text.MoveToNextAttribute())
                        {

                            switch (text.Name)
                            {
                                case "DEFAULTID":
                                    {
                                        default_project_name = text.Value;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // A Project element with at least one attribute fills row i and advances i,
                    // even if none of its attributes are recognised. A Project element without
                    // attributes is skipped and takes no row.
                    if (text.NodeType == XmlNodeType.Element && text.Name == "Project" && text.HasAttributes)    //查找Project节点
                    {


                        while (text.MoveToNextAttribute())
                        {

                            switch (text.Name)
                            {
                                case "PID":
                                    {
                                        sp_info[i].ename = text.Value;
                                    }
                                    break;
                                case "CNAME":
                                    {
                                        sp_info[i].cname = text.Value;
                                    }
                                    break;
                                case "ADDRESS":
                                    {
                                        sp_info[i].wsn_address = text.Value;
                                    }
                                    break;
                                case "ADDRESS_1":
                                    {
                                        sp_info[i].wsn_address_1 = text.Value;
                                    }
                                    break;
                                case "ADDRESS_2":
                                    {
                                        sp_info[i].wsn_address_2 = text.Value;
                                    }
                                    break;
                                case "ADDRESS_3":
                                    {
                                        sp_info[i].wsn_address_3 = text.Value;
                                    }
                                    break;
                                case "ADDRESS_4":
                                    {
                                        sp_info[i].wsn_address_4 = text.Value;
                                    }
                                    break;
                                case "ENVIRONMENT":
                                    {
                                        
                                          // A non-numeric or out-of-range ENVIRONMENT value is
                                          // printed and stored as 0, so that row never matches the
                                          // flag-9 search. For example, "09" parses to 9 and does
                                          // match.
                                          try {
                                              sp_info[i].environment_id = Int32.Parse(text.Value) ; }
                           
                                        catch(Exception ex) {
                                            System.Console.WriteLine(ex.ToString());
                                            sp_info[i].environment_id = 0; } 
                                    }
                                    break;
                                    
                                default:
                                    break;
                            }

                        }
                        // Rows are not cleared beforehand. Calling ReadConfigXml again overwrites
                        // from row 0, and an attribute missing from the new file keeps the value
                        // from the earlier load.
                        i++;
                    }

                }
            }
            catch (Exception ex)
            {
                // For a missing or malformed file the error is printed, and any rows read before
                // the failure still count.
                System.Console.WriteLine(ex.ToString());
            }
            finally
            {
                if (text != null)
                    text.Close();
            }
            // project_count is set even after a failure, and it bounds every later search.
            project_count = i;
 
            #endregion
            // The result is always 0, so a caller cannot tell from it whether the file loaded.
            return 0;
        }

        /// <summary>
        /// 查找指定系统，并返回该系统的下标值
        /// 如果系统名为空且flag=9，查找环境标志为9的系统
        /// </summary>
        /// <param name="project_name"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        internal static int GetProject(string project_name, int flag)
        {
            
            try
            {
                for (int i = 0; i < project_count; i++)
                {
                    // With a blank name and flag 9, the first row in file order whose
                    // environment_id is 9 is returned.
                    if (project_name.Trim().Length == 0 && flag == 9)
                    {
                        if (sp_info[i].environment_id.ToString().Trim() == "9")
                        {
                            return i;
                        }
                    }

                    // Names compare case-insensitively, so "Abc" finds a row with PID "aBC". A row
                    // without PID has a null ename, so the call throws there, and the catch
                    // returns -1 without searching the remaining rows.
                    if (sp_info[i].ename.ToLower() == project_name.ToLower())
                    {
                        return i;
                    }
                }
            }
            catch(Exception ex) 
            {
                System.Console.WriteLine(ex.ToString()); 
                return -1; 
            }
            return -1;
        }
        /// <summary>
        /// 用于区分主备服务器WSN和DDR切换
        /// </summary>
        /// <param name="sfrom"></param>
        /// <param name="sto"></param>
        public static void ChangeWSANDDR(string sfrom,string sto)
        {
            string sto_WSN;
            int si = 0;
            // A blank sfrom selects the flag-9 row. sfrom only has to exist, because its index is
            // replaced by the sto lookup below. Neither argument may be null, since Trim is called
            // on them outside any catch.
            if (sfrom.Trim().Length == 0)
            {
                si = GetProject(" ", 9);
                if (si < 0)
                {
                    System.Console.WriteLine("未检测到主服务器存在，使用当前服务器！"); return;
                }
            }
            else
            {
                si = GetProject(sfrom, 0);
                if (si < 0)
                {
                    System.Console.WriteLine("未检测到主服务器存在，使用当前服务器！"); return;
                }
            }
            if (sto.Trim().Length == 0)
            {
                si = GetProject(" ", 9);
            }
            else
            {
                si = GetProject(sto, 0);
            }
            // If the target is not found, nothing changes and no message is printed.
            if (si < 0)
            {
                return;
            }
            // Only the ADDRESS value is used here; ADDRESS_1 to ADDRESS_4 are not read.
            sto_WSN = ESGetXml.sp_info[si].wsn_address;

            EF.EF_Args.epWsnAddress = sto_WSN;
            EI.EITuxedoAPI.tuxputenv("WSNADDR=" + sto_WSN);

        }
    }
}
