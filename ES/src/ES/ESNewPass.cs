/*
 * A forced password change form. On Load it shows the reason from ESCommon.es_comment, fills the
 * hidden user field from ESCommon.es_userid and masks both password boxes. Confirming, by the
 * button or by Enter in the first box, checks that the two entries match and runs
 * ESCommon.ESUserPasswordCheck. It then sends a REQUEST/LOGIN XML with the user id and new
 * password to the "eslogincheck" service through EI.EITuxedo.CallService. A reply whose LOGIN
 * result is "0" stores the password in ESCommon.es_key and closes the form. Every other outcome
 * shows a message and leaves the form open for another try.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using EF;
using EI;

namespace  ES
{
	/// <summary>
	/// 新密码设定..
	/// </summary>
	public class ESNewPass : EF.EFFormBase
	{
		

		private EF.EFButton efButtonLogin;
		private EF.EFButton efButtonExit;

		private EF.EFLabelText efLabelTextPass1;
		private EF.EFLabelText efLabelTextPass2;
		private EF.EFLabelText efLabelTextUserId;

		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public ESNewPass()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ESNewPass));
			this.efLabelTextPass1 = new EF.EFLabelText();
			this.efButtonLogin = new EF.EFButton();
			this.efButtonExit = new EF.EFButton();
			this.efLabelTextPass2 = new EF.EFLabelText();
			this.efLabelTextUserId = new EF.EFLabelText();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// efLabelTextPass1
			// 
			this.efLabelTextPass1.BackColor = System.Drawing.Color.Transparent;
			this.efLabelTextPass1.EFArrange = EF.ArrangeMode.Vertical;
			this.efLabelTextPass1.EFCname = "输 入 密 码";
			this.efLabelTextPass1.EFEname = "";
			this.efLabelTextPass1.EFEnterText = "";
			this.efLabelTextPass1.EFLeaveExpression = ".*";
			this.efLabelTextPass1.EFLen = 12;
			this.efLabelTextPass1.EFType = EF.ValueType.All;
			this.efLabelTextPass1.EFUpperCase = false;
			this.efLabelTextPass1.Location = new System.Drawing.Point(48, 88);
			this.efLabelTextPass1.Name = "efLabelTextPass1";
			this.efLabelTextPass1.Size = new System.Drawing.Size(220, 21);
			this.efLabelTextPass1.TabIndex = 1;
			this.efLabelTextPass1.DoEnterPress += new EF.EFLabelText.EFEnterPressEventHandler(this.cmd_login_Click);
			// 
			// efButtonLogin
			// 
			this.efButtonLogin.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
			this.efButtonLogin.DialogResult = System.Windows.Forms.DialogResult.None;
			this.efButtonLogin.EnabledEx = false;
			this.efButtonLogin.FnNo = 0;
			this.efButtonLogin.Font = new System.Drawing.Font("宋体", 13F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Pixel);
			this.efButtonLogin.Hint = "";
			this.efButtonLogin.Image = ((System.Drawing.Image)(resources.GetObject("efButtonLogin.Image")));
			this.efButtonLogin.Location = new System.Drawing.Point(296, 80);
			this.efButtonLogin.Name = "efButtonLogin";
			this.efButtonLogin.Size = new System.Drawing.Size(94, 27);
			this.efButtonLogin.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.efButtonLogin.TabIndex = 3;
			this.efButtonLogin.TabStop = false;
			this.efButtonLogin.Text = "密码确认";
			this.efButtonLogin.Click += new System.EventHandler(this.cmd_login_Click);
			// 
			// efButtonExit
			// 
			this.efButtonExit.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
			this.efButtonExit.DialogResult = System.Windows.Forms.DialogResult.None;
			this.efButtonExit.EnabledEx = false;
			this.efButtonExit.FnNo = 0;
			this.efButtonExit.Font = new System.Drawing.Font("宋体", 13F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Pixel);
			this.efButtonExit.Hint = "";
			this.efButtonExit.Image = ((System.Drawing.Image)(resources.GetObject("efButtonExit.Image")));
			this.efButtonExit.Location = new System.Drawing.Point(296, 118);
			this.efButtonExit.Name = "efButtonExit";
			this.efButtonExit.Size = new System.Drawing.Size(94, 27);
			this.efButtonExit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.efButtonExit.TabIndex = 5;
			this.efButtonExit.TabStop = false;
			this.efButtonExit.Text = "退出";
			this.efButtonExit.Click += new System.EventHandler(this.efButtonExit_Click);
			// 
			// efLabelTextPass2
			// 
			this.efLabelTextPass2.BackColor = System.Drawing.Color.Transparent;
			this.efLabelTextPass2.EFArrange = EF.ArrangeMode.Vertical;
			this.efLabelTextPass2.EFCname = "确 认 密 码";
			this.efLabelTextPass2.EFEname = "";
			this.efLabelTextPass2.EFEnterText = "";
			this.efLabelTextPass2.EFLeaveExpression = ".*";
			this.efLabelTextPass2.EFLen = 12;
			this.efLabelTextPass2.EFType = EF.ValueType.All;
			this.efLabelTextPass2.EFUpperCase = false;
			this.efLabelTextPass2.Location = new System.Drawing.Point(48, 120);
			this.efLabelTextPass2.Name = "efLabelTextPass2";
			this.efLabelTextPass2.Size = new System.Drawing.Size(220, 21);
			this.efLabelTextPass2.TabIndex = 2;
			// 
			// efLabelTextUserId
			// 
			this.efLabelTextUserId.BackColor = System.Drawing.Color.Transparent;
			this.efLabelTextUserId.EFArrange = EF.ArrangeMode.Vertical;
			this.efLabelTextUserId.EFCname = "用户";
			this.efLabelTextUserId.EFEname = "user_id";
			this.efLabelTextUserId.EFEnterText = "";
			this.efLabelTextUserId.EFLeaveExpression = ".*";
			this.efLabelTextUserId.EFLen = 8;
			this.efLabelTextUserId.EFType = EF.ValueType.All;
			this.efLabelTextUserId.EFUpperCase = false;
			this.efLabelTextUserId.Location = new System.Drawing.Point(16, 64);
			this.efLabelTextUserId.Name = "efLabelTextUserId";
			this.efLabelTextUserId.Size = new System.Drawing.Size(64, 21);
			this.efLabelTextUserId.TabIndex = 5;
			this.efLabelTextUserId.Visible = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("黑体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label1.ForeColor = System.Drawing.Color.Red;
			this.label1.Location = new System.Drawing.Point(40, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(392, 22);
			this.label1.TabIndex = 6;
			this.label1.Text = "密码无效,密码和登陆的用户名相同,请修改密码!!!";
			// 
			// ESNewPass
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(450, 162);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.efLabelTextUserId);
			this.Controls.Add(this.efLabelTextPass2);
			this.Controls.Add(this.efButtonExit);
			this.Controls.Add(this.efButtonLogin);
			this.Controls.Add(this.efLabelTextPass1);
			this.Name = "ESNewPass";
			this.Text = "修改密码";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ESLogin_Closing);
			this.Load += new System.EventHandler(this.ESLogin_Load);
			this.Controls.SetChildIndex(this.efLabelTextPass1, 0);
			this.Controls.SetChildIndex(this.efButtonLogin, 0);
			this.Controls.SetChildIndex(this.efButtonExit, 0);
			this.Controls.SetChildIndex(this.efLabelTextPass2, 0);
			this.Controls.SetChildIndex(this.efLabelTextUserId, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.ResumeLayout(false);
		}
		#endregion
		
		
		
		
		
		/// <summary>
        /// 生成登陆请求..
		/// </summary>
		private static void WriteQuote(System.Xml.XmlWriter writer, string id,string key)
		 {
			 // Produces REQUEST containing LOGIN with USERID and KEYVALUE children; the two
			 // closing calls end LOGIN first, then REQUEST.
			 writer.WriteStartElement("REQUEST");
			 writer.WriteStartElement("LOGIN");
			 writer.WriteElementString("USERID", id);
			 writer.WriteElementString("KEYVALUE", key);
			 writer.WriteEndElement();
			 writer.WriteEndElement();
		 }

		 //密码确认
		 private void cmd_login_Click(object sender, System.EventArgs e)
		 {

			 string buf1="",ret="";
			 
			 // Both entries are trimmed before comparing, so surrounding spaces are ignored, and
			 // the trimmed value is what gets checked and sent.
			 if(this.efLabelTextPass1.EFEnterText.Trim() != this.efLabelTextPass2.EFEnterText.Trim())
			 {
				 MessageBox.Show("密码不匹配,重新输入密码","错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
				 return;
			 }
			 //密码检查

			 string tmp_password=this.efLabelTextPass1.EFEnterText.Trim();
			 
			 string error_head_info="";
			 error_head_info=ESCommon.ESUserPasswordCheck(tmp_password); //verify password
			 
			 // Any result other than exactly "SUCCESS" is taken as the error text to show the
			 // user.
			 if(error_head_info!="SUCCESS")
			 {
				 //检查错误，返回
				 MessageBox.Show(error_head_info,"警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				 return;
			 }
			 
			 
			 StringWriter strWriter = new StringWriter();
			 XmlTextWriter writer = new XmlTextWriter(strWriter );
			 writer.Formatting = Formatting.Indented;
			 
			 // The user id comes from the hidden field that Load filled from ESCommon.es_userid.
			 WriteQuote(writer,this.efLabelTextUserId.EFEnterText,tmp_password);
			 buf1 = strWriter.ToString();
						
			 writer.Close();
						
			 //发送服务.
			 ret= EI.EITuxedo.CallService("eslogincheck",buf1);

			 // A null reply counts as failure, and the form stays open for a retry.
			 if(ret==null) 
			 {
				 MessageBox.Show("修改密码失败!请重试....","登录信息");
				 return;
			 }				
			 Console.WriteLine(ret.ToString());

			 XmlImplementation impl = new XmlImplementation();
			 XmlDocument xmlDocument2 = impl.CreateDocument();
			 // With no resolver, the reply's external references are not fetched while parsing.
			 xmlDocument2.XmlResolver = null;
			 xmlDocument2.LoadXml(ret);
			 
			 XmlNodeList xmlnode =  xmlDocument2.GetElementsByTagName("LOGIN");
			 // Success is decided only by the text of the first child of the first LOGIN element
			 // being "0"; any other value is a failure.
			 if(xmlnode.Item(0).ChildNodes.Item(0).InnerText=="0")
			 {
				 //全局变量需要赋值
				 // It is set only once the server has taken the new password.
				 ESCommon.es_key = tmp_password;
				 this.Close();
				 return;
			 }
			 else
			 {
				 MessageBox.Show("修改密码失败!请重试....","错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
				 return;
			 }
			 
			 
			
		 }

		 //初始化
		 private void ESLogin_Load(object sender, System.EventArgs e)
		 {
			 ((System.Windows.Forms.TextBox)this.efLabelTextPass1.EFTextRef).PasswordChar = '*';
			 ((System.Windows.Forms.TextBox)this.efLabelTextPass2.EFTextRef).PasswordChar = '*';
             this.efLabelTextUserId.EFEnterText = ESCommon.es_userid;
			 this.label1.Text = ESCommon.es_comment;

			  
		 }
		 //关闭窗口
		 private void efButtonExit_Click(object sender, System.EventArgs e)
		 {
			 this.Close();
		 }

		 private void ESLogin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		 {
			
		 }
	}
}
