/*
 * Plain settable properties pairing AcReport with AcDocType, plus four nullable int and DateTime
 * values and an int AnQid.
 */
using System;
namespace LanreVex.WebApiDomain.Models
{
    public partial class TPaReportDocType
    {
        public string AcReport { get; set; }
        public string AcDocType { get; set; }
        public Nullable<int> AnUserChg { get; set; }
        public Nullable<int> AnUserIns { get; set; }
        public Nullable<DateTime> AdTimeChg { get; set; }
        public Nullable<DateTime> AdTimeIns { get; set; }
        public int AnQid { get; set; }
    }
}
