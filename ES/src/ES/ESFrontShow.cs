/*
 * Builds the shell's front screen from one XML document of ITEM elements: a tree of folders and
 * items, a list of the selected folder's children, a drop-down main menu and a twelve-button
 * toolbar. InitAll clears the shared hashtables and counters, loads the XML through
 * ESCommon.LoadInit, and XmlExtract turns each ITEM into an ESNode that is placed in the tree and
 * then in the menu. The hashtables tie the views together: name to tree node, path to ESNode, name
 * to menu command, and command to resource name. Opening a leaf never shows a form here; it raises
 * CallForm with the resource name and ESCommon.loginresult. ES_Load runs InitAll before
 * BuildMainToolBar because button captions are looked up in menu_hash.
 */
namespace ES
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
    using System.Xml;
    using System.Net;

	/// <summary>
	/// User control that holds the menu views and raises CallForm and RefreshMenu to its host; it
	/// opens no form itself.
	/// </summary>
	public class ESFrontShow : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Large 64x64 icons for ListSub; the ImageIndex values chosen in BuildListSubItem index
        /// into this list.
        /// </summary>
        private System.Windows.Forms.ImageList iconBig;
        private System.Windows.Forms.ImageList iconSmall;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelWelcome;
        private System.Windows.Forms.Label labelSubSystem;
        private System.Windows.Forms.Panel panelTitle;
        private System.Windows.Forms.Panel panelBottom;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelToolBar;
        private EF.EFPanel efPanelBody;
        public static MainMenu es_main_menu;
        /// <summary>
        /// Replaced by a new empty ContextMenu on every InitAll; being static, it is shared by all
        /// instances.
        /// </summary>
        public static ContextMenu es_context_menu;      

        /// <summary>
        /// c1CmdMenuCount indexes c1CmdMenu and c1CmdCount indexes c1CmdLink and c1Cmd. Both are
        /// reset in InitAll and both grow by one for every ITEM, root or not, so the two indexes
        /// stay equal. For example, the third ITEM uses slot 2 in all three arrays.
        /// </summary>
        int c1CmdMenuCount = 0;      
        int c1CmdCount = 0;  
        /// <summary>
        /// Capacity 3000, so a root item past the 3000th throws IndexOutOfRangeException in
        /// AddRootMenu, where nothing catches it.
        /// </summary>
        C1.Win.C1Command.C1CommandMenu[] c1CmdMenu = new C1.Win.C1Command.C1CommandMenu[3000];
        C1.Win.C1Command.C1CommandLink[] c1CmdLink = new C1.Win.C1Command.C1CommandLink[5000];
        C1.Win.C1Command.C1Command[] c1Cmd = new C1.Win.C1Command.C1Command[5000];

        /// <summary>
        /// Pre-incremented before each use, so slot 0 stays empty and the twelve buttons take slots
        /// 1 to 12 of the 20-slot arrays. It is not reset, and BuildMainToolBar is called only from
        /// ES_Load.
        /// </summary>
        int c1CmdCountToolBar = 0;
        C1.Win.C1Command.C1CommandLink[] c1CmdLinkToolBar = new C1.Win.C1Command.C1CommandLink[20];
        C1.Win.C1Command.C1Command[] c1CmdToolBar = new C1.Win.C1Command.C1Command[20];
        
        EF.EFPanel efPanel12Left;
        EF.EFPanel efPanel12Right;
        Panel panelRight;
        ListView ListSub;
        Panel panelLeft;
        EF.EFTreeViewEx TreeMain;
        EF.EFPanel efPanelMain;
        EF.EFLabelText efLT_short_cut;
        /// <summary>
        /// Passed to Math.Tan in panelBottom_Paint, which reads its argument in radians. The result
        /// times 24 sets how far left of x = 800 the lower end of the slanted line sits.
        /// </summary>
        public int mes_angle = 35;

        /// <summary>
        /// Index of the MYFAVORITE node among the root tree nodes, or -1 when the XML has none.
        /// InitAll selects it in preference to the first root.
        /// </summary>
        public int myfavorite_node_id = -1;

        /// <summary>
        /// Item name to its TreeNode; used to find a parent when inserting and a folder when
        /// filling ListSub.
        /// </summary>
        Hashtable tree_node_hash = new Hashtable();
        /// <summary>
        /// Item path to its ESNode. The toolbar, the shortcut box and ESHideShowForm match their
        /// input against these keys.
        /// </summary>
        Hashtable system_node_hash = new Hashtable();
        /// <summary>
        /// Item name to its C1 command or command menu. AddSingleMenu looks up fathername here to
        /// find the parent menu.
        /// </summary>
        Hashtable menuhash = new Hashtable();
        /// <summary>
        /// Leaf command object to its resource name; read by menuitem_Click and by BuildMainToolBar
        /// for captions.
        /// </summary>
        Hashtable menu_hash = new Hashtable();
        /// <summary>
        /// Filled once in ES_Load by SetHashMenuImageIndex and not cleared by InitAll.
        /// </summary>
        Hashtable menu_imgindex_hash = new Hashtable();
        /// <summary>
        /// Item name to its menu command for roots and for children that were linked to a parent.
        /// </summary>
        Hashtable context_menu_hash = new Hashtable();

        Panel panelMenu;
        C1.Win.C1Command.C1CommandHolder c1CommandHolder1;
        C1.Win.C1Command.C1MainMenu c1MainMenuALL;
        C1.Win.C1Command.C1ToolBar c1ToolBarMain;
        Splitter splitter1;
        ImageList imageListListSub;
        ImageList imageListToolBar;
        /// <summary>
        /// Enabled in the designer; its first tick disables it, so the handler runs once.
        /// </summary>
        Timer timerShowHideForm;

        public event FrameEventHandler CallForm;
        public event FrameEventHandler RefreshMenu;
        /// <summary>
        /// The bool returned by handlers is ignored by OnCallForm and OnRefreshMenu.
        /// </summary>
        public delegate bool FrameEventHandler(object sender, FrameEventArgs args);
        /// <summary>
        /// Builds the event arguments even when nobody is subscribed, then raises CallForm if there
        /// is at least one handler.
        /// </summary>
        protected virtual void OnCallForm(string form_name, string userid)
        {
            FrameEventArgs args = new FrameEventArgs(form_name, userid);
            if (CallForm != null)
                CallForm(this, args);
        }
        /// <summary>
        /// Raised after the menu has been rebuilt; it always passes null arguments.
        /// </summary>
        protected virtual void OnRefreshMenu()
        {
            if (RefreshMenu != null)
                RefreshMenu(this, null);
        }

		public ESFrontShow()
		{
			InitializeComponent();
		}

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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ESFrontShow));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("1111", 0);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("2222", 1);
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("3333", 3);
            this.iconBig = new System.Windows.Forms.ImageList(this.components);
            this.iconSmall = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelWelcome = new System.Windows.Forms.Label();
            this.labelSubSystem = new System.Windows.Forms.Label();
            this.panelTitle = new System.Windows.Forms.Panel();
            this.panelMenu = new System.Windows.Forms.Panel();
            this.c1MainMenuALL = new C1.Win.C1Command.C1MainMenu();
            this.c1CommandHolder1 = new C1.Win.C1Command.C1CommandHolder();
            this.panelToolBar = new System.Windows.Forms.Panel();
            this.efLT_short_cut = new EF.EFLabelText();
            this.c1ToolBarMain = new C1.Win.C1Command.C1ToolBar();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.efPanelBody = new EF.EFPanel(this.components);
            this.efPanel12Right = new EF.EFPanel(this.components);
            this.efPanelMain = new EF.EFPanel(this.components);
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelRight = new System.Windows.Forms.Panel();
            this.ListSub = new System.Windows.Forms.ListView();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.TreeMain = new EF.EFTreeViewEx();
            this.efPanel12Left = new EF.EFPanel(this.components);
            this.imageListListSub = new System.Windows.Forms.ImageList(this.components);
            this.imageListToolBar = new System.Windows.Forms.ImageList(this.components);
            this.timerShowHideForm = new System.Windows.Forms.Timer(this.components);
            this.panelTitle.SuspendLayout();
            this.panelMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1CommandHolder1)).BeginInit();
            this.panelToolBar.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.efPanelBody.SuspendLayout();
            this.efPanelMain.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // iconBig
            // 
            this.iconBig.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.iconBig.ImageSize = new System.Drawing.Size(64, 64);
            this.iconBig.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconBig.ImageStream")));
            this.iconBig.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // iconSmall
            // 
            this.iconSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.iconSmall.ImageSize = new System.Drawing.Size(32, 32);
            this.iconSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconSmall.ImageStream")));
            this.iconSmall.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(24, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(122, 23);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.labelTitle.Location = new System.Drawing.Point(152, 16);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(184, 24);
            this.labelTitle.TabIndex = 10;
            this.labelTitle.Text = "宝信MES应用集成平台";
            // 
            // labelWelcome
            // 
            this.labelWelcome.Font = new System.Drawing.Font("华文细黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.labelWelcome.Location = new System.Drawing.Point(24, 20);
            this.labelWelcome.Name = "labelWelcome";
            this.labelWelcome.Size = new System.Drawing.Size(456, 16);
            this.labelWelcome.TabIndex = 12;
            this.labelWelcome.Text = "欢迎使用冶金工业MES系统";
            // 
            // labelSubSystem
            // 
            this.labelSubSystem.Font = new System.Drawing.Font("华文细黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.labelSubSystem.Location = new System.Drawing.Point(824, 20);
            this.labelSubSystem.Name = "labelSubSystem";
            this.labelSubSystem.Size = new System.Drawing.Size(176, 16);
            this.labelSubSystem.TabIndex = 13;
            this.labelSubSystem.Text = "生产管理";
            this.labelSubSystem.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelTitle
            // 
            this.panelTitle.AccessibleName = "";
            this.panelTitle.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.panelTitle.Controls.Add(this.panelMenu);
            this.panelTitle.Controls.Add(this.panelToolBar);
            this.panelTitle.Location = new System.Drawing.Point(0, 0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.Size = new System.Drawing.Size(1014, 136);
            this.panelTitle.TabIndex = 14;
            this.panelTitle.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTitle_Paint);
            // 
            // panelMenu
            // 
            this.panelMenu.Controls.Add(this.c1MainMenuALL);
            this.panelMenu.Location = new System.Drawing.Point(16, 56);
            this.panelMenu.Name = "panelMenu";
            this.panelMenu.Size = new System.Drawing.Size(976, 40);
            this.panelMenu.TabIndex = 2;
            // 
            // c1MainMenuALL
            // 
            this.c1MainMenuALL.BackColor = System.Drawing.Color.Transparent;
            this.c1MainMenuALL.CommandHolder = this.c1CommandHolder1;
            this.c1MainMenuALL.Dock = System.Windows.Forms.DockStyle.Top;
            this.c1MainMenuALL.Font = new System.Drawing.Font("新宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.c1MainMenuALL.Location = new System.Drawing.Point(0, 0);
            this.c1MainMenuALL.Name = "c1MainMenuALL";
            this.c1MainMenuALL.Size = new System.Drawing.Size(976, 18);
            this.c1MainMenuALL.Text = "c1MainMenu1";
            // 
            // c1CommandHolder1
            // 
            this.c1CommandHolder1.Owner = this;
            // 
            // panelToolBar
            // 
            this.panelToolBar.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.panelToolBar.BackColor = System.Drawing.Color.Transparent;
            this.panelToolBar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelToolBar.BackgroundImage")));
            this.panelToolBar.Controls.Add(this.efLT_short_cut);
            this.panelToolBar.Controls.Add(this.c1ToolBarMain);
            this.panelToolBar.Location = new System.Drawing.Point(12, 0);
            this.panelToolBar.Name = "panelToolBar";
            this.panelToolBar.Size = new System.Drawing.Size(990, 42);
            this.panelToolBar.TabIndex = 1;
            this.panelToolBar.Paint += new System.Windows.Forms.PaintEventHandler(this.panelToolBar_Paint);
            // 
            // efLT_short_cut
            // 
            this.efLT_short_cut.BackColor = System.Drawing.Color.Transparent;
            this.efLT_short_cut.EFArrange = EF.ArrangeMode.Vertical;
            this.efLT_short_cut.EFCname = "";
            this.efLT_short_cut.EFEname = null;
            this.efLT_short_cut.EFEnterText = "";
            this.efLT_short_cut.EFLeaveExpression = ".*";
            this.efLT_short_cut.EFLen = 10;
            this.efLT_short_cut.EFType = EF.ValueType.All;
            this.efLT_short_cut.EFUpperCase = true;
            this.efLT_short_cut.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.efLT_short_cut.Location = new System.Drawing.Point(824, 8);
            this.efLT_short_cut.Name = "efLT_short_cut";
            this.efLT_short_cut.Size = new System.Drawing.Size(112, 24);
            this.efLT_short_cut.TabIndex = 15;
            this.efLT_short_cut.DoEnterPress += new EF.EFLabelText.EFEnterPressEventHandler(this.efLT_short_cut_DoEnterPress);
            // 
            // c1ToolBarMain
            // 
            this.c1ToolBarMain.BackColor = System.Drawing.Color.White;
            this.c1ToolBarMain.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("c1ToolBarMain.BackgroundImage")));
            this.c1ToolBarMain.ButtonWidth = 66;
            this.c1ToolBarMain.CommandHolder = this.c1CommandHolder1;
            this.c1ToolBarMain.Location = new System.Drawing.Point(28, 0);
            this.c1ToolBarMain.MinButtonSize = 42;
            this.c1ToolBarMain.Movable = false;
            this.c1ToolBarMain.Name = "c1ToolBarMain";
            this.c1ToolBarMain.Size = new System.Drawing.Size(42, 42);
            this.c1ToolBarMain.Text = "c1ToolBar1";
            // 
            // panelBottom
            // 
            this.panelBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBottom.Controls.Add(this.labelSubSystem);
            this.panelBottom.Controls.Add(this.labelWelcome);
            this.panelBottom.Location = new System.Drawing.Point(0, 642);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(1014, 56);
            this.panelBottom.TabIndex = 17;
            this.panelBottom.Paint += new System.Windows.Forms.PaintEventHandler(this.panelBottom_Paint);
            // 
            // efPanelBody
            // 
            this.efPanelBody.AutoScroll = true;
            this.efPanelBody.Controls.Add(this.efPanel12Right);
            this.efPanelBody.Controls.Add(this.efPanelMain);
            this.efPanelBody.Controls.Add(this.efPanel12Left);
            this.efPanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.efPanelBody.Location = new System.Drawing.Point(0, 0);
            this.efPanelBody.Name = "efPanelBody";
            this.efPanelBody.Size = new System.Drawing.Size(1014, 698);
            this.efPanelBody.TabIndex = 20;
            // 
            // efPanel12Right
            // 
            this.efPanel12Right.AutoScroll = true;
            this.efPanel12Right.Dock = System.Windows.Forms.DockStyle.Right;
            this.efPanel12Right.Location = new System.Drawing.Point(1002, 0);
            this.efPanel12Right.Name = "efPanel12Right";
            this.efPanel12Right.Size = new System.Drawing.Size(12, 698);
            this.efPanel12Right.TabIndex = 22;
            // 
            // efPanelMain
            // 
            this.efPanelMain.AutoScroll = true;
            this.efPanelMain.Controls.Add(this.splitter1);
            this.efPanelMain.Controls.Add(this.panelRight);
            this.efPanelMain.Controls.Add(this.panelLeft);
            this.efPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.efPanelMain.Location = new System.Drawing.Point(12, 0);
            this.efPanelMain.Name = "efPanelMain";
            this.efPanelMain.Size = new System.Drawing.Size(1002, 698);
            this.efPanelMain.TabIndex = 21;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(304, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(8, 698);
            this.splitter1.TabIndex = 20;
            this.splitter1.TabStop = false;
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.ListSub);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRight.Location = new System.Drawing.Point(304, 0);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(698, 698);
            this.panelRight.TabIndex = 19;
            // 
            // ListSub
            // 
            this.ListSub.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.ListSub.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(212)), ((System.Byte)(227)), ((System.Byte)(244)));
            this.ListSub.Font = new System.Drawing.Font("新宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            listViewItem1.StateImageIndex = 0;
            listViewItem2.Checked = true;
            listViewItem2.StateImageIndex = 1;
            listViewItem3.Checked = true;
            listViewItem3.StateImageIndex = 3;
            this.ListSub.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3});
            this.ListSub.LargeImageList = this.iconBig;
            this.ListSub.Location = new System.Drawing.Point(8, 136);
            this.ListSub.Name = "ListSub";
            this.ListSub.Size = new System.Drawing.Size(680, 504);
            this.ListSub.StateImageList = this.iconSmall;
            this.ListSub.TabIndex = 0;
            this.ListSub.DoubleClick += new System.EventHandler(this.ListSub_DoubleClick);
            this.ListSub.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ListSub_MouseUp);
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.TreeMain);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(304, 698);
            this.panelLeft.TabIndex = 18;
            // 
            // TreeMain
            // 
            this.TreeMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.TreeMain.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(173)), ((System.Byte)(206)), ((System.Byte)(237)));
            this.TreeMain.EFIndent = 24;
            this.TreeMain.Font = new System.Drawing.Font("新宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.TreeMain.ForeColor = System.Drawing.Color.Black;
            this.TreeMain.IconIndent = 10;
            this.TreeMain.ImageIndex = -1;
            this.TreeMain.Indent = 49;
            this.TreeMain.ItemHeight = 24;
            this.TreeMain.Location = new System.Drawing.Point(3, 139);
            this.TreeMain.Name = "TreeMain";
            this.TreeMain.NodeBarHSpacing = 5;
            this.TreeMain.NodeBarVSpacing = 2;
            this.TreeMain.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("节点0")});
            this.TreeMain.SelectedImageIndex = -1;
            this.TreeMain.ShowPlusMinus = false;
            this.TreeMain.Size = new System.Drawing.Size(296, 499);
            this.TreeMain.TabIndex = 0;
            this.TreeMain.TextIndent = 10;
            this.TreeMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeMain_AfterSelect);
            this.TreeMain.DoubleClick += new System.EventHandler(this.TreeMain_DoubleClick);
            // 
            // efPanel12Left
            // 
            this.efPanel12Left.AutoScroll = true;
            this.efPanel12Left.Dock = System.Windows.Forms.DockStyle.Left;
            this.efPanel12Left.Location = new System.Drawing.Point(0, 0);
            this.efPanel12Left.Name = "efPanel12Left";
            this.efPanel12Left.Size = new System.Drawing.Size(12, 698);
            this.efPanel12Left.TabIndex = 0;
            // 
            // imageListListSub
            // 
            this.imageListListSub.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListListSub.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListListSub.ImageStream")));
            this.imageListListSub.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // imageListToolBar
            // 
            this.imageListToolBar.ImageSize = new System.Drawing.Size(30, 30);
            this.imageListToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBar.ImageStream")));
            this.imageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // timerShowHideForm
            // 
            this.timerShowHideForm.Enabled = true;
            this.timerShowHideForm.Tick += new System.EventHandler(this.timerShowHideForm_Tick);
            // 
            // ESFrontShow
            // 
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelTitle);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.efPanelBody);
            this.Name = "ESFrontShow";
            this.Size = new System.Drawing.Size(1014, 698);
            this.Load += new System.EventHandler(this.ES_Load);
            this.panelTitle.ResumeLayout(false);
            this.panelMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1CommandHolder1)).EndInit();
            this.panelToolBar.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.efPanelBody.ResumeLayout(false);
            this.efPanelMain.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        /// <summary>
        /// Reads keys S1..S12 (command name) and T1..T12 (image) from a file-based resource set
        /// named ESResource in the current directory. For each index it makes one toolbar button
        /// with shortcut Ctrl+F1..F12. An empty value or "null" gives an undefined button. HELP and
        /// REFLASH get fixed captions. Any other name takes the caption of the menu command whose
        /// resource name matches, or the name itself if none does. For example, if S3 names a leaf
        /// whose menu text is its resdesc plus resname, button 3 shows that text.
        /// </summary>
        private void BuildMainToolBar()
        {
            System.Resources.ResourceManager ResManager = System.Resources.ResourceManager.CreateFileBasedResourceManager("ESResource", ".", null);
            string k1 = "";
            string k2 = "";
            string kn = "";
            string ct = "";
            int i = 0; 
            try
            {
                i = 1;
                while (i < 13)
                {
                    k1 = "T" + i.ToString();
                    k2 = "S" + i.ToString();
                    // GetString returns null for a missing key, and calling ToString on it throws.
                    // The catch then ends the loop, so the buttons already added stay and the rest
                    // are skipped, and the failing index is written to the console.
                    kn = ResManager.GetString(k2).ToString().Trim();
                    if (kn.Length < 1 || kn.Trim() == "null")
                    {
                        k2 = "NO" + i.ToString();
                        ct = "未定义";
                    }
                    else if (kn == "HELP")
                    {
                        k2 = "HELP";
                        ct = "帮助";
                    }
                    else if (kn == "REFLASH")
                    {
                        k2 = "REFLASH";
                        ct = "重新刷新菜单";
                    }
                    else
                    {
                        ct = kn;
                        // Linear scan of menu_hash values; the first command whose resource name
                        // equals kn supplies the caption.
                        IDictionaryEnumerator enu4 = menu_hash.GetEnumerator();
                        while (enu4.MoveNext())
                        {
                            if (enu4.Value.ToString() == kn)
                            {
                                ct = ((C1.Win.C1Command.C1Command)enu4.Key).Text;
                                break;
                            }
                        }
                    }
                    c1CmdCountToolBar++;
                    c1CmdLinkToolBar[c1CmdCountToolBar] = new C1.Win.C1Command.C1CommandLink();
                    c1CmdToolBar[c1CmdCountToolBar] = new C1.Win.C1Command.C1Command();
                    c1CmdToolBar[c1CmdCountToolBar].Image = (System.Drawing.Image)ResManager.GetObject(k1);
                    // The button's Name carries the resource name, which ToolBarItem_Click later
                    // matches against item paths.
                    c1CmdToolBar[c1CmdCountToolBar].Name = kn;
                    c1CmdToolBar[c1CmdCountToolBar].Text = ct;
                    c1CmdToolBar[c1CmdCountToolBar].Shortcut = ToolBarGetShutcut(i.ToString());
                    c1CmdToolBar[c1CmdCountToolBar].Click += new C1.Win.C1Command.ClickEventHandler(ToolBarItem_Click);
                    c1CmdLinkToolBar[c1CmdCountToolBar].Command = c1CmdToolBar[c1CmdCountToolBar];
                    c1ToolBarMain.CommandLinks.Add(c1CmdLinkToolBar[c1CmdCountToolBar]);
                    i++;
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine("[" + i.ToString() + "]" + e1.ToString());
            }
        }

        /// <summary>
        /// Maps the text "1".."12" to Ctrl+F1..Ctrl+F12; any other text gets no shortcut.
        /// </summary>
        private Shortcut ToolBarGetShutcut(string fn)
        {
            switch (fn)
            {
                case "1":
                    return Shortcut.CtrlF1;
                case "2":
                    return Shortcut.CtrlF2;
                case "3":
                    return Shortcut.CtrlF3;
                case "4":
                    return Shortcut.CtrlF4;
                case "5":
                    return Shortcut.CtrlF5;
                case "6":
                    return Shortcut.CtrlF6;
                case "7":
                    return Shortcut.CtrlF7;
                case "8":
                    return Shortcut.CtrlF8;
                case "9":
                    return Shortcut.CtrlF9;
                case "10":
                    return Shortcut.CtrlF10;
                case "11":
                    return Shortcut.CtrlF11;
                case "12":
                    return Shortcut.CtrlF12;
                default:
                    return Shortcut.None;
            }
        }

        /// <summary>
        /// HELP shows a message and REFLASH rebuilds the menu. Any other button name is matched
        /// against item paths in system_node_hash. A match with an empty dllname is treated as a
        /// folder and its children are shown in ListSub; otherwise its resource name goes to
        /// CallForm. With no match, the button name itself is sent to CallForm. The shortcut box
        /// and ESHideShowForm use the same lookup, so a change to it should be made in all three.
        /// </summary>
        private void ToolBarItem_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
        {
            C1.Win.C1Command.C1Command c1dxObj;
            c1dxObj = (C1.Win.C1Command.C1Command)sender;

            if (c1dxObj.Name == "HELP")
            {
                MessageBox.Show("帮助系统制作中");
                return;
            }
            if (c1dxObj.Name == "REFLASH")
            {
                //重新刷新
                c1MainMenuALL.CommandLinks.Clear();
                InitAll();
                OnRefreshMenu();
                return;
            }

            // Scanning gives the same result as looking up the key directly, because path keys are
            // unique in the Hashtable.
            IDictionaryEnumerator enu2 = system_node_hash.GetEnumerator();
            string k;
            while (enu2.MoveNext())
            {
                k = enu2.Key.ToString();
                if (k == c1dxObj.Name)
                {
                    if (((ESNode)enu2.Value).dllname == "")
                    {
                        TreeNode MyNode = (TreeNode)GetHashNode(tree_node_hash, ((ESNode)enu2.Value).name);
                        BuildListSubItem(MyNode);
                        return;
                    }
                    else
                    {
                        OnCallForm(((ESNode)enu2.Value).resname, ESCommon.loginresult);
                        return;
                    }
                }
            }

            OnCallForm(c1dxObj.Name, ESCommon.loginresult);
        }

        private void PaintTitleDivisionLine(Graphics g)
        {
            return;
        }

        /// <summary>
        /// Draws a filled band under the title area, from x = 12 to 12 + TreeMain.Width and 24
        /// pixels high. Its top is at panelTitle.Height - 26, which is 110 for the designer height
        /// of 136. The top-left corner is cut at a slant 8 pixels down, and the band is shaded from
        /// top to bottom. The word MANAGE is drawn 50 pixels in from the left edge.
        /// </summary>
        private void PaintManage(Graphics g)
        {
            Color ec_start = Color.FromArgb(0, 108, 159);
            Color ec_stop = Color.FromArgb(38, 51, 68);
            float p1x = 12;
            float p1y = 24;
            float w = TreeMain.Width;
            float p2y = panelTitle.Height - p1y - 2;
            float p3x = 8;

            // Points in drawing order: bottom-left, 8 below the top on the left edge, the end of
            // the slant on the top edge, top-right, bottom-right.
            PointF[] manage_point = 
            {
                new PointF(p1x, p2y+p1y),
                new PointF(p1x, p2y+p3x),
                new PointF(p1x + float.Parse((p3x / Math.Tan(35)).ToString()), p2y),
                new PointF(p1x + w, p2y),
                new PointF(p1x + w, p2y+p1y)
            };
            
            RectangleF mf = new RectangleF(p1x, p2y, w, p1y);
            System.Drawing.Drawing2D.LinearGradientBrush manage_brush = new System.Drawing.Drawing2D.LinearGradientBrush(mf, ec_start, ec_stop, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            g.FillPolygon(manage_brush, manage_point);

            Font manage_font = new Font("04b_03b", 16);
            SolidBrush manage_fb = new SolidBrush(Color.FromArgb(226, 238, 231));
            float manage_x = p1x + 50;
            float manage_y = p2y + 2;
            float manage_w = 83;
            float manage_h = 12;
            mf = new RectangleF(manage_x, manage_y, manage_w, manage_h);
            g.DrawString("MANAGE", manage_font, manage_fb, manage_x, manage_y);            
            manage_brush.Dispose();
            manage_font.Dispose();
            manage_fb.Dispose();
        }

        private void panelTitle_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int break_line_high = 2;
            int break_line_x = 12;
            int break_line_y = panelMenu.Location.Y + panelMenu.Height + 1;
            int break_line_width = 1000;
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Pen p1 = new Pen(Brushes.Gray);
            Pen p2 = new Pen(Color.White, 2f);
            g.DrawLine(p1, break_line_x, break_line_y, break_line_x + break_line_width, break_line_y);
            g.DrawLine(p2, break_line_x, break_line_y + break_line_high, break_line_x + break_line_width, break_line_y + break_line_high);
            p1.Dispose();
            p2.Dispose();
            PaintManage(g);
        }

        /// <summary>
        /// Draws a frame in fixed coordinates that does not follow the panel size. There is a gray
        /// left edge at x = 17 and top edge at y = 12, a white top edge at y = 10, and a white
        /// right edge at x = 1007, all 2 pixels wide. The slanted divider starts at (800, 12) and
        /// ends at y = 36, with a white copy offset 2 pixels left.
        /// </summary>
        private void panelBottom_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int high = 17;
            int line_width = 5;
            int p1x = 800;
            int p1y = 12;
            float p2x = p1x - float.Parse(Math.Tan(this.mes_angle).ToString()) * 24;
            int p2y = 36;

            int p3x = 17;
            int p3y = high;
            int p4x = 12;
            int p4y = p4x;

            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            int h = this.panelBottom.Height;
            int w = this.panelBottom.Width;
            Pen p1 = new Pen(Color.Gray, line_width - 3);
            Pen p2 = new Pen(Color.White, line_width - 3);

            g.DrawLine(p1, p3x, 36, p3x, p4x);
            g.DrawLine(p1, p3x, p4x, 1007, p4x);

            g.DrawLine(p2, p3x, 10, 1007, 10);
            g.DrawLine(p2, 1007, p4x, 1007, 36);
            g.DrawLine(p1, p1x, p1y, p2x, p2y);
            g.DrawLine(p2, p1x - (line_width - 3), p1y, p2x - (line_width - 3), p2y);
            p1.Dispose();
            p2.Dispose();
        }

        private void panelToolBar_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            PaintTitleDivisionLine(g);
        }

        /// <summary>
        /// Resets both menu counters, the favourite index and every hashtable except
        /// menu_imgindex_hash. This reset is required because Hashtable.Add throws on a duplicate
        /// key when the same XML is loaded again. It also clears the tree, removing the designer's
        /// placeholder node. Callers that rebuild clear c1MainMenuALL first.
        /// </summary>
        public void InitAll()
        {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            string es_xml;
            c1CmdMenuCount = 0;
            c1CmdCount = 0;
            myfavorite_node_id = -1;
            es_context_menu = new ContextMenu();

            tree_node_hash.Clear();
            system_node_hash.Clear();
            menuhash.Clear();
            menu_hash.Clear();
            context_menu_hash.Clear();
            this.TreeMain.Nodes.Clear();
            ESCommon es_common = new ESCommon();
            es_xml = es_common.LoadInit();
            System.Console.WriteLine("初始化树" + System.DateTime.Now.ToString());
            InitTree(es_xml);
            System.Console.WriteLine("完成" + System.DateTime.Now.ToString());
            // Setting SelectedNode raises TreeMain_AfterSelect, which expands the folder and fills
            // ListSub. The Collapse that follows closes the expansion again but leaves the list
            // filled.
            if (myfavorite_node_id >= 0)
            {
                TreeMain.SelectedNode = TreeMain.Nodes[myfavorite_node_id];
                TreeMain.SelectedNode.Collapse();
            }
            else if (TreeMain.Nodes.Count > 0)
            {
                TreeMain.SelectedNode = TreeMain.Nodes[0];
                TreeMain.SelectedNode.Collapse();
            }
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
        }

        /// <summary>
        /// Lists only the direct children of node. Folders get an icon chosen by the first two
        /// letters of their name: OM gives 2, PS gives 3, PM gives 4, and any other prefix gives 0.
        /// Leaves get icon 1. For example, a folder named PS01 shows icon 3. Each item's Tag keeps
        /// the ESNode, which the double-click and right-click handlers read. A null node throws on
        /// node.Nodes.
        /// </summary>
        public void BuildListSubItem(TreeNode node)
        {
            string es_name = " ";
            ListViewItem es_list_item = new ListViewItem();
            // Clear also removes any columns, not only the items.
            ListSub.Clear();
            foreach (TreeNode MyNode in node.Nodes)
            {
                ESNode es_node = (ESNode)MyNode.Tag;
                // A child name shorter than two characters makes Substring throw, and nothing here
                // catches it.
                es_name = es_node.name.Substring(0, 2);
                if (es_node.resname == "FOLDER")
                {
                    es_list_item = ListSub.Items.Add(MyNode.Text);
                    #region 图标处理,这几个图标都可以选用
                    if (es_name == "OM")
                        es_list_item.ImageIndex = 2;
                    else if (es_name == "PS")
                        es_list_item.ImageIndex = 3;
                    else if (es_name == "PM")
                        es_list_item.ImageIndex = 4;
                    else
                        es_list_item.ImageIndex = 0;
                    #endregion
                    es_list_item.Tag = MyNode.Tag;
                }
                else
                {
                    es_list_item = ListSub.Items.Add(MyNode.Text);
                    es_list_item.ImageIndex = 1;
                    es_list_item.Tag = MyNode.Tag;
                }
                // Only access code "5" keeps the normal colour; every other code greys the item,
                // whether or not it can be opened.
                if (es_node.access != "5")
                {
                    es_list_item.ForeColor = Color.Gray;
                }
            }
        }

        /// <summary>
        /// Parses the XML and hands every ITEM element, at any depth, to XmlExtract in document
        /// order. Parents must come before their children, because the child's fathername is looked
        /// up in hashtables that earlier items filled. Malformed XML makes LoadXml throw out of
        /// this method.
        /// </summary>
        public void InitTree(string xml_parse_in)
        {
            int i, n;
            System.Xml.XmlImplementation xDoc_imp = new System.Xml.XmlImplementation();
            System.Xml.XmlDocument doc = xDoc_imp.CreateDocument();            
            TreeNode childnode = new TreeNode();
            doc.LoadXml(xml_parse_in);
            System.Xml.XmlNodeList nodeList = doc.GetElementsByTagName("ITEM");
            n = nodeList.Count;
            for (i = 0; i < n; i++)
            {
                XmlExtract(((XmlNode)nodeList.Item(i)));
            }

        }

        /// <summary>
        /// Folder nodes show desc and other nodes show resdesc, so the first Text assignment is
        /// always overwritten. The image index is 4 for MYFAVORITE, 1 for folders and 3 for leaves.
        /// A root item is added to TreeMain and any other item under the tree node found by its
        /// fathername. When the parent is absent, the lookup yields null and the Add throws.
        /// </summary>
        public TreeNode InsertTreeNode(ESNode i_es_node)
        {
            int i;
            TreeNode m_node = new TreeNode();
            m_node.Tag = i_es_node;
            m_node.Text = i_es_node.desc;

            if (i_es_node.resname == "FOLDER")
            {
                m_node.Text = i_es_node.desc;
            }
            else
            {
                m_node.Text = i_es_node.resdesc;
            }

            if (i_es_node.name == "MYFAVORITE")
            {
                m_node.ImageIndex = 4;
            }
            else if (i_es_node.resname == "FOLDER")
            {
                m_node.ImageIndex = 1;
            }
            else
            {
                m_node.ImageIndex = 3;
            }

            if (i_es_node.access != "5")
            {
                m_node.ForeColor = Color.Gray;
            }

            if (i_es_node.fathername == "root")
            {
                // TreeNodeCollection.Add returns the position of the new node among the roots; for
                // MYFAVORITE it is kept in myfavorite_node_id.
                i = TreeMain.Nodes.Add(m_node);
                if (i_es_node.name == "MYFAVORITE")
                {
                    myfavorite_node_id = i;
                }
                return m_node;
            }
            else
            {
                ((TreeNode)GetHashNode(tree_node_hash, i_es_node.fathername)).Nodes.Add(m_node);
                return m_node;
            }
        }

        public void XmlExtract(XmlNode xmlNode)
        {
            TreeNode childNode;
            ESNode es_node = new ESNode(xmlNode);
            try
            {
                childNode = InsertTreeNode(es_node);
                // The hash entries are added only after the node is placed in the tree. If the
                // parent is absent, or the name is a duplicate, the exception is written to the
                // console. The item is then missing from the tree, but it is still passed to the
                // menu builders below. system_node_hash finds a node by its path for the toolbar,
                // the shortcut box and ESHideShowForm.
                tree_node_hash.Add(es_node.name, childNode);
                system_node_hash.Add(es_node.path, es_node);
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.ToString());
            }
            // The menu is built even when tree insertion failed above. Root items become top-level
            // menus and all other items are hung under their parent.
            if (es_node.fathername == "root")
            {
                AddRootMenu(es_node);
            }
            else
            {
                AddSingleMenu(es_node);
            }
        }

        /// <summary>
        /// Creates a top-level drop-down menu named by the trimmed name and captioned by the
        /// trimmed desc, and appends it to c1MainMenuALL. It is registered in context_menu_hash and
        /// menuhash under the untrimmed name, so children must give that same string as fathername.
        /// Nothing here catches a duplicate name, so the exception ends InitTree and later items
        /// are not loaded.
        /// </summary>
        public void AddRootMenu(ESNode es_node)
        {
            C1.Win.C1Command.C1Command c1dxObj;
            string path;
            int i, j;
            c1CmdMenuCount = c1CmdMenuCount + 1;
            i = c1CmdMenuCount - 1;
            c1CmdCount = c1CmdCount + 1;
            j = c1CmdCount - 1;
            path = es_node.path;
            path = path.Substring(path.Length - 1, 1);

            c1CmdLink[j] = new C1.Win.C1Command.C1CommandLink();
            c1CmdMenu[i] = new C1.Win.C1Command.C1CommandMenu();
            c1CmdMenu[i].Name = es_node.name.Trim();
            c1CmdMenu[i].Text = es_node.desc.Trim();
            c1CmdLink[j].Command = c1CmdMenu[i];
            c1MainMenuALL.CommandLinks.Add(c1CmdLink[j]);

            c1dxObj = c1CmdMenu[i];
            context_menu_hash.Add(es_node.name, c1dxObj);

            menuhash.Add(es_node.name, c1dxObj);
        }

        /// <summary>
        /// A folder becomes a C1CommandMenu that can hold children; a leaf becomes a plain
        /// C1Command wired to menuitem_Click and recorded in menu_hash. The leaf caption is resdesc
        /// followed directly by resname: resdesc "Plan" with resname "PM10" gives "PlanPM10". When
        /// the parent lookup fails, the entries already added to menuhash and menu_hash remain.
        /// Such an unlinked leaf can then still supply a toolbar caption.
        /// </summary>
        public void AddSingleMenu(ESNode es_node)
        {
            C1.Win.C1Command.C1Command c1dxObj;
            C1.Win.C1Command.C1CommandLink c1dxLink;
            C1.Win.C1Command.C1CommandMenu c1Menu;
            int i, j;
            c1CmdMenuCount = c1CmdMenuCount + 1;
            i = c1CmdMenuCount - 1;
            c1CmdCount = c1CmdCount + 1;
            j = c1CmdCount - 1;
            try
            {
                c1CmdLink[j] = new C1.Win.C1Command.C1CommandLink();
                c1dxLink = c1CmdLink[j];
                if (es_node.resname != "FOLDER")
                {
                    c1Cmd[j] = new C1.Win.C1Command.C1Command();
                    c1dxObj = c1Cmd[j];
                }
                else
                {
                    c1CmdMenu[i] = new C1.Win.C1Command.C1CommandMenu();
                    c1dxObj = c1CmdMenu[i];
                }
                // Access code "5" enables the command and "9" or "0" disable it. Any other code
                // leaves Enabled at the command's default.
                if (es_node.access == "5")
                {
                    c1dxObj.Enabled = true;
                }
                else if (es_node.access == "9")
                {
                    c1dxObj.Enabled = false;
                }
                else if (es_node.access == "0")
                {
                    c1dxObj.Enabled = false;
                }

                // Folders are always enabled so their children can be reached, whatever their
                // access code.
                if (es_node.resname == "FOLDER")
                {
                    c1dxObj.Enabled = true;
                }

                if (es_node.resname != "FOLDER")
                {
                    c1dxObj.Name = es_node.name;
                    c1dxObj.Text = es_node.resdesc + es_node.resname;
                    c1dxObj.Click += new C1.Win.C1Command.ClickEventHandler(this.menuitem_Click);
                    c1dxLink.Command = c1dxObj;
                    menuhash.Add(es_node.name, c1dxObj);
                    menu_hash.Add(c1dxObj, es_node.resname);
                }
                else
                {
                    c1dxObj.Name = es_node.name;
                    c1dxObj.Text = es_node.desc;
                    c1dxLink.Command = c1dxObj;
                    menuhash.Add(es_node.name, c1dxObj);
                }
                // The parent must already be in menuhash and must be a C1CommandMenu, which only
                // folders create. Otherwise the cast or the null dereference throws. The catch
                // below then drops this entry, writing the exception to the console, after its
                // slot has already been used.
                c1Menu = (C1.Win.C1Command.C1CommandMenu)GetHashNode(menuhash, es_node.fathername);
                c1Menu.CommandLinks.Add(c1dxLink);
                context_menu_hash.Add(es_node.name, c1dxObj);
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.ToString());
            }
        }

        /// <summary>
        /// Finds the clicked command by reference among the menu_hash keys and sends its resource
        /// name to CallForm. Keys are unique objects, so at most one call is made even though the
        /// scan does not stop.
        /// </summary>
        public void menuitem_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
        {
            C1.Win.C1Command.C1Command c1dxObj;
            c1dxObj = (C1.Win.C1Command.C1Command)sender;
            IDictionaryEnumerator enu1 = menu_hash.GetEnumerator();
            while (enu1.MoveNext())
            {
                if (enu1.Key == c1dxObj)
                {
                    OnCallForm((string)enu1.Value, ESCommon.loginresult);
                }
            }
        }
        /// <summary>
        /// Maps item types and two-letter prefixes to image indexes. Hashtable.Add throws on a
        /// second run, so it is called once, from ES_Load.
        /// </summary>
        private void SetHashMenuImageIndex()
        {
            menu_imgindex_hash.Add("FOLDER", 0);
            menu_imgindex_hash.Add("ITEM", 1);
            menu_imgindex_hash.Add("FAVORITE", 2);
            menu_imgindex_hash.Add("SA", 5);
            menu_imgindex_hash.Add("AC", 6);
            menu_imgindex_hash.Add("OM", 7);
            menu_imgindex_hash.Add("PM", 8);
            menu_imgindex_hash.Add("QM", 9);
            menu_imgindex_hash.Add("PS", 10);
            menu_imgindex_hash.Add("SM", 11);
            menu_imgindex_hash.Add("TM", 12);
            menu_imgindex_hash.Add("YM", 13);
            menu_imgindex_hash.Add("MM", 14);
            menu_imgindex_hash.Add("HM", 15);
            menu_imgindex_hash.Add("SI", 16);
            menu_imgindex_hash.Add("IP", 17);
            menu_imgindex_hash.Add("OP", 18);
            menu_imgindex_hash.Add("IR", 19);
            menu_imgindex_hash.Add("DM", 20);
            menu_imgindex_hash.Add("EM", 21);
            menu_imgindex_hash.Add("EP", 22);
        }
     
        /// <summary>
        /// The Hashtable indexer returns null for a missing key rather than throwing. Callers that
        /// cast and dereference the result fail there instead.
        /// </summary>
        public object GetHashNode(Hashtable i_hash, string i_key)
        {
            return i_hash[i_key];
        }

        /// <summary>
        /// Runs when Enter is pressed in the shortcut box; the designer sets the box to upper case
        /// with a length of 10. The typed text is matched against item paths: a folder fills
        /// ListSub and an item goes to CallForm. With no match, the raw text is sent to CallForm as
        /// a form name.
        /// </summary>
        private void efLT_short_cut_DoEnterPress(object sender, EventArgs e)
        {
            IDictionaryEnumerator enu3 = system_node_hash.GetEnumerator();
            while (enu3.MoveNext())
            {
                if (enu3.Key.ToString() == efLT_short_cut.EFEnterText)
                {
                    if (((ESNode)enu3.Value).dllname == "")
                    {
                        TreeNode MyNode = (TreeNode)GetHashNode(tree_node_hash, ((ESNode)enu3.Value).name);
                        BuildListSubItem(MyNode);
                        return;
                    }
                    else
                    {
                        OnCallForm(((ESNode)enu3.Value).resname, ESCommon.loginresult);
                        return;
                    }
                }
            }
            OnCallForm(efLT_short_cut.EFEnterText, ESCommon.loginresult);
        }

        private void ES_Load(object sender, EventArgs e)
        {
            // Stretches the menu strip to the primary screen width minus its left offset on both
            // sides. For example, a 1280-pixel screen with X = 16 gives 1248.
            panelMenu.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - panelMenu.Location.X * 2;
            SetHashMenuImageIndex();
			string host = Dns.GetHostName();
			string myIP = "";
			try
			{
				// Takes the first address the resolver lists for this host. Any failure is ignored
				// and leaves the address text empty in the welcome line.
				myIP = Dns.GetHostByName(Dns.GetHostName()).AddressList[0].ToString();
			}
			catch
			{}
            labelWelcome.Text = "欢迎[" + host.ToUpper() + "][" + myIP + "]使用[" + EF.EF_Args.epEname.ToUpper() + "]系统";
            labelSubSystem.Text = "";
            // The menu must exist first, because BuildMainToolBar reads menu_hash for its button
            // captions.
            this.InitAll();
            this.BuildMainToolBar();
		}

        /// <summary>
        /// Switches itself off on the first tick so it acts once. It then opens the form named by
        /// ESLogin.ipHideFormName only when that name is longer than three characters: "ABC" is
        /// ignored and "ABCD" is opened.
        /// </summary>
        private void timerShowHideForm_Tick(object sender, EventArgs e)
        {
            timerShowHideForm.Enabled = false;
            if (ESLogin.ipHideFormName.Length > 3)
                ESHideShowForm(ESLogin.ipHideFormName);
        }
        
        /// <summary>
        /// Public entry that opens an item by path, using the same lookup as the toolbar and
        /// shortcut box. If system_node_hash has not been filled yet, the name goes straight to
        /// CallForm.
        /// </summary>
        public void ESHideShowForm(string ipFormEname)
        {
            IDictionaryEnumerator enu1 = system_node_hash.GetEnumerator();
            while (enu1.MoveNext())
            {
                if (enu1.Key.ToString() == ipFormEname)
                {
                    if (((ESNode)enu1.Value).dllname == "")
                    {
                        TreeNode MyNode = (TreeNode)GetHashNode(tree_node_hash, ((ESNode)enu1.Value).name);
                        BuildListSubItem(MyNode);
                        return;
                    }
                    else
                    {
                        OnCallForm(((ESNode)enu1.Value).resname, ESCommon.loginresult);
                        return;
                    }
                }
            }
            OnCallForm(ipFormEname, ESCommon.loginresult);
            return;
        }
        /// <summary>
        /// Selecting a leaf only sets its selected icon to 3 and leaves ListSub as it was.
        /// Selecting a folder expands it, shows its children in ListSub and, for a root folder,
        /// puts its text in the bottom-right label.
        /// </summary>
        private void TreeMain_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode MyNode = TreeMain.SelectedNode;
            ESNode es_node = (ESNode)MyNode.Tag;
            if (es_node.resname != "FOLDER")
            {
                MyNode.SelectedImageIndex = 3;
                return;
            }
            else
            {
                // TreeNode.Nodes is a collection object, so this test passes for every folder,
                // even one with no children.
                if (TreeMain.SelectedNode.Nodes != null)
                {
                    MyNode.Expand();
                }
            }

            if (es_node.fathername == "root")
            {
                this.labelSubSystem.Text = MyNode.Text;
            }
            this.ListSub.Items.Clear();
            BuildListSubItem(TreeMain.SelectedNode);
        }

        /// <summary>
        /// Only leaves open on double-click; a folder's children were already listed by
        /// AfterSelect.
        /// </summary>
        private void TreeMain_DoubleClick(object sender, EventArgs e)
        {
            ESNode es_node = (ESNode)TreeMain.SelectedNode.Tag;
            if (es_node.resname != "FOLDER")
            {
                OnCallForm(es_node.resname, ESCommon.loginresult);
            }
        }

        /// <summary>
        /// Double-clicking a folder in the list drills down into its children without changing the
        /// tree selection or the subsystem label. Double-clicking an item sends its resource name
        /// to CallForm.
        /// </summary>
        private void ListSub_DoubleClick(object sender, EventArgs e)
        {
            //双击事件处理
            if (ListSub.FocusedItem == null)
            {
                return;
            }
            ESNode es_node = (ESNode)ListSub.FocusedItem.Tag;
            if (es_node.resname == "FOLDER")
            {
                ListSub.Items.Clear();
                TreeNode MyNode = (TreeNode)GetHashNode(tree_node_hash, es_node.name);
                BuildListSubItem(MyNode);
            }
            else
            {
                OnCallForm(es_node.resname, ESCommon.loginresult);
            }
        }

        /// <summary>
        /// Only a right-button release over a focused item opens the context menu for that item.
        /// </summary>
        private void ListSub_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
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
        /// Builds a new command holder and context menu on every right click. Copy, paste and
        /// delete are always disabled. The two favourite commands put the item's resource name
        /// between square brackets in their captions. Their click and state handlers read it back
        /// by splitting on '[' and ']' and taking element 1, so "x[PM10]y" yields "PM10". A
        /// resource name that itself contains a bracket would shift that element. Any exception is
        /// written to the console and no menu is shown.
        /// </summary>
        public void BuildRightMenu(ESNode es_node, MouseEventArgs e)
        {
            try
            {
                C1.Win.C1Command.C1CommandHolder ch = new C1.Win.C1Command.C1CommandHolder();

                ch.ImageList = this.imageListListSub;
                C1.Win.C1Command.C1Command cut = ch.CreateCommand();
                cut.Text = "复制(&Y)";
                cut.Shortcut = Shortcut.CtrlC;
                cut.ImageIndex = 1;
                cut.Enabled = false;

                C1.Win.C1Command.C1Command paste = ch.CreateCommand();
                paste.Text = "粘贴(&P)";
                paste.Shortcut = Shortcut.CtrlV;
                paste.ImageIndex = 2;
                paste.Enabled = false;
                
                C1.Win.C1Command.C1Command delete = ch.CreateCommand();
                delete.Text = "删除(&D)";
                delete.Shortcut = Shortcut.CtrlD;
                delete.ImageIndex = 0;
                delete.Enabled = false;

                C1.Win.C1Command.C1Command fav = ch.CreateCommand();
                fav.Text = "添加[" + es_node.resname + "]到收藏夹(&F)";
                fav.Shortcut = Shortcut.CtrlF;
                fav.ImageIndex = 3;
                fav.Click += new C1.Win.C1Command.ClickEventHandler(C1clickFav);
                fav.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(C1queryFav);
                
                C1.Win.C1Command.C1Command fav_del = ch.CreateCommand();
                fav_del.Text = "删除[" + es_node.resname + "]从收藏夹(&C)";
                fav_del.Shortcut = Shortcut.CtrlG;
                fav_del.ImageIndex = 0;
                fav_del.Click += new C1.Win.C1Command.ClickEventHandler(C1clickFavDel);
                fav_del.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(C1queryFavDel);

                C1.Win.C1Command.C1ContextMenu c1ContextMenu = ch.CreateCommand(typeof(C1.Win.C1Command.C1ContextMenu)) as C1.Win.C1Command.C1ContextMenu;
                c1ContextMenu.CommandLinks.Add(new C1.Win.C1Command.C1CommandLink(cut));
                c1ContextMenu.CommandLinks.Add(new C1.Win.C1Command.C1CommandLink(paste));
                c1ContextMenu.CommandLinks.Add(new C1.Win.C1Command.C1CommandLink(delete));
                C1.Win.C1Command.C1CommandLink cl_add_fav = new C1.Win.C1Command.C1CommandLink(fav);
                // Delimiter draws a separator line above the favourite commands.
                cl_add_fav.Delimiter = true;
                c1ContextMenu.CommandLinks.Add(cl_add_fav);
                C1.Win.C1Command.C1CommandLink cl_del_fav = new C1.Win.C1Command.C1CommandLink(fav_del);
                c1ContextMenu.CommandLinks.Add(cl_del_fav);          
                c1ContextMenu.ShowContextMenu(ListSub, new System.Drawing.Point(e.X, e.Y));
            }
            catch (Exception ee)
            {
                System.Console.WriteLine(ee.ToString());
            }
        }

        private void C1queryPaste(object sender, C1.Win.C1Command.CommandStateQueryEventArgs e)
        {
            e.Enabled = System.Windows.Forms.Clipboard.GetDataObject().GetDataPresent(DataFormats.Text);
        }

        /// <summary>
        /// Enables "add to favourites" from the tree selection, not from the list item. It is
        /// disabled when the item is itself a folder, whose bracketed name reads FOLDER, compared
        /// without case. It is also disabled when the selected tree node is MYFAVORITE or a leaf
        /// directly under it. In every other case it is enabled.
        /// </summary>
        private void C1queryFav(object sender, C1.Win.C1Command.CommandStateQueryEventArgs e)
        {
            ESNode es_node = (ESNode)TreeMain.SelectedNode.Tag;
           
            C1.Win.C1Command.C1Command cd = (C1.Win.C1Command.C1Command)sender;
            string sep = "[]";
            char[] spl = sep.ToCharArray();
            string[] args4 = cd.Text.Split(spl);
            string fn = args4[1];



            if (fn.ToUpper() == "FOLDER")
            {
                e.Enabled = false;
                return;
            }
            if (es_node.resname == "FOLDER")
            {
                if (es_node.name == "MYFAVORITE")
                {
                    e.Enabled = false;
                    return;
                }
                e.Enabled = true;
                return;
            }
            if (es_node.fathername == "MYFAVORITE")
            {
                e.Enabled = false;
                return;
            }
            e.Enabled = true;
        }

        /// <summary>
        /// The mirror of C1queryFav: "remove from favourites" is enabled only when the selected
        /// tree node is MYFAVORITE itself or a leaf whose parent is MYFAVORITE.
        /// </summary>
        private void C1queryFavDel(object sender, C1.Win.C1Command.CommandStateQueryEventArgs e)
        {
            ESNode es_node = (ESNode)TreeMain.SelectedNode.Tag;

            if (es_node.resname == "FOLDER")
            {
                if (es_node.name == "MYFAVORITE")
                {
                    e.Enabled = true;
                    return;
                }
                e.Enabled = false;
                return;
            }
            if (es_node.fathername == "MYFAVORITE")
            {
                e.Enabled = true;
                return;
            }
            e.Enabled = false;
        }

        /// <summary>
        /// Sends one row holding the user id and the bracketed form name to the eslike_ins service;
        /// the call's result is not checked. If the user agrees, it rebuilds the menu the same way
        /// as REFLASH, clearing c1MainMenuALL before InitAll. The toolbar is left unchanged.
        /// </summary>
        private void C1clickFav(object sender, C1.Win.C1Command.ClickEventArgs e)
        {
            C1.Win.C1Command.C1Command cd = (C1.Win.C1Command.C1Command)sender;
            string sep = "[]";
            char[] spl = sep.ToCharArray();
            string[] args4 = cd.Text.Split(spl);
            string fn = args4[1];

            EI.EIInfo info = new EI.EIInfo();
            info.SetColName(1, "userid");
            info.SetColName(2, "form_name");
            info.SetColVal(1, 1, ESCommon.es_userid);
            info.SetColVal(1, 2, fn);
            EI.EITuxedo.CallService("eslike_ins", info);
            DialogResult result = MessageBox.Show("新增完成，是否重新刷新菜单？", "ES", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                c1MainMenuALL.CommandLinks.Clear();
                InitAll();
                OnRefreshMenu();
            }
        }

        /// <summary>
        /// Same flow as C1clickFav, but the row goes to eslike_del, which removes the form from
        /// this user's favourites before the optional rebuild.
        /// </summary>
        private void C1clickFavDel(object sender, C1.Win.C1Command.ClickEventArgs e)
        {
            C1.Win.C1Command.C1Command cd = (C1.Win.C1Command.C1Command)sender;
            string sep = "[]";
            char[] spl = sep.ToCharArray();
            string[] args4 = cd.Text.Split(spl);
            string fn = args4[1];

            EI.EIInfo info = new EI.EIInfo();
            info.SetColName(1, "userid");
            info.SetColName(2, "form_name");
            info.SetColVal(1, 1, ESCommon.es_userid);
            info.SetColVal(1, 2, fn);
            EI.EITuxedo.CallService("eslike_del", info);
            DialogResult result = MessageBox.Show("删除完成，是否重新刷新菜单？", "ES", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                c1MainMenuALL.CommandLinks.Clear();
                InitAll();
                OnRefreshMenu();
            }
        }		
	}
}
