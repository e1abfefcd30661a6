// Stand-in for C1.Win.C1Command, a commercial menu and toolbar library that no registry serves.
// Commands (C1Command, C1CommandMenu) are joined to menus and toolbars through links
// (C1CommandLink); a main menu, a toolbar and a context menu show their links on plain WinForms
// tool strips: a click reaches the command's Click, a disabled command's item is disabled, a
// toolbar command's Shortcut works anywhere in its form, and a context menu asks each command's
// CommandStateQuery for its enabled state before it opens.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
    public delegate void ClickEventHandler(object sender, ClickEventArgs e);

    public class ClickEventArgs : EventArgs
    {
    }

    public delegate void CommandStateQueryEventHandler(object sender, CommandStateQueryEventArgs e);

    public class CommandStateQueryEventArgs : EventArgs
    {
        public bool Enabled;

        public CommandStateQueryEventArgs(bool enabled)
        {
            Enabled = enabled;
        }
    }

    public class C1Command : Component
    {
        public string Name = "";
        public Image Image;
        public int ImageIndex = -1;
        public Shortcut Shortcut = Shortcut.None;
        public event ClickEventHandler Click;
        public event CommandStateQueryEventHandler CommandStateQuery;
        internal C1CommandHolder Holder;
        /// <summary>
        /// Raised when Text or Enabled changes, so that shown items follow.
        /// </summary>
        internal event EventHandler Changed;
        private string text = "";
        private bool enabled = true;

        public string Text
        {
            get { return text; }
            set { text = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; OnChanged(); }
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        internal void OnClick()
        {
            if (enabled && Click != null)
            {
                Click(this, new ClickEventArgs());
            }
        }

        /// <summary>
        /// Enabled, as the CommandStateQuery handlers decide it.
        /// </summary>
        internal bool QueryEnabled()
        {
            CommandStateQueryEventArgs e = new CommandStateQueryEventArgs(enabled);
            if (CommandStateQuery != null)
            {
                CommandStateQuery(this, e);
            }
            return e.Enabled;
        }

        /// <summary>
        /// Image, else the holder's image at ImageIndex.
        /// </summary>
        internal Image ShownImage()
        {
            if (Image == null && Holder != null && Holder.ImageList != null && ImageIndex >= 0 && ImageIndex < Holder.ImageList.Images.Count)
            {
                return Holder.ImageList.Images[ImageIndex];
            }
            return Image;
        }
    }

    /// <summary>
    /// A command that opens a submenu of its links.
    /// </summary>
    public class C1CommandMenu : C1Command
    {
        public readonly C1CommandLinks CommandLinks = new C1CommandLinks();
    }

    public class C1ContextMenu : C1CommandMenu
    {
        public void ShowContextMenu(Control control, Point pos)
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            CommandItems.Fill(strip.Items, CommandLinks);
            foreach (ToolStripItem item in strip.Items)
            {
                if (item.Tag is C1Command)
                {
                    item.Enabled = ((C1Command)item.Tag).QueryEnabled();
                }
            }
            strip.Show(control, pos);
        }
    }

    public class C1CommandLink : Component
    {
        public C1Command Command;
        /// <summary>
        /// A separator line stands before this link.
        /// </summary>
        public bool Delimiter;

        public C1CommandLink()
        {
        }

        public C1CommandLink(C1Command command)
        {
            Command = command;
        }
    }

    public class C1CommandLinks : CollectionBase
    {
        internal event EventHandler Changed;

        public int Add(C1CommandLink link)
        {
            return List.Add(link);
        }

        public C1CommandLink this[int index]
        {
            get { return (C1CommandLink)List[index]; }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            OnChanged();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            OnChanged();
        }

        protected override void OnClearComplete()
        {
            OnChanged();
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Makes commands whose ImageIndex refers to its ImageList.
    /// </summary>
    public class C1CommandHolder : Component, ISupportInitialize
    {
        public Control Owner;
        public ImageList ImageList;

        public C1Command CreateCommand()
        {
            return CreateCommand(typeof(C1Command));
        }

        public C1Command CreateCommand(Type type)
        {
            C1Command command = (C1Command)Activator.CreateInstance(type);
            command.Holder = this;
            return command;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// Menu items for links: a C1CommandMenu becomes a submenu that follows its links, any other
    /// command an item that invokes it.
    /// </summary>
    internal static class CommandItems
    {
        public static void Fill(ToolStripItemCollection items, C1CommandLinks links)
        {
            items.Clear();
            foreach (C1CommandLink link in links)
            {
                if (link.Delimiter && items.Count > 0)
                {
                    items.Add(new ToolStripSeparator());
                }
                items.Add(MenuItem(link.Command));
            }
        }

        private static ToolStripMenuItem MenuItem(C1Command command)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(command.Text, command.ShownImage());
            item.Name = command.Name;
            item.Tag = command;
            item.Enabled = command.Enabled;
            if (command.Shortcut != Shortcut.None)
            {
                item.ShortcutKeys = (Keys)command.Shortcut;
            }
            command.Changed += delegate { item.Text = command.Text; item.Enabled = command.Enabled; };
            C1CommandMenu menu = command as C1CommandMenu;
            if (menu != null)
            {
                Fill(item.DropDownItems, menu.CommandLinks);
                menu.CommandLinks.Changed += delegate { Fill(item.DropDownItems, menu.CommandLinks); };
            }
            else
            {
                item.Click += delegate { command.OnClick(); };
            }
            return item;
        }
    }

    /// <summary>
    /// A menu bar showing its links, as high as its items.
    /// </summary>
    public class C1MainMenu : Control
    {
        public C1CommandHolder CommandHolder;
        public readonly C1CommandLinks CommandLinks = new C1CommandLinks();
        private readonly MenuStrip strip = new MenuStrip();

        public C1MainMenu()
        {
            strip.Dock = DockStyle.Fill;
            strip.BackColor = Color.Transparent;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Controls.Add(strip);
            CommandLinks.Changed += delegate
            {
                CommandItems.Fill(strip.Items, CommandLinks);
                Height = strip.PreferredSize.Height;
            };
        }
    }

    /// <summary>
    /// A row of buttons, ButtonWidth wide, showing its links' images and captions; the bar is as
    /// wide as its buttons.
    /// </summary>
    public class C1ToolBar : Control
    {
        public C1CommandHolder CommandHolder;
        public readonly C1CommandLinks CommandLinks = new C1CommandLinks();
        public int ButtonWidth = 66;
        public int MinButtonSize;
        public bool Movable;
        private readonly ToolStrip strip = new ToolStrip();
        private Form hookedForm;

        public C1ToolBar()
        {
            strip.Dock = DockStyle.Fill;
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.CanOverflow = false;
            strip.Padding = Padding.Empty;
            strip.BackColor = Color.Transparent;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Controls.Add(strip);
            CommandLinks.Changed += delegate { Fill(); };
        }

        private void Fill()
        {
            strip.Items.Clear();
            foreach (C1CommandLink link in CommandLinks)
            {
                C1Command command = link.Command;
                ToolStripButton button = new ToolStripButton(command.Text, command.ShownImage());
                button.Name = command.Name;
                button.Tag = command;
                button.AutoSize = false;
                button.Margin = Padding.Empty;
                button.Width = ButtonWidth;
                button.Height = Math.Max(MinButtonSize, Height);
                button.TextImageRelation = TextImageRelation.ImageAboveText;
                button.Enabled = command.Enabled;
                button.Click += delegate { command.OnClick(); };
                strip.Items.Add(button);
            }
            Width = CommandLinks.Count * ButtonWidth;
        }

        /// <summary>
        /// Shortcuts are taken from the form's keys, wherever the focus is in it.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Form form = FindForm();
            if (form != null && form != hookedForm)
            {
                hookedForm = form;
                form.KeyPreview = true;
                form.KeyDown += new KeyEventHandler(form_KeyDown);
            }
        }

        private void form_KeyDown(object sender, KeyEventArgs e)
        {
            foreach (C1CommandLink link in CommandLinks)
            {
                if (link.Command.Shortcut != Shortcut.None && (Keys)link.Command.Shortcut == e.KeyData)
                {
                    e.Handled = true;
                    link.Command.OnClick();
                    return;
                }
            }
        }
    }
}
