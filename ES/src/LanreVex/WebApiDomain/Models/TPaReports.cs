/*
 * Plain data holder with only settable auto-properties and no behaviour: mostly strings, a byte
 * array in Acreportdata, int and bool values, and nullable int and DateTime values. Being partial,
 * its declaration may be extended in other files of the same namespace and assembly.
 */
using System;
namespace LanreVex.WebApiDomain.Models
{
    public partial class TPaReports
    {
        public string Acreport { get; set; }
        public string Aclangid { get; set; }
        public string Aclocalization { get; set; }
        public string Acformname { get; set; }
        public string Acname { get; set; }
        public string Acdefaultprinter { get; set; }
        public string Acpreview { get; set; }
        public int Anmaxprstlevel { get; set; }
        public string Acsubstitutesign { get; set; }
        public string Acprintifempty { get; set; }
        public string Acprinttotext { get; set; }
        public int Annoofcopy { get; set; }
        public string Acorderby { get; set; }
        public string Acregusercode { get; set; }
        public string Acactive { get; set; }
        public string Ackeyshortcut { get; set; }
        /// <summary>
        /// Nullable values stay null until set, whereas non-nullable ints such as Anmaxprstlevel,
        /// Annoofcopy, AnQid and AnNo default to 0.
        /// </summary>
        public Nullable<int> Anuserins { get; set; }
        public Nullable<DateTime> Adtimeins { get; set; }
        public Nullable<int> Anuserchg { get; set; }
        public Nullable<DateTime> Adtimechg { get; set; }
        public string Actext1 { get; set; }
        public string Actext2 { get; set; }
        public string Actext3 { get; set; }
        public string Acnote { get; set; }
        /// <summary>
        /// Starts as null; setting it stores the array reference, so later changes to the caller's
        /// array show through this property.
        /// </summary>
        public byte[] Acreportdata { get; set; }
        public string AcPdfprintoptimized { get; set; }
        public int AnQid { get; set; }
        public string AcPaperType { get; set; }
        /// <summary>
        /// These bool values default to false when never assigned.
        /// </summary>
        public bool AnCanDesign { get; set; }
        public bool AnCanEdit { get; set; }
        public bool AnCanDelete { get; set; }
        public bool AnCanCopy { get; set; }
        public string AcStoredProcedure { get; set; }
        public bool AnGfx { get; set; }
        public bool AnTxt { get; set; }
        public string AcDocTypes { get; set; }
        /// <summary>
        /// Date bounds are nullable, so either end can be left unset.
        /// </summary>
        public Nullable<DateTime> AdDateFrom { get; set; }
        public Nullable<DateTime> AdDateTo { get; set; }
        public Nullable<DateTime> AdTimeFrom { get; set; }
        public Nullable<DateTime> AdTimeTo { get; set; }
        public bool AnDefault { get; set; }
        public int AnNo { get; set; }
        public string AcGdprlog { get; set; }
        public string AcExportFileName { get; set; }
        public Nullable<int> AnClassificationId { get; set; }
    }
}
