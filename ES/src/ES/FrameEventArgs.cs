/*
 * Carries a form name and user id with an event; both are set once in the constructor and are
 * read-only afterwards.
 */
using System;
using System.Windows.Forms;

using C1.Win.C1Command;

using EI;
using EF;

namespace ES
{
    public class FrameEventArgs:EventArgs
    {
        public readonly string  form_name;
        public readonly string  userid;
        public FrameEventArgs(string form_name,string userid)
        {
            this.form_name=form_name;
            this.userid=userid;
        }

    }
}
