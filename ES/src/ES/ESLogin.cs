/*
 * A borderless, shaped login window collects a user id and password and sends them as an XML
 * REQUEST/LOGIN document to the "eslogin" service through EI.EITuxedo.CallService. The visible
 * password box only ever shows asterisks, while the hidden efTextBoxPassword1 builds up the real
 * characters, and every login trigger passes that hidden text to ESCheckUserPasswd. On return code
 * "0" the user is stored in ESCommon statics. Before the form closes with ESCommon.es_login set,
 * ESNewPass may force a password change, or ESChoiceZT may pick one value from a '|'-separated
 * list. Other codes show a message or, for 20003, also open ESNewPass.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml; 

namespace ES
{
	/// <summary>
	/// Summary description for ESLogin.
	/// </summary>

public class ESLogin : System.Windows.Forms.Form
	{
		private EF.EFButton efButtonLogin;
		public static string ipHideFormName =" ";
		private EF.EFButton  efButtonExit;
		private System.Windows.Forms.CheckBox checkBox1;
		private EF.EFLabel efLabel_project_cname;
		private EF.EFLabel efLabel_project_ename;
		private EF.EFLabel  efLabel_project_address;
		private System.Windows.Forms.ImageList imageList_exit;
		private System.Windows.Forms.ImageList imageList_enter;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox Login;
		private System.Windows.Forms.PictureBox Exit;
		private EF.EFTextBox efTextBoxUserId1;
		/// <summary>
		/// Hidden box that holds the real password typed into efTextBoxPassword, kept in step by
		/// efTextBoxPassword_KeyPress.
		/// </summary>
		private EF.EFTextBox efTextBoxPassword1;
		private System.Windows.Forms.TextBox efTextBoxUserId;
		private System.Windows.Forms.TextBox  efTextBoxPassword;
		private System.ComponentModel.IContainer components;

		public ESLogin()
		{
		
            // Exceptions from the designer setup are written to the console instead of being
            // thrown, and the shaping step below still runs.
            try	
            {
				InitializeComponent();
            }
			catch (Exception  exp)
			{
				Console.WriteLine (exp.ToString());
			}
		


			try
			{
				//窗体的异形处理
				System.Drawing.PointF[] curvePoints = {new System.Drawing.PointF(0,9.5F), new System.Drawing.PointF(12.5F,0), new System.Drawing.PointF(585,0), 								new System.Drawing.PointF(585,337), new System.Drawing.PointF(568,349), new System.Drawing.PointF(0,349)};
				// The six points trace a 585 by 349 outline with the top-left corner cut from
				// (0,9.5) to (12.5,0) and the bottom-right from (585,337) to (568,349); assigning
				// the region clips the window to that outline.
				System.Drawing.Drawing2D.GraphicsPath myGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Alternate);
				myGraphicsPath.AddPolygon(curvePoints);
				this.Region = new System.Drawing.Region(myGraphicsPath);
				myGraphicsPath.Dispose();
				// Double buffering with all painting in WM_PAINT and user paint lets ESLogin_Paint
				// draw the frame off-screen in one pass.
				this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint,true);
				this.UpdateStyles();
			}
			catch (Exception exp)
			{
				Console.WriteLine (exp.ToString());
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components owns the two ImageLists created with it, so disposing it releases
				// them.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{	
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ESLogin));
			this.efButtonLogin = new EF.EFButton();
			this.efButtonExit = new EF.EFButton();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.efLabel_project_cname = new EF.EFLabel();
			this.efLabel_project_ename = new EF.EFLabel();
			this.efTextBoxUserId1 = new EF.EFTextBox();
			this.efTextBoxPassword1 = new EF.EFTextBox();
			this.efLabel_project_address = new EF.EFLabel();
			this.imageList_exit = new System.Windows.Forms.ImageList(this.components);
			this.imageList_enter = new System.Windows.Forms.ImageList(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.Login = new System.Windows.Forms.PictureBox();
			this.Exit = new System.Windows.Forms.PictureBox();
			this.efTextBoxUserId = new System.Windows.Forms.TextBox();
			this.efTextBoxPassword = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// efButtonLogin
			// 
			this.efButtonLogin.BackColor = System.Drawing.Color.FromArgb(0, 236, 233, 216);
			this.efButtonLogin.DialogResult = System.Windows.Forms.DialogResult.None;
			this.efButtonLogin.EnabledEx = false;
			this.efButtonLogin.FnNo = 0;
			this.efButtonLogin.Font = new System.Drawing.Font("宋体", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.efButtonLogin.ForeColor = System.Drawing.SystemColors.Control;
			this.efButtonLogin.Hint = "";
			this.efButtonLogin.Image = ((System.Drawing.Image)(resources.GetObject("efButtonLogin.Image")));
			this.efButtonLogin.Location = new System.Drawing.Point(360, 205);
			this.efButtonLogin.Name = "efButtonLogin";
			this.efButtonLogin.Size = new System.Drawing.Size(55, 25);
			this.efButtonLogin.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.efButtonLogin.TabIndex = 6;
			this.efButtonLogin.TabStop = false;
			this.efButtonLogin.Text = "登录";
			this.efButtonLogin.Visible = false;
			this.efButtonLogin.Click += new System.EventHandler(this.cmd_login_Click);
			// 
			// efButtonExit
			// 
			this.efButtonExit.BackColor = System.Drawing.Color.FromArgb(0, 236, 233, 216);
			this.efButtonExit.DialogResult = System.Windows.Forms.DialogResult.None;
			this.efButtonExit.EnabledEx = false;
			this.efButtonExit.FnNo = 0;
			this.efButtonExit.Font = new System.Drawing.Font("宋体", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.efButtonExit.Hint = "";
			this.efButtonExit.Image = ((System.Drawing.Image)(resources.GetObject("efButtonExit.Image")));
			this.efButtonExit.Location = new System.Drawing.Point(360, 241);
			this.efButtonExit.Name = "efButtonExit";
			this.efButtonExit.Size = new System.Drawing.Size(55, 25);
			this.efButtonExit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.efButtonExit.TabIndex = 1;
			this.efButtonExit.TabStop = false;
			this.efButtonExit.Text = "退出";
			this.efButtonExit.Visible = false;
			this.efButtonExit.Click += new System.EventHandler(this.efButtonExit_Click);
			// 
			// checkBox1
			// 
			this.checkBox1.BackColor = System.Drawing.Color.Transparent;
			this.checkBox1.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.checkBox1.ForeColor = System.Drawing.Color.DarkSlateGray;
			this.checkBox1.Location = new System.Drawing.Point(328, 280);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(93, 24);
			this.checkBox1.TabIndex = 7;
			this.checkBox1.Text = " 修改密码";
			// 
			// efLabel_project_cname
			// 
			this.efLabel_project_cname.BackColor = System.Drawing.Color.Transparent;
			this.efLabel_project_cname.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.efLabel_project_cname.ForeColor = System.Drawing.SystemColors.ControlText;
			this.efLabel_project_cname.Location = new System.Drawing.Point(68, 11);
			this.efLabel_project_cname.Name = "efLabel_project_cname";
			this.efLabel_project_cname.Size = new System.Drawing.Size(512, 20);
			this.efLabel_project_cname.TabIndex = 11;
			this.efLabel_project_cname.Text = "冶金工业MES(MES-RAM-IPS)研究";
			this.efLabel_project_cname.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.efLabel_project_cname.DoubleClick += new System.EventHandler(this.efLabel_project_cname_DoubleClick);
			// 
			// efLabel_project_ename
			// 
			this.efLabel_project_ename.BackColor = System.Drawing.Color.Transparent;
			this.efLabel_project_ename.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.efLabel_project_ename.ForeColor = System.Drawing.Color.Black;
			this.efLabel_project_ename.Location = new System.Drawing.Point(496, 37);
			this.efLabel_project_ename.Name = "efLabel_project_ename";
			this.efLabel_project_ename.Size = new System.Drawing.Size(80, 20);
			this.efLabel_project_ename.TabIndex = 12;
			this.efLabel_project_ename.Text = "BSM1";
			this.efLabel_project_ename.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// efTextBoxUserId1
			// 
			this.efTextBoxUserId1.EFEname = null;
			this.efTextBoxUserId1.EFLeaveExpression = ".*";
			this.efTextBoxUserId1.EFLen = 32767;
			this.efTextBoxUserId1.Font = new System.Drawing.Font("Arial", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.efTextBoxUserId1.Location = new System.Drawing.Point(48, 240);
			this.efTextBoxUserId1.Multiline = true;
			this.efTextBoxUserId1.Name = "efTextBoxUserId1";
			this.efTextBoxUserId1.Size = new System.Drawing.Size(104, 27);
			this.efTextBoxUserId1.TabIndex = 98;
			this.efTextBoxUserId1.Text = "admin/mes";
			this.efTextBoxUserId1.Visible = false;
			this.efTextBoxUserId1.DoEnterPress += new EF.EFTextBox.EFEnterPressEventHandler(this.cmd_login_Click);
			// 
			// efTextBoxPassword1
			// 
			this.efTextBoxPassword1.EFEname = null;
			this.efTextBoxPassword1.EFLeaveExpression = ".*";
			this.efTextBoxPassword1.EFLen = 32767;
			this.efTextBoxPassword1.Font = new System.Drawing.Font("Arial", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.efTextBoxPassword1.Location = new System.Drawing.Point(48, 272);
			this.efTextBoxPassword1.Multiline = true;
			this.efTextBoxPassword1.Name = "efTextBoxPassword1";
			this.efTextBoxPassword1.Size = new System.Drawing.Size(104, 27);
			this.efTextBoxPassword1.TabIndex = 99;
			this.efTextBoxPassword1.Text = "******";
			this.efTextBoxPassword1.Visible = false;
			this.efTextBoxPassword1.DoEnterPress += new EF.EFTextBox.EFEnterPressEventHandler(this.cmd_login_Click);
			// 
			// efLabel_project_address
			// 
			this.efLabel_project_address.BackColor = System.Drawing.Color.Transparent;
			this.efLabel_project_address.Font = new System.Drawing.Font("黑体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.efLabel_project_address.ForeColor = System.Drawing.Color.Black;
			this.efLabel_project_address.Location = new System.Drawing.Point(8, 312);
			this.efLabel_project_address.Name = "efLabel_project_address";
			this.efLabel_project_address.Size = new System.Drawing.Size(216, 24);
			this.efLabel_project_address.TabIndex = 12;
			this.efLabel_project_address.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// imageList_exit
			// 
			this.imageList_exit.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_exit.ImageSize = new System.Drawing.Size(56, 27);
			this.imageList_exit.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_exit.ImageStream")));
			this.imageList_exit.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList_enter
			// 
			this.imageList_enter.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList_enter.ImageSize = new System.Drawing.Size(56, 27);
			this.imageList_enter.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_enter.ImageStream")));
			this.imageList_enter.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(184, 204);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(42, 27);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 13;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(184, 240);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(42, 27);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox2.TabIndex = 13;
			this.pictureBox2.TabStop = false;
			// 
			// Login
			// 
			this.Login.BackColor = System.Drawing.Color.Transparent;
			this.Login.Image = ((System.Drawing.Image)(resources.GetObject("Login.Image")));
			this.Login.Location = new System.Drawing.Point(360, 204);
			this.Login.Name = "Login";
			this.Login.Size = new System.Drawing.Size(56, 27);
			this.Login.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.Login.TabIndex = 13;
			this.Login.TabStop = false;
			this.Login.Click += new System.EventHandler(this.cmd_login_Click);
			this.Login.MouseEnter += new System.EventHandler(this.Login_MouseEnter);
			this.Login.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Login_MouseUp);
			this.Login.MouseLeave += new System.EventHandler(this.Login_MouseLeave);
			this.Login.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Login_MouseDown);
			// 
			// Exit
			// 
			this.Exit.BackColor = System.Drawing.Color.Transparent;
			this.Exit.Image = ((System.Drawing.Image)(resources.GetObject("Exit.Image")));
			this.Exit.Location = new System.Drawing.Point(360, 240);
			this.Exit.Name = "Exit";
			this.Exit.Size = new System.Drawing.Size(56, 27);
			this.Exit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.Exit.TabIndex = 13;
			this.Exit.TabStop = false;
			this.Exit.Click += new System.EventHandler(this.efButtonExit_Click);
			this.Exit.MouseEnter += new System.EventHandler(this.Exit_MouseEnter);
			this.Exit.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Exit_MouseUp);
			this.Exit.MouseLeave += new System.EventHandler(this.Exit_MouseLeave);
			this.Exit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Exit_MouseDown);
			// 
			// efTextBoxUserId
			// 
			this.efTextBoxUserId.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.efTextBoxUserId.Location = new System.Drawing.Point(240, 200);
			this.efTextBoxUserId.MaxLength = 8;
			this.efTextBoxUserId.Name = "efTextBoxUserId";
			this.efTextBoxUserId.Size = new System.Drawing.Size(104, 26);
			this.efTextBoxUserId.TabIndex = 1;
			this.efTextBoxUserId.Text = "admin/mes";
			// 
			// efTextBoxPassword
			// 
			this.efTextBoxPassword.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.efTextBoxPassword.Location = new System.Drawing.Point(240, 240);
			this.efTextBoxPassword.MaxLength = 12;
			this.efTextBoxPassword.Name = "efTextBoxPassword";
			this.efTextBoxPassword.PasswordChar = '*';
			this.efTextBoxPassword.Size = new System.Drawing.Size(104, 26);
			this.efTextBoxPassword.TabIndex = 0;
			this.efTextBoxPassword.Text = "*****";
			this.efTextBoxPassword.WordWrap = false;
			this.efTextBoxPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.efTextBoxPassword_KeyPress);
			// 
			// ESLogin
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(584, 344);
			this.Controls.Add(this.efTextBoxPassword);
			this.Controls.Add(this.efTextBoxUserId);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.efTextBoxPassword1);
			this.Controls.Add(this.efTextBoxUserId1);
			this.Controls.Add(this.efLabel_project_ename);
			this.Controls.Add(this.efLabel_project_cname);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.efLabel_project_address);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.Login);
			this.Controls.Add(this.Exit);
			this.Controls.Add(this.efButtonLogin);
			this.Controls.Add(this.efButtonExit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.Name = "ESLogin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "x";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ESLogin_Closing);
			this.Load += new System.EventHandler(this.ESLogin_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ESLogin_Paint);
			this.ResumeLayout(false);
		}

		
		/// <summary>
		/// Writes REQUEST containing LOGIN, which holds USERID and KEYVALUE elements; the caller
		/// creates and closes the writer.
		/// </summary>
		static void WriteQuote(XmlWriter writer, string  id, string key)
		{
			writer.WriteStartElement("REQUEST");
				writer.WriteStartElement("LOGIN");
					writer.WriteElementString("USERID", id);
					writer.WriteElementString("KEYVALUE", key);
				writer.WriteEndElement();
			writer.WriteEndElement();
		}

        /// <summary>
        /// Masks the password by hand: each printable key appends '*' to the visible box and the
        /// real character to efTextBoxPassword1. For example, typing "ab" then Backspace goes from
        /// "**"/"ab" to "*"/"a".
        /// </summary>
        private void efTextBoxPassword_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Enter (13) starts the login check and returns before e.Handled is set.
            if (e.KeyChar ==(char)13)
            {
             this.cmd_login_Click(sender, null);
             return;
            }

            string shown;
            string typed;

            shown = this.efTextBoxPassword.Text;
            typed = this.efTextBoxPassword1.Text;

            // The whole password selected, as a failed login leaves it, is replaced by what is typed.
            if (shown.Length > 0 && this.efTextBoxPassword.SelectionLength == shown.Length)
            {
                shown = "";
                typed = "";
                this.efTextBoxPassword.Text = "";
                this.efTextBoxPassword1.Text = "";
            }

            // Backspace (8) removes the last character from each box separately, and an empty box
            // is left as it is.
            if (e.KeyChar == (char)8)
            {
                if (shown.Length > 0)
                { this.efTextBoxPassword.Text = shown.Substring(0, shown.Length - 1); }

                if (typed.Length > 0)
                { this.efTextBoxPassword1.Text = typed.Substring(0, typed.Length - 1); }
            }
            else if (!char.IsControl(e.KeyChar))
            {
                this.efTextBoxPassword.Text = this.efTextBoxPassword.Text + "*";
                this.efTextBoxPassword1.Text = this.efTextBoxPassword1.Text + e.KeyChar; 
            }

            //将光标置于最后
            this.efTextBoxPassword.SelectionStart =this.efTextBoxPassword.Text.Length;
            this.efTextBoxPassword.SelectionLength =this.efTextBoxPassword.Text.Length;
            // Marking the key handled stops the TextBox from inserting the raw character, so the
            // visible box holds only what this method writes.
            e.Handled = true;
            

        }

		/// <summary>
		/// The Login picture, the hidden login button, Enter in both hidden boxes and Enter in the
		/// password box all end here, pairing the visible user id with the hidden real password.
		/// </summary>
		private void  cmd_login_Click(object sender, System.EventArgs e)
		{
            this.ESCheckUserPasswd(this.efTextBoxUserId.Text, this.efTextBoxPassword1.Text);
			
		}

		public void ESCheckUserPasswd(string user_name, string user_passwd)
		{
			//验证用户名与口令
			string xml_string;
			string recvbuf;

			// A user id containing any space is rejected and selected for retyping before any
			// request is built.
			for (int i=0; i<user_name.Length; i++)
			{
				if (user_name[i]==' ')
				{
					MessageBox.Show("用户名["+user_name+"]存在空格，请重新输入！","警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					this.efTextBoxUserId.Focus();
					this.efTextBoxUserId.SelectAll();
					return;
				}
			}
				
            
			System.IO.StringWriter sw = new System.IO.StringWriter();
			XmlTextWriter writer = new XmlTextWriter(sw);
			writer.Formatting = Formatting.Indented;
			WriteQuote(writer,user_name,user_passwd);
			xml_string=sw.ToString();  
			writer.Close(); 
			// A null reply is treated as a failed login and leaves the form open.
			recvbuf = EI.EITuxedo.CallService("eslogin", xml_string);
			if (recvbuf == null)
			{
				MessageBox.Show("登录失败!请重试....", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		
			Console.WriteLine(recvbuf); 
    
			XmlImplementation xmlDom=new XmlImplementation(); 
			XmlDocument root=xmlDom.CreateDocument(); 
			root.LoadXml(recvbuf); 
			XmlNodeList nodeList=root.GetElementsByTagName("LOGIN"); 
		
			// The return code is the text of the first child of the first LOGIN element in the
			// reply; child 1 holds the user name and child 4, when present, holds the choice list.
			string returncode= nodeList.Item(0).ChildNodes.Item(0).InnerText; 
			//如果返回success

			if (returncode == "0")
			{
				ESCommon.loginresult = user_name;
				ESCommon.es_userid = user_name;
				ESCommon.es_username = nodeList.Item(0).ChildNodes.Item(1).InnerText;
						
				// A password equal to the user id opens ESNewPass, and the new key from
				// ESCommon.es_key goes into the hidden box. The method returns without logging in,
				// so the user must submit again.
				if (ESCommon.es_userid == user_passwd.Trim())
				{
					ESCommon.es_comment="注意: 密码无效,密码和登陆的用户名相同,请修改密码!!!"; 

					ESNewPass es_fpasswd=new ESNewPass();
					es_fpasswd.ShowDialog();
					es_fpasswd.Dispose();
					this.efTextBoxPassword1.Text =  ESCommon.es_key;
					return ;
				}
						
				if (checkBox1.Checked == true)
				{
					ESCommon.es_comment="登陆的用户,强制修改密码"; 
					
					ESNewPass es_fpasswd=new ESNewPass();
					es_fpasswd.ShowDialog();
					es_fpasswd.Dispose();
					this.efTextBoxPassword1.Text =  ESCommon.es_key;
					this.checkBox1.Checked = false;
					return;

				}
						
				string jf_result;
							
				// Any result other than the exact string "SUCCESS" forces a password change, and
				// both boxes then receive ESCommon.es_key.
				jf_result = ESCommon.ESUserPasswordCheck(user_passwd);
				if( jf_result !="SUCCESS")
				{
					ESCommon.es_comment="登陆的用户,强制修改密码"; 
					
					ESNewPass es_fpasswd=new ESNewPass();
					es_fpasswd.ShowDialog();
					es_fpasswd.Dispose();
					this.efTextBoxPassword.Text =  ESCommon.es_key;
					this.efTextBoxPassword1.Text =  ESCommon.es_key;
					this.checkBox1.Checked = false;
					return;

				}

                Console.WriteLine("**************["+ nodeList.Item(0).ChildNodes.Count.ToString()+"]*************");

				// More than four children means index 4 exists.
				if ( nodeList.Item(0).ChildNodes.Count > 4)
				{
					string char_info;
					string []char_info1;
					char_info="";
					   
					char_info = nodeList.Item(0).ChildNodes.Item(4).InnerText.Trim();
					// An empty value or "NO" skips the choice step.
					if (char_info.Length != 0 && char_info !="NO" )
					{
						// "A" alone goes straight into common_parameter_10, while "A|B" splits
						// into two entries and opens ESChoiceZT with the full string.
						char_info1 = char_info.Split('|');
						if (char_info1.Length == 1)
						{
							EF.EF_Args.common_parameter_10  = char_info1[0];
						}
						else
						{
							ESChoiceZT  es_form_choice=new ESChoiceZT();
							es_form_choice.char_zt_info = char_info;
							es_form_choice.ShowDialog();
							es_form_choice.Dispose();
						}

						// If no value was chosen, the method returns and the form stays open
						// without a login.
						if (EF.EF_Args.common_parameter_10.Trim().Length == 0)
						{
							return;
						}

					}
				}
				// In this form, es_login is set to true only here and in
				// efLabel_project_cname_DoubleClick.
				ESCommon.es_login=true;
				this.Close();

			}	
			else
			{
				switch(returncode)
				{
					// Code "1" and any unlisted code fail without showing a message.
					case "1":
						break;
					case "2003":
						MessageBox.Show("登陆失败! 密码不正确 ", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					case "10004":
						MessageBox.Show("登陆失败! 用户不存在 ", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					case "10005":
						MessageBox.Show("登陆失败! 用户无效 ", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					case "20001":
						MessageBox.Show("登陆失败! 数据库操作失败 ", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					case "20002":
						MessageBox.Show("登陆失败! 系统内存错误 ", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					case "20003":
						// ESNewPass changes the password of ESCommon.es_userid.
						ESCommon.es_userid = user_name;
						ESCommon.es_comment = "登陆的用户过期,强制修改密码";
						ESNewPass es_fpasswdg = new ESNewPass();
						es_fpasswdg.ShowDialog();
						es_fpasswdg.Dispose();
						this.efTextBoxPassword1.Text = ESCommon.es_key;
						this.checkBox1.Checked = false;
						break;

					default :
						break;
				}
				// Leaving the whole password selected makes the next key press clear both boxes in
				// efTextBoxPassword_KeyPress.
				this.efTextBoxPassword.SelectAll();
 
			}
		}


        /// <summary>
        /// Fills the user id and project labels from ESCommon and empties both password boxes, so
        /// the hidden and visible boxes start out in step.
        /// </summary>
        private void ESLogin_Load(object sender, System.EventArgs e)
        {
            this.efTextBoxUserId.Text = ESCommon.es_userid;
            this.efTextBoxPassword.PasswordChar = '*';
            this.efTextBoxPassword.Text = "";
            this.efTextBoxPassword1.Text = "";
            this.efLabel_project_cname.Text =  ESCommon.es_project_cname;
            this.efLabel_project_ename.Text =  ESCommon.es_project_ename;
            this.efLabel_project_address.Text = ESCommon.es_project_address;
            this.efTextBoxPassword.Focus();
            // es_project_ename must have at least two characters here; a name starting with "pg"
            // in any letter case hides the address label.
            if (ESCommon.es_project_ename.Substring(0, 2).ToUpper() == "PG")
            {
                this.efLabel_project_address.Visible = false;
            }
            else
            {
                this.efLabel_project_address.Visible = true;
            }



        }

		private void efButtonExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void ESLogin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			
		}

		/// <summary>
		/// Draws a one-pixel HotTrack-coloured frame along the form's edge. The size is Width-1 by
		/// Height-1 because DrawRectangle's pen covers one pixel past the given width and height.
		/// </summary>
		private void ESLogin_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = this.CreateGraphics();
			SolidBrush fillBrush =new SolidBrush(SystemColors.HotTrack);
			Font myfont = new System.Drawing.Font("宋体",28,System.Drawing.FontStyle.Regular);
			Pen pen = new System.Drawing.Pen(fillBrush,1);
			g.DrawRectangle(
				pen,
				0, 0,this.Width-1, this.Height-1);
			pen.Dispose();
			myfont.Dispose();
			fillBrush.Dispose();
			g.Dispose();
		}

		/// <summary>
		/// Marks the session as logged in and offline using only the typed user id, with no service
		/// call, then closes the form.
		/// </summary>
		private void efLabel_project_cname_DoubleClick(object sender, System.EventArgs e)
		{
			ESCommon.loginresult = this.efTextBoxUserId.Text;
            ESCommon.es_userid = this.efTextBoxUserId.Text;
			ESCommon.es_username = this.efTextBoxUserId.Text;
			ESCommon.es_offline = true;
            ESCommon.es_login = true;
			this.Close();
			
		}

		/// <summary>
		/// Image index 0 is the resting picture, 1 is shown while pressed and 2 while hovered.
		/// Mouse-up returns to 0 even if the pointer is still over the picture.
		/// </summary>
		private void Login_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Login.Image = this.imageList_enter.Images[1];
				
		}

		private void Login_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Login.Image = this.imageList_enter.Images[0];
		}

		private void Login_MouseEnter(object sender, System.EventArgs e)
		{
			this.Login.Image = this.imageList_enter.Images[2];
		}

		private void Login_MouseLeave(object sender, System.EventArgs e)
		{
			this.Login.Image = this.imageList_enter.Images[0];
		}

		/// <summary>
		/// The Exit picture uses imageList_exit with the same three indexes as the Login picture.
		/// </summary>
		private void Exit_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Exit.Image = this.imageList_exit.Images[1];
		}

		private void Exit_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Exit.Image = this.imageList_exit.Images[0];
		}

		private void Exit_MouseEnter(object sender, System.EventArgs e)
		{
			this.Exit.Image = this.imageList_exit.Images[2];
		}

		private void Exit_MouseLeave(object sender, System.EventArgs e)
		{
			this.Exit.Image = this.imageList_exit.Images[0];
		}
	}
}
