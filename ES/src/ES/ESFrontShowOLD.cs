/*
 * Builds a navigation screen from an XML list of ITEM elements. InitAll clears every lookup table,
 * menu and tree node, fetches the XML through ESCommon.LoadInit, and InitTree turns each ITEM, in
 * document order, into an ESNode. Each ESNode is added to the tree view, to the shared static main
 * and context menus, and to hashtables keyed by node name or path; a parent must therefore come
 * before its children for the lookups to find it. Selecting a folder in the tree rebuilds a row of
 * breadcrumb link labels and fills the list view with that folder's children. Double-clicking a
 * non-folder item, choosing a non-folder menu entry, or pressing Enter in the shortcut box raises
 * CallForm with a form name and ESCommon.loginresult. The refresh picture, and the favourites
 * entry after a Yes answer, rerun InitAll and then raise RefreshMenu.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using EI;
using EF;

namespace ES
{
	public class ESFrontShowOLD : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Panel groupBoxLink;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panel1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList iconSmall;
        private System.Windows.Forms.ImageList iconBig;
        private System.Windows.Forms.TreeView TreeMain;
        private System.Windows.Forms.ListView ListSub;
        /// <summary>
        /// Index in TreeMain.Nodes of the top-level node named MYFAVORITE, or -1 when there is
        /// none; InsertTreeNode sets it and InitAll resets it before each load.
        /// </summary>
        public int myfavorite_node_id = -1;
        private System.Windows.Forms.PictureBox pictureBoxRefresh;
        private System.Windows.Forms.ImageList imageListRefresh;
        private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Breadcrumb labels for the selected folder, rebuilt by TreeMain_AfterSelect and laid out
        /// inside groupBoxLink.
        /// </summary>
        private ESLinkLabel link_array;

        /// <summary>
        /// Static, so all instances of this control share one pair; InitAll replaces both with new,
        /// empty menus on every call.
        /// </summary>
        public static System.Windows.Forms.MainMenu es_main_menu;
        public static System.Windows.Forms.ContextMenu es_context_menu;

        // 树，每个节点都有一个节点名,0,1,2,... 每个节点可以通过节点名HashTable树对应到具体的TreeNode
        Hashtable tree_node_hash = new Hashtable();

        // 系统ListView，Hashtable Key为节点路径名，value为ESNode，可以通过路径名对应到该节点对应的ESNode
        Hashtable system_node_hash = new Hashtable();

        // 区分应用菜单和aplication菜单
        Hashtable menuhash = new Hashtable();

        /// <summary>
        /// Maps a menu item's Handle to the resname of a non-folder node; menuitem_Click reads it
        /// to find which form to open.
        /// </summary>
        Hashtable menu_hash = new Hashtable();
        /// <summary>
        /// Context-menu copies of the menu items, keyed by node name, so AddSingleMenu can find the
        /// parent in the context menu just as it does in menuhash for the main menu.
        /// </summary>
        Hashtable context_menu_hash = new Hashtable();
        private EF.EFLabelText efLT_short_cut;

        /// <summary>
        /// The bool returned by subscribers is not read by OnCallForm or OnRefreshMenu.
        /// </summary>
        public delegate bool FrameEventHandler(object sender, FrameEventArgs args);
        public event FrameEventHandler CallForm;
        public event FrameEventHandler RefreshMenu;
        /// <summary>
        /// Packs the form name and user id into FrameEventArgs; with no subscriber nothing happens.
        /// </summary>
        protected virtual void OnCallForm(string form_name, string userid)
        {
            FrameEventArgs e = new FrameEventArgs(form_name, userid);
            if (CallForm != null)
            {
                CallForm(this, e);
            }
        }

        protected virtual void OnRefreshMenu()
        {
            if (RefreshMenu != null)
            {
                // Subscribers receive null rather than an args object, so they must not read it.
                RefreshMenu(this, null);
            }
        }

        public ESFrontShowOLD()
        {
            // 该调用是 Windows.Forms 窗体设计器所必需的。
            InitializeComponent();

            // Must come after InitializeComponent, because groupBoxLink does not exist before it.
            link_array = new ESLinkLabel(groupBoxLink);
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region 组件设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ESFrontShowOLD));
            this.groupBoxLink = new System.Windows.Forms.Panel();
            this.pictureBoxRefresh = new System.Windows.Forms.PictureBox();
            this.efLT_short_cut = new EF.EFLabelText();
            this.TreeMain = new System.Windows.Forms.TreeView();
            this.iconSmall = new System.Windows.Forms.ImageList(this.components);
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ListSub = new System.Windows.Forms.ListView();
            this.iconBig = new System.Windows.Forms.ImageList(this.components);
            this.imageListRefresh = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxLink.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxLink
            // 
            this.groupBoxLink.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxLink.BackgroundImage")));
            this.groupBoxLink.Controls.Add(this.pictureBoxRefresh);
            this.groupBoxLink.Controls.Add(this.efLT_short_cut);
            this.groupBoxLink.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxLink.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxLink.Location = new System.Drawing.Point(5, 5);
            this.groupBoxLink.Name = "groupBoxLink";
            this.groupBoxLink.Size = new System.Drawing.Size(1004, 45);
            this.groupBoxLink.TabIndex = 0;
            this.groupBoxLink.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBoxLink_Paint);
            // 
            // pictureBoxRefresh
            // 
            this.pictureBoxRefresh.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxRefresh.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureBoxRefresh.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxRefresh.Image")));
            this.pictureBoxRefresh.Location = new System.Drawing.Point(448, 8);
            this.pictureBoxRefresh.Name = "pictureBoxRefresh";
            this.pictureBoxRefresh.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxRefresh.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxRefresh.TabIndex = 1;
            this.pictureBoxRefresh.TabStop = false;
            this.pictureBoxRefresh.Click += new System.EventHandler(this.pictureBoxRefresh_Click);
            this.pictureBoxRefresh.Resize += new System.EventHandler(this.pictureBoxRefresh_Resize);
            this.pictureBoxRefresh.MouseEnter += new System.EventHandler(this.pictureBoxRefresh_MouseEnter);
            this.pictureBoxRefresh.MouseHover += new System.EventHandler(this.pictureBoxRefresh_MouseHover);
            this.pictureBoxRefresh.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxRefresh_MouseUp);
            this.pictureBoxRefresh.MouseLeave += new System.EventHandler(this.pictureBoxRefresh_MouseLeave);
            this.pictureBoxRefresh.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxRefresh_MouseDown);
            // 
            // efLT_short_cut
            // 
            this.efLT_short_cut.BackColor = System.Drawing.Color.Transparent;
            this.efLT_short_cut.EFArrange = EF.ArrangeMode.Right;
            this.efLT_short_cut.EFCname = "";
            this.efLT_short_cut.EFEname = null;
            this.efLT_short_cut.EFEnterText = "";
            this.efLT_short_cut.EFLeaveExpression = ".*";
            this.efLT_short_cut.EFLen = 8;
            this.efLT_short_cut.EFType = EF.ValueType.Char;
            this.efLT_short_cut.EFUpperCase = true;
            this.efLT_short_cut.Location = new System.Drawing.Point(552, 8);
            this.efLT_short_cut.Name = "efLT_short_cut";
            this.efLT_short_cut.Size = new System.Drawing.Size(88, 23);
            this.efLT_short_cut.TabIndex = 0;
            this.efLT_short_cut.Load += new System.EventHandler(this.efLT_short_cut_Load);
            this.efLT_short_cut.DoEnterPress += new EF.EFLabelText.EFEnterPressEventHandler(this.efLT_short_cut_DoEnterPress);
            // 
            // TreeMain
            // 
            this.TreeMain.BackColor = System.Drawing.SystemColors.Window;
            this.TreeMain.Dock = System.Windows.Forms.DockStyle.Left;
            this.TreeMain.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TreeMain.HotTracking = true;
            this.TreeMain.ImageList = this.iconSmall;
            this.TreeMain.Indent = 23;
            this.TreeMain.Location = new System.Drawing.Point(5, 50);
            this.TreeMain.Name = "TreeMain";
            this.TreeMain.ShowLines = false;
            this.TreeMain.ShowPlusMinus = false;
            this.TreeMain.Size = new System.Drawing.Size(315, 635);
            this.TreeMain.TabIndex = 1;
            this.TreeMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeMain_AfterSelect);
            this.TreeMain.DoubleClick += new System.EventHandler(this.TreeMain_DoubleClick);
            // 
            // iconSmall
            // 
            this.iconSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.iconSmall.ImageSize = new System.Drawing.Size(32, 32);
            this.iconSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconSmall.ImageStream")));
            this.iconSmall.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(320, 50);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(2, 635);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ListSub);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(322, 50);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(687, 635);
            this.panel1.TabIndex = 3;
            // 
            // ListSub
            // 
            this.ListSub.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListSub.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ListSub.GridLines = true;
            this.ListSub.LargeImageList = this.iconBig;
            this.ListSub.Location = new System.Drawing.Point(0, 0);
            this.ListSub.Name = "ListSub";
            this.ListSub.Size = new System.Drawing.Size(687, 635);
            this.ListSub.StateImageList = this.iconSmall;
            this.ListSub.TabIndex = 0;
            this.ListSub.DoubleClick += new System.EventHandler(this.ListSub_DoubleClick);
            this.ListSub.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ListSub_MouseUp);
            // 
            // iconBig
            // 
            this.iconBig.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.iconBig.ImageSize = new System.Drawing.Size(64, 64);
            this.iconBig.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconBig.ImageStream")));
            this.iconBig.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imageListRefresh
            // 
            this.imageListRefresh.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListRefresh.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListRefresh.ImageStream")));
            this.imageListRefresh.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ESFrontShowOLD
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.TreeMain);
            this.Controls.Add(this.groupBoxLink);
            this.DockPadding.All = 5;
            this.Name = "ESFrontShowOLD";
            this.Size = new System.Drawing.Size(1014, 690);
            this.Load += new System.EventHandler(this.ES_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ESFrontShow_Paint);
            this.groupBoxLink.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Handles a click on a breadcrumb label: the label's Tag is cast to the ESNode, its tree
        /// node is found by name, and only the list view is refilled; the tree selection does not
        /// change.
        /// </summary>
        public void LinkLabel_ClickHandler(object sender, EventArgs e)
        {
            TreeNode new_node = new TreeNode();

            ListSub.Items.Clear();

            ESNode es_node = (ESNode)((LinkLabel)sender).Tag;
            // Relies on XmlExtract having registered this node name in tree_node_hash.
            new_node = (TreeNode)GetHashNode(tree_node_hash, es_node.name);

            BuildListSubItem(new_node);
        }

        /// <summary>
        /// Parses the XML and hands every ITEM element, at any depth and in document order, to
        /// XmlExtract, which adds it to the tree and the menus.
        /// </summary>
        public void InitTree(string xml_parse_in)
        {
            TreeNode root = new TreeNode();
            XmlImplementation implobj = new XmlImplementation();
            XmlDocument loaddoc = implobj.CreateDocument();
            loaddoc.LoadXml(xml_parse_in);
            XmlNodeList treenode_list = loaddoc.GetElementsByTagName("ITEM");

            foreach (XmlNode node in treenode_list)
            {
                XmlExtract(node);
            }
        }

        /// <summary>
        /// InsertTreeNode 在TreeMain中新增节点
        /// </summary>
        /// <param name="i_es_node">节点包内容</param>
        /// <returns>新增完成的节点</returns>
        public TreeNode InsertTreeNode(ESNode i_es_node)
        {
            // i receives the index returned by TreeMain.Nodes.Add, which is needed only for the
            // favourites node.
            int i = 0;
            TreeNode tn = new TreeNode();
            tn.Tag = i_es_node;
            // Overwritten below: folders show desc and all other nodes show resdesc.
            tn.Text = i_es_node.desc;
            if (i_es_node.resname == "FOLDER")
            {
                tn.Text = i_es_node.desc;
            }
            else
            {
                tn.Text = i_es_node.resdesc;
            }
            
            // Indices into iconSmall: 4 for the favourites node, 1 for folders, 3 for everything
            // else.
            if (i_es_node.name == "MYFAVORITE")
            {
                tn.ImageIndex = 4;
            }
            else if (i_es_node.resname == "FOLDER")
            {
                tn.ImageIndex = 1;
            }
            else
            {
                tn.ImageIndex = 3;
            }

            // 修改权限
            if (i_es_node.access != "5")
            {
                tn.ForeColor = System.Drawing.Color.Gray;
            }

            // 根节点
            if (i_es_node.fathername == "root")
            {
                i = TreeMain.Nodes.Add(tn);

                if (i_es_node.name == "MYFAVORITE")
                {
                    myfavorite_node_id = i;
                }

                return tn;
            }
            else
            {
                TreeNode parent_node = new TreeNode();
                // The parent must already be in tree_node_hash; a missing key returns null, the
                // Add call then throws, and XmlExtract catches it and skips both hash entries for
                // this node.
                parent_node = (TreeNode)GetHashNode(tree_node_hash, i_es_node.fathername);
                parent_node.Nodes.Add(tn);
                return tn;
            }
        }

        /// <summary>
        /// Plain Hashtable lookup that returns null for a missing key instead of throwing.
        /// </summary>
        public object GetHashNode(Hashtable i_hash, string i_key)
        {
            return i_hash[i_key];
        }

        /// <summary>
        /// Adds a top-level entry to both the context menu and the main menu, with a mnemonic taken
        /// from the last character of the path, e.g. desc "Query" and path "B2" give
        /// "Query(&amp;2)"; an empty path makes Substring throw, and nothing here catches it.
        /// </summary>
        public void AddRootMenu(ESNode es_node)
        {
            string short_cut = es_node.path;
            short_cut = short_cut.Substring(short_cut.Length - 1, 1);

            System.Windows.Forms.MenuItem menuItem = new System.Windows.Forms.MenuItem();
            menuItem.Click += new System.EventHandler(this.menuitem_Click);
            menuItem.Text = es_node.desc + "(&" + short_cut + ")";

            // One item goes to each menu, and each is stored in its own table, so children can
            // attach under the matching parent in both menus.
            System.Windows.Forms.MenuItem menuItem2 = menuItem.CloneMenu();

            es_context_menu.MenuItems.Add(menuItem);
            es_main_menu.MenuItems.Add(menuItem2);

            // Hashtable.Add throws on a duplicate node name.
            context_menu_hash.Add(es_node.name, menuItem);
            menuhash.Add(es_node.name, menuItem2);
        }

        /// <summary>
        /// Adds a child entry under its parent in both menus. Access "5" enables the item and "9"
        /// or "0" disable it, other values keep the default, and folders are always enabled.
        /// </summary>
        public void AddSingleMenu(ESNode es_node)
        {
            try
            {
                // 添加单一菜单
                System.Windows.Forms.MenuItem menuItem = new System.Windows.Forms.MenuItem();

                if (es_node.access == "5")
                {
                    menuItem.Enabled = true;
                }
                else if (es_node.access == "9")
                {
                    menuItem.Enabled = false;
                }
                else if (es_node.access == "0")
                {
                    menuItem.Enabled = false;
                }

                if (es_node.resname == "FOLDER")
                {
                    menuItem.Enabled = true;
                }

                if (es_node.resname != "FOLDER")
                {
                    // Non-folder text is resdesc followed by resname; folders get a mnemonic, e.g.
                    // desc "Reports" and path "12" give "Reports&2".
                    menuItem.Text = es_node.resdesc + es_node.resname;
                }
                else
                {
                    string short_cut = es_node.path;
                    short_cut = short_cut.Substring(short_cut.Length - 1, 1);
                    menuItem.Text = es_node.desc + "&" + short_cut;
                }
                menuItem.Click += new System.EventHandler(this.menuitem_Click);

                // Cloned only after the Click handler is attached, so both copies are set up the
                // same way.
                System.Windows.Forms.MenuItem menuItem2 = menuItem.CloneMenu();

                System.Windows.Forms.MenuItem parent_menu = new System.Windows.Forms.MenuItem();
                // The parent must have been added earlier, because the lookup is by name and a
                // missing key returns null; the child is then dropped when the Add call throws and
                // the catch below writes the exception to the console.
                parent_menu = (System.Windows.Forms.MenuItem)GetHashNode(menuhash, es_node.fathername);
                parent_menu.MenuItems.Add(menuItem);

                System.Windows.Forms.MenuItem parent_menu2 = new System.Windows.Forms.MenuItem();
                // Same parent lookup as above, in the context-menu table; a missing parent ends in
                // the same catch.
                parent_menu2 = (System.Windows.Forms.MenuItem)GetHashNode(context_menu_hash, es_node.fathername);
                parent_menu2.MenuItems.Add(menuItem2);

                // Folder entries get no handle mapping, so clicking one raises no CallForm.
                if (es_node.resname != "FOLDER")
                {
                    menu_hash.Add(menuItem.Handle, es_node.resname);
                    menu_hash.Add(menuItem2.Handle, es_node.resname);
                }

                // Folders are registered too, so their own children can find them later.
                menuhash.Add(es_node.name, menuItem);
                context_menu_hash.Add(es_node.name, menuItem2);
            }
            catch (Exception tt)
            {
                Console.WriteLine(tt.ToString());
            }
        }

        /// <summary>
        /// Turns one ITEM element into an ESNode, then adds it to the tree and both hashtables, and
        /// then to the menus.
        /// </summary>
        public void XmlExtract(XmlNode xmlNode)
        {
            TreeNode tn;
            ESNode es_node = new ESNode(xmlNode);

            try
            {
                // 作用：增加自身节点
                tn = InsertTreeNode(es_node);

                // tree_node_hash is keyed by name and serves tree, breadcrumb and list lookups;
                // system_node_hash is keyed by path and serves the shortcut box.
                tree_node_hash.Add(es_node.name, tn);
                system_node_hash.Add(es_node.path, es_node);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            // 根节点
            if (es_node.fathername == "root")
            {
                AddRootMenu(es_node);
            }
            else
            {
                // 作用：增加MainMenu的菜单信息
                AddSingleMenu(es_node);
            }
        }

        // 点击菜单进入相应的菜单
        public void menuitem_Click(Object sender, System.EventArgs e)
        {
            System.Windows.Forms.MenuItem MI = (System.Windows.Forms.MenuItem)sender;
            IntPtr menuhandle = ((System.Windows.Forms.MenuItem)sender).Handle;

            // Linear scan comparing handles; Hashtable.Add rejects duplicate keys, so at most one
            // entry matches and CallForm is raised at most once.
            IDictionaryEnumerator myEnumerator = menu_hash.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                if ((IntPtr)myEnumerator.Key == menuhandle)
                {
                    OnCallForm(myEnumerator.Value.ToString(), ESCommon.loginresult);
                }
            }
        }

        /// <summary>
        /// Compares the typed text with every node path. On a match, a node with an empty dllname
        /// has its children listed, and any other node opens its resname form. With no match, the
        /// typed text itself is passed as the form name.
        /// </summary>
        private void efLT_short_cut_DoEnterPress(object sender, System.EventArgs e)
        {
            IDictionaryEnumerator myEnumerator = system_node_hash.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                if (myEnumerator.Key.ToString() == efLT_short_cut.EFEnterText)
                {
                    if (((ESNode)myEnumerator.Value).dllname == "")
                    {
                        TreeNode new_node = new TreeNode();
                        new_node = (TreeNode)GetHashNode(tree_node_hash, ((ESNode)myEnumerator.Value).name);
                        BuildListSubItem(new_node);
                    }
                    else
                    {
                        OnCallForm(((ESNode)myEnumerator.Value).resname, ESCommon.loginresult);
                    }
                    return;
                }
            }
            OnCallForm(efLT_short_cut.EFEnterText, ESCommon.loginresult);
        }

        /// <summary>
        /// Right-aligns the shortcut box 5 pixels from the panel edge and centers it vertically,
        /// then places the refresh picture just to its left. With the designer sizes: Left = 1004 −
        /// 88 − 5 = 911, Top = 5 + (45 − 23) / 2 = 16, picture Left = 911 − 16 = 895, picture Top =
        /// 16 + (23 − 16) / 2 = 19.
        /// </summary>
        private void ES_Load(object sender, System.EventArgs e)
        {
            // 快捷方式
            efLT_short_cut.Left = groupBoxLink.Width - efLT_short_cut.Width - 5;
            efLT_short_cut.Top = groupBoxLink.Top + (groupBoxLink.Height - efLT_short_cut.Height) / 2;

            pictureBoxRefresh.Left = efLT_short_cut.Left - pictureBoxRefresh.Width;
            pictureBoxRefresh.Top = efLT_short_cut.Top + (efLT_short_cut.Height - pictureBoxRefresh.Height) / 2;

            InitAll();
        }

        /// <summary>
        /// Clears every table first, so a reload does not meet duplicate keys from the previous
        /// load in the Hashtable.Add calls.
        /// </summary>
        public void InitAll()
        {
            this.Cursor = Cursors.WaitCursor;

            string xml_parse = "";

            // 如果是允许切换登陆用户的话，下面的每个参数赋值为空就可以了
            es_main_menu = new System.Windows.Forms.MainMenu();
            es_context_menu = new System.Windows.Forms.ContextMenu();
            myfavorite_node_id = -1;
            tree_node_hash.Clear();
            system_node_hash.Clear();
            menuhash.Clear();
            menu_hash.Clear();
            context_menu_hash.Clear();
            TreeMain.Nodes.Clear();

            //树结构添加
            ESCommon tmpLib = new ESCommon();
            // The XML string comes from ESCommon.LoadInit.
            xml_parse = tmpLib.LoadInit();
            System.Console.WriteLine("初始化树" + System.DateTime.Now.ToString());
            InitTree(xml_parse);
            System.Console.WriteLine("完成" + System.DateTime.Now.ToString());

            // InitTree sets the favourites index again, reset above, when a favourites node exists.
            if (myfavorite_node_id >= 0)
            {
                // Setting SelectedNode raises AfterSelect, which for a folder expands it and fills
                // the breadcrumbs and the list; Collapse then folds the tree node back.
                TreeMain.SelectedNode = TreeMain.Nodes[myfavorite_node_id];
                TreeMain.SelectedNode.Collapse();
            }
            else if (TreeMain.Nodes.Count > 0)
            {
                TreeMain.SelectedNode = TreeMain.Nodes[0];
                TreeMain.SelectedNode.Collapse();
            }

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Refills the list view with the direct children of the given tree node, copying each
        /// ESNode into the item's Tag for double-click and right-click use.
        /// </summary>
        public void BuildListSubItem(TreeNode node)
        {
            System.Windows.Forms.ListViewItem LLI = new System.Windows.Forms.ListViewItem();

            // ListView.Clear removes columns as well as items.
            ListSub.Clear();

            foreach (TreeNode child_node in node.Nodes)
            {
                ESNode child_es_node = (ESNode)child_node.Tag;
                if (child_es_node.resname == "FOLDER")
                {
                    LLI = ListSub.Items.Add(child_node.Text);
                    // Indices into iconBig, the LargeImageList: 0 for folders and 1 for other
                    // nodes.
                    LLI.ImageIndex = 0;
                    LLI.Tag = child_node.Tag;
                }
                else
                {
                    LLI = ListSub.Items.Add(child_node.Text);
                    LLI.ImageIndex = 1;
                    LLI.Tag = child_node.Tag;
                }

                if (child_es_node.access != "5")
                {
                    LLI.ForeColor = System.Drawing.Color.Gray;
                }
            }
        }

        /// <summary>
        /// For a non-folder node, only the selected image is set to match its normal image, and the
        /// breadcrumbs and list stay as they were. For a folder, the node is expanded, the
        /// breadcrumbs are rebuilt and its children are listed.
        /// </summary>
        private void TreeMain_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            int cnt;
            int left = 80;

            TreeNode node = new TreeNode();
            node = TreeMain.SelectedNode;

            ESNode es_node = (ESNode)node.Tag;
            if (es_node.resname != "FOLDER")
            {
                TreeMain.SelectedNode.SelectedImageIndex = 3;
                return;
            }

            if (TreeMain.SelectedNode.Nodes != null)
            {
                TreeMain.SelectedNode.Expand();
            }

            link_array.Clear();
            
            try
            {
                // Removes label controls whose name starts with "eflinklabel", ignoring case. Any
                // exception during this sweep, such as a name shorter than 11 characters, is
                // written to the console and the method goes on.
                foreach (Control i in groupBoxLink.Controls)
                {
                    string tmpstr = i.Name;
                    if (tmpstr.Substring(0, 11).ToLower() == "eflinklabel")
                    {
                        groupBoxLink.Controls.Remove(i);
                    }
                }
            }
            catch (Exception tt)
            {
                Console.WriteLine(tt.ToString());
            }

            // Walks from the selected node up to the top level, adding one label per level, so
            // labels are added child first.
            do
            {
                es_node = (ESNode)node.Tag;
                EF.EFLinkLabel mylinklabel = link_array.AddNewlinklabel(es_node);

                mylinklabel.Click += new EventHandler(LinkLabel_ClickHandler);

                node = node.Parent;
            } while (node != null);

            // Goes through the labels in reverse so the top-level label sits leftmost, starting at
            // x = 80; e.g. widths 40 (top level) and 50 (child) place them at 80 and 120.
            for (cnt = link_array.Count - 1; cnt >= 0; cnt--)
            {
                link_array[cnt].Left = left;
                left += link_array[cnt].Width;
            }

            // Repaints the panel's gradient behind the new labels.
            groupBoxLink.Refresh();

            ListSub.Items.Clear();

            BuildListSubItem(TreeMain.SelectedNode);
        }

        /// <summary>
        /// A folder drills into its children in the list only, with no change to the tree selection
        /// or breadcrumbs; any other item opens its form.
        /// </summary>
        private void ListSub_DoubleClick(object sender, System.EventArgs e)
        {
            if (ListSub.FocusedItem == null)
            {
                return;
            }

            ESNode es_node = (ESNode)ListSub.FocusedItem.Tag;
            if (es_node.resname == "FOLDER")
            {
                ListSub.Items.Clear();
                TreeNode new_node = new TreeNode();
                new_node = (TreeNode)GetHashNode(tree_node_hash, es_node.name);
                BuildListSubItem(new_node);
            }
            else
            {
                OnCallForm(es_node.resname, ESCommon.loginresult);
            }
        }

        /// <summary>
        /// Folders are ignored here because selecting them already expands them.
        /// </summary>
        private void TreeMain_DoubleClick(object sender, System.EventArgs e)
        {
            ESNode es_node = (ESNode)TreeMain.SelectedNode.Tag;
            if (es_node.resname != "FOLDER")
            {
                OnCallForm(es_node.resname, ESCommon.loginresult);
            }
        }

        /// <summary>
        /// 右键菜单显示模块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListSub_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a right-button release over a focused item shows the menu.
            if (ListSub.FocusedItem == null)
            {
                return;
            }
            if (e.Button != System.Windows.Forms.MouseButtons.Right)
            {
                return;
            }

            ESNode es_node = (ESNode)ListSub.FocusedItem.Tag;
            BuildRightMenu(es_node, e);
        }

        /// <summary>
        /// Builds a popup menu at the mouse point in ListSub coordinates. The copy, cut, paste and
        /// delete entries are always disabled and have no handlers; only the favourites entry acts,
        /// and it is disabled for folders.
        /// </summary>
        public void BuildRightMenu(ESNode es_node, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.ContextMenu right_menu = new System.Windows.Forms.ContextMenu();

            System.Windows.Forms.MenuItem menuItem1 = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem menuItem2 = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem menuItem3 = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem menuItem4 = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem menuItem5 = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem menuItem6 = new System.Windows.Forms.MenuItem();

            menuItem1.Text = "复制 " + es_node.resdesc + es_node.resname;
            menuItem2.Text = "剪切 " + es_node.resdesc + es_node.resname;
            menuItem3.Text = "粘帖";
            menuItem4.Text = "删除 " + es_node.resdesc + es_node.resname;
            menuItem5.Text = "-";
            // menuItemSend_Click reads the form name back from the last parentheses in this text,
            // so any change here must keep resname there.
            menuItem6.Text = "将 " + es_node.desc + "(" + es_node.resname + ") 加入收藏夹";

            menuItem6.Click += new System.EventHandler(this.menuItemSend_Click);

            menuItem1.Enabled = false;
            menuItem2.Enabled = false;
            menuItem3.Enabled = false;
            menuItem4.Enabled = false;

            if (es_node.resname == "FOLDER")
            {
                menuItem6.Enabled = false;
            }

            right_menu.MenuItems.Add(menuItem1);
            right_menu.MenuItems.Add(menuItem2);
            right_menu.MenuItems.Add(menuItem3);
            right_menu.MenuItems.Add(menuItem4);
            right_menu.MenuItems.Add(menuItem5);
            right_menu.MenuItems.Add(menuItem6);

            right_menu.Show(ListSub, new System.Drawing.Point(e.X, e.Y));
        }

        public void menuItemSend_Click(Object sender, System.EventArgs e)
        {
            System.Windows.Forms.MenuItem MI = (System.Windows.Forms.MenuItem)sender;

            // The screen name is the text between the last pair of parentheses in the menu text
            // built in BuildRightMenu; e.g. "将 X(ABC) 加入收藏夹" splits to give "ABC", and so does
            // "将 X(Y)(ABC) 加入收藏夹", where the description holds a parenthesis.
            string test = "()";
            char[] test1 = test.ToCharArray();
            string[] ss_arr = MI.Text.Split(test1);
            string form_name_to_insert = ss_arr[ss_arr.Length - 2];

            // Row 1 carries userid and form_name and is sent to the "eslike_ins" service; the
            // call's result is not checked.
            EI.EIInfo accepthomein = new EI.EIInfo();

            accepthomein.SetColName(1, "userid");
            accepthomein.SetColName(2, "form_name");

            accepthomein.SetColVal(1, 1, ESCommon.es_userid);
            accepthomein.SetColVal(1, 2, form_name_to_insert);

            EI.EITuxedo.CallService("eslike_ins", accepthomein);

            System.Windows.Forms.DialogResult dlgRes1;
            // Answering Yes reloads everything and notifies subscribers, as the refresh picture
            // does.
            dlgRes1 = MessageBox.Show("新增完成，是否重新刷新菜单？", "ES", MessageBoxButtons.YesNo);
            if (dlgRes1 == System.Windows.Forms.DialogResult.Yes)
            {
                InitAll();
                OnRefreshMenu();
            }
        }

        /// <summary>
        /// Keeps the refresh picture flush against the left edge of the shortcut box when the
        /// picture changes size.
        /// </summary>
        public void pictureBoxRefresh_Resize(object sender, System.EventArgs e)
        {
            pictureBoxRefresh.Left = efLT_short_cut.Left - pictureBoxRefresh.Width;
        }

        private void pictureBoxRefresh_Click(object sender, System.EventArgs e)
        {
            InitAll();
            OnRefreshMenu();
        }

        private void pictureBoxRefresh_MouseEnter(object sender, System.EventArgs e)
        {
            // imageListRefresh holds the button states: 0 normal, 1 while hovered, 2 while
            // pressed.
            this.pictureBoxRefresh.Image = this.imageListRefresh.Images[1];
        }

        private void pictureBoxRefresh_MouseLeave(object sender, System.EventArgs e)
        {
            this.pictureBoxRefresh.Image = this.imageListRefresh.Images[0];
        }

        private void pictureBoxRefresh_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.pictureBoxRefresh.Image = this.imageListRefresh.Images[2];
        }

        private void pictureBoxRefresh_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.pictureBoxRefresh.Image = this.imageListRefresh.Images[0];
        }

        private void pictureBoxRefresh_MouseHover(object sender, System.EventArgs e)
        {
            // Sets the tooltip again on each hover; SetToolTip replaces the previous text.
            this.toolTip1.SetToolTip(this.pictureBoxRefresh, "重新刷新系统菜单");
        }

        private void ESFrontShow_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
        }

        /// <summary>
        /// Fills the panel with a horizontal gradient from its BackColor to a fixed RGB color. Any
        /// drawing exception is swallowed, such as the ArgumentException that LinearGradientBrush
        /// throws for a zero-size rectangle.
        /// </summary>
        private void groupBoxLink_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            try
            {
                Rectangle myRectangle = new Rectangle(1, 1, this.groupBoxLink.Width, this.groupBoxLink.Height);
                System.Drawing.Drawing2D.LinearGradientBrush I_Drawback = new System.Drawing.Drawing2D.LinearGradientBrush(myRectangle, groupBoxLink.BackColor, System.Drawing.Color.FromArgb(30, 119, 211), System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                g.FillRectangle(I_Drawback, myRectangle);
                I_Drawback.Dispose();
            }
            catch (System.Exception)
            {
            }
        }

        private void efLT_short_cut_Load(object sender, System.EventArgs e)
        {
            
        }
    }
}
