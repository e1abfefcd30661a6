/*
 * A dialog that lets the user pick one entry from a '|'-separated list the caller puts in
 * char_zt_info, and on OK stores the trimmed choice in EF.EF_Args.common_parameter_10 before
 * closing. On Load, the two designer items are replaced by the split entries and the first entry
 * is selected. Exit closes without touching the shared parameter.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using EF;
namespace ES 
{
	/// <summary>
	/// ESChoiceZT 的摘要说明。
	/// </summary>
	public class ESChoiceZT : EF.EFFormBase
	{
		private EF.EFComboBox efComboBox1;
		private EF.EFLabel efLabel1;
		private EF.EFButton efButtonOK;
		private EF.EFButton efButtonExit;
		/// <summary>
		/// Must be set before the form loads, because Load splits it and a null value would throw
		/// there.
		/// </summary>
		public string char_zt_info;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public ESChoiceZT()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ESChoiceZT));
			this.efComboBox1 = new EF.EFComboBox(this.components);
			this.efLabel1 = new EF.EFLabel();
			this.efButtonOK = new EF.EFButton();
			this.efButtonExit = new EF.EFButton();
			this.SuspendLayout();
			// 
			// efComboBox1
			// 
			this.efComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.efComboBox1.EFCname = "";
			this.efComboBox1.EFDropDown = false;
			this.efComboBox1.Items.AddRange(new object[] {
															 "示例企业",
															 "电厂"});
			this.efComboBox1.Location = new System.Drawing.Point(24, 72);
			this.efComboBox1.Name = "efComboBox1";
			this.efComboBox1.Size = new System.Drawing.Size(232, 20);
			this.efComboBox1.TabIndex = 0;

			// 
			// efLabel1
			// 
			this.efLabel1.BackColor = System.Drawing.Color.Transparent;
			this.efLabel1.Location = new System.Drawing.Point(32, 48);
			this.efLabel1.Name = "efLabel1";
			this.efLabel1.Size = new System.Drawing.Size(88, 16);
			this.efLabel1.TabIndex = 1;
			this.efLabel1.Text = "请选择帐套：";
			// 
			// efButtonOK
			// 
			this.efButtonOK.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
			this.efButtonOK.DialogResult = System.Windows.Forms.DialogResult.None;
			this.efButtonOK.EnabledEx = false;
			this.efButtonOK.FnNo = 0;
			this.efButtonOK.Font = new System.Drawing.Font("宋体", 13F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Pixel);
			this.efButtonOK.Hint = "";
			this.efButtonOK.Image = ((System.Drawing.Image)(resources.GetObject("efButtonOK.Image")));
			this.efButtonOK.Location = new System.Drawing.Point(24, 104);
			this.efButtonOK.Name = "efButtonOK";
			this.efButtonOK.Size = new System.Drawing.Size(72, 32);
			this.efButtonOK.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.efButtonOK.TabIndex = 2;
			this.efButtonOK.TabStop = false;
			this.efButtonOK.Text = "确  定";
			this.efButtonOK.Click += new System.EventHandler(this.efButtonOK_Click);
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
			this.efButtonExit.Location = new System.Drawing.Point(176, 104);
			this.efButtonExit.Name = "efButtonExit";
			this.efButtonExit.Size = new System.Drawing.Size(72, 32);
			this.efButtonExit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.efButtonExit.TabIndex = 3;
			this.efButtonExit.TabStop = false;
			this.efButtonExit.Text = "退  出";
			this.efButtonExit.Click += new System.EventHandler(this.efButtonExit_Click);
			// 
			// ESChoiceZT
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(280, 152);
			this.Controls.Add(this.efLabel1);
			this.Controls.Add(this.efButtonOK);
			this.Controls.Add(this.efComboBox1);
			this.Controls.Add(this.efButtonExit);
			this.Name = "ESChoiceZT";
			this.Load += new System.EventHandler(this.ESChoiceZT_Load);
			this.Controls.SetChildIndex(this.efButtonExit, 0);
			this.Controls.SetChildIndex(this.efComboBox1, 0);
			this.Controls.SetChildIndex(this.efButtonOK, 0);
			this.Controls.SetChildIndex(this.efLabel1, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void efButtonExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void efButtonOK_Click(object sender, System.EventArgs e)
		{
			string tmp_choice_zt=this.efComboBox1.Text.Trim();
			EF.EF_Args.common_parameter_10 = tmp_choice_zt;
			this.Close();
		}

		private void ESChoiceZT_Load(object sender, System.EventArgs e)
		{
			string tmpStr=this.char_zt_info;
			char[] splte={'|'};
			// For example, "A|B" gives two items. An empty string gives one empty item, so
			// SelectedIndex 0 below always has an entry.
			string[] arr=tmpStr.Split(splte);
			this.efComboBox1.Items.Clear();
			for(int pos=0;pos<arr.Length;pos++)
			{
				this.efComboBox1.Items.Add(arr[pos]);
			}
			this.efComboBox1.SelectedIndex=0;	
		}
	}
}
