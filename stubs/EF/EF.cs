// Stand-in for EF, the maker's Windows Forms control library, which can't be had. Each control
// is the plain WinForms control it extends, with the members the program's forms set and read;
// properties the forms only set (hints, function numbers, layout spacings) are kept and not used.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EF
{
    /// <summary>
    /// Values shared by the forms of one session.
    /// </summary>
    public class EF_Args
    {
        /// <summary>
        /// The account chosen at login.
        /// </summary>
        public static string common_parameter_10 = "";
        /// <summary>
        /// The project's name.
        /// </summary>
        public static string epEname = "";
        /// <summary>
        /// The server address in use.
        /// </summary>
        public static string epWsnAddress = "";
    }

    /// <summary>
    /// Where an EFLabelText's caption stands beside its text box.
    /// </summary>
    public enum ArrangeMode
    {
        Vertical,
        Right
    }

    /// <summary>
    /// What an EFLabelText takes in.
    /// </summary>
    public enum ValueType
    {
        All,
        Char
    }

    public class EFButton : Button
    {
        public bool EnabledEx;
        public int FnNo;
        public string Hint = "";
        public PictureBoxSizeMode SizeMode;

        public EFButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }

    public class EFLabel : Label
    {
    }

    public class EFLinkLabel : LinkLabel
    {
    }

    public class EFFormBase : Form
    {
    }

    public class EFPanel : Panel
    {
        public EFPanel(IContainer container)
        {
            container.Add(this);
        }
    }

    public class EFComboBox : ComboBox
    {
        public string EFCname = "";
        public bool EFDropDown;

        public EFComboBox(IContainer container)
        {
            container.Add(this);
        }
    }

    public class EFTreeViewEx : TreeView
    {
        public int EFIndent;
        public int IconIndent;
        public int NodeBarHSpacing;
        public int NodeBarVSpacing;
        public int TextIndent;
    }

    /// <summary>
    /// A text box that raises DoEnterPress when Enter is pressed in it.
    /// </summary>
    public class EFTextBox : TextBox
    {
        public delegate void EFEnterPressEventHandler(object sender, EventArgs e);
        public event EFEnterPressEventHandler DoEnterPress;
        public string EFEname;
        public string EFLeaveExpression = ".*";

        public int EFLen
        {
            get { return MaxLength; }
            set { MaxLength = value; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter && DoEnterPress != null)
            {
                e.SuppressKeyPress = true;
                DoEnterPress(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A caption (EFCname) with a text box after it (EFEnterText); DoEnterPress is raised when
    /// Enter is pressed in the text box.
    /// </summary>
    public class EFLabelText : UserControl
    {
        public delegate void EFEnterPressEventHandler(object sender, EventArgs e);
        public event EFEnterPressEventHandler DoEnterPress;
        public ArrangeMode EFArrange;
        public ValueType EFType;
        public string EFEname;
        public string EFLeaveExpression = ".*";
        private readonly Label caption = new Label();
        private readonly EFTextBox text = new EFTextBox();

        public EFLabelText()
        {
            caption.AutoSize = true;
            caption.Dock = DockStyle.Left;
            caption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            text.Dock = DockStyle.Fill;
            text.DoEnterPress += new EFTextBox.EFEnterPressEventHandler(text_DoEnterPress);
            Controls.Add(text);
            Controls.Add(caption);
        }

        public string EFCname
        {
            get { return caption.Text; }
            set { caption.Text = value; }
        }

        public string EFEnterText
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        public int EFLen
        {
            get { return text.MaxLength; }
            set { text.MaxLength = value; }
        }

        /// <summary>
        /// Typed letters are turned to capitals.
        /// </summary>
        public bool EFUpperCase
        {
            get { return text.CharacterCasing == CharacterCasing.Upper; }
            set { text.CharacterCasing = value ? CharacterCasing.Upper : CharacterCasing.Normal; }
        }

        /// <summary>
        /// The text box itself.
        /// </summary>
        public Control EFTextRef
        {
            get { return text; }
        }

        private void text_DoEnterPress(object sender, EventArgs e)
        {
            if (DoEnterPress != null)
            {
                DoEnterPress(this, e);
            }
        }
    }
}
