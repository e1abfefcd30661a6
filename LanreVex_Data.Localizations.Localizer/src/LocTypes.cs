/*
 * Lists the available localization choices, mostly two-letter codes plus ORIGINAL.
 */
namespace LanreVex_Data.Localizations.Localizer
{
    public enum LocTypes
    {
        /// <summary>
        /// Values count up from zero in declaration order, so inserting a member renumbers all
        /// later ones.
        /// </summary>
        AL,
        AT,
        BA,
        BG,
        CG,
        DE,
        EN,
        HR,
        IT,
        KO,
        MK,
        ORIGINAL,
        RO,
        RS,
        RU,
        SI,
        SQ,
        UA
    }
}
