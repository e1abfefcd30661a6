/*
 * Keeps an ordered list of link labels, one per node, on a host panel. AddNewlinklabel measures
 * the node's text, sizes a new label to fit it, centres it vertically, and adds it to both the
 * list and the panel; Remove undoes the latest add.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ES
{
    public class ESLinkLabel : System.Collections.CollectionBase
    {
        readonly Panel HostForm;

        int start_x = 100;

        int width_now = 0;

        int sep_pix = 10;

        public ESLinkLabel(Panel mother)
        {
            this.HostForm = mother;

            width_now = start_x;
        }

        public EF.EFLinkLabel AddNewlinklabel(ES.ESNode i_node)
        {
            System.Drawing.Graphics g = this.HostForm.CreateGraphics();
            System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(System.Drawing.SystemColors.HotTrack);
            System.Drawing.Font ft = new System.Drawing.Font("宋体", 12, System.Drawing.FontStyle.Bold);
            System.Drawing.SizeF f = new System.Drawing.SizeF();
            // The measured size sets the label's size, with sep_pix added to the width: text 80.4
            // wide rounds to 80, plus 10 gives 90.
            f = g.MeasureString(i_node.desc, ft);
            sb.Dispose();
            g.Dispose();

            EF.EFLinkLabel linkLb = new EF.EFLinkLabel();
            // Names count up from the list size, so the first is efLinkLabel1, and a name freed by
            // Remove is reused on the next add.
            linkLb.Name = "efLinkLabel" + (base.Count + 1).ToString();
            linkLb.Text = i_node.desc;
            linkLb.Tag = i_node;

            linkLb.Font = ft;
            linkLb.LinkColor = System.Drawing.Color.DarkBlue;
            linkLb.Width = Convert.ToInt32(f.Width) + sep_pix;
            linkLb.Height = Convert.ToInt32(f.Height);

            // Integer centring: a 40-pixel panel and a 16-pixel label give Top 12.
            linkLb.Top = (this.HostForm.Height - linkLb.Height) / 2;

            linkLb.Visible = true;

            base.List.Add(linkLb);
            this.HostForm.Controls.Add(linkLb);

            return linkLb;
        }

        public LinkLabel this[int Index]
        {
            get
            {
                return (LinkLabel)base.List[Index];
            }
        }

        public void Remove()
        {
            if (base.Count > 0)
            {
                // Takes the last link off the panel first, then drops it from the list, so both
                // always stay the same length, and releases it.
                LinkLabel last = this[base.Count - 1];
                this.HostForm.Controls.Remove(last);
                base.List.RemoveAt(base.Count - 1);
                last.Dispose();
            }
        }

    }
}
