/*
 * Holds one card's stats and skill text, and derives the skill colour, kind, percentage, per-slot
 * totals and a numeric skill code from that text. Callers fill the raw fields and then call
 * Analyze before reading any derived field. AnalyzeLiveSkillWithPosition needs the two combo
 * arrays filled first. The copy constructor gives callers a separate Card with the same values,
 * but the combo arrays stay shared. The comparers rank FinalTotal teams by one of their Highest*
 * fields, largest first, and rank cards by CalcPoint (largest first) or by CalcPointWithCaptain
 * (smallest first).
 */
using System;
using System.Collections.Generic;

namespace ES
{
    public class Card
    {
        public string CardName = "";
        public string IdolName = "";
        public string CardColor;
        /// <summary>
        /// Five values per stat. Analyze sums slot n of dance, vocal and performance into Total n.
        /// </summary>
        public double Dance1, Dance2, Dance3, Dance4, Dance5;
        public double Vocal1, Vocal2, Vocal3, Vocal4, Vocal5;
        public double Performance1, Performance2, Performance3, Performance4, Performance5;
        public double Total1, Total2, Total3, Total4, Total5, Total;
        public double Dance, Vocal, Performance;
        public string CenterSkill;
        public string LiveSkill;
        public string LiveSkillName;
        public string CenterSkillColor;
        public string CenterSkillKind;
        public double CenterSkillPercent;
        public double CalcPoint;
        public double CalcPointWithCaptain;
        /// <summary>
        /// CardStar 3 selects a separate skill-code table in Analyze, and UserLevel 1 to 5 picks
        /// the skill-name prefix there.
        /// </summary>
        public int CardStar = 5;
        public int UserLevel = 1;
        public double LiveSkillScale;
        public double LiveSkillScaleL;
        public double LiveSkillCombo;
        public double LiveSkillComboL;
        /// <summary>
        /// Indexed by position in AnalyzeLiveSkillWithPosition. The copy constructor shares these
        /// arrays by reference rather than copying their contents.
        /// </summary>
        public double[] LiveSkillComboList;
        public double[] LiveSkillComboLList;
        public double LiveScore;
        public int LiveSkillNameInt;
        /// <summary>
        /// Not copied by the copy constructor, so a copy starts with this default.
        /// </summary>
        public string index = "0000";

        //初始化新卡
        public Card()
        {

        }

        /// <summary>
        /// Copies every field except index. Strings and numbers become independent, while the two
        /// combo arrays are the same array objects, so writing an element through either Card
        /// changes both.
        /// </summary>
        public Card(Card c)
        {
            this.CardName = c.CardName;
            this.IdolName = c.IdolName;
            this.CardColor = c.CardColor;
            this.Dance = c.Dance;
            this.Dance1 = c.Dance1;
            this.Dance2 = c.Dance2;
            this.Dance3 = c.Dance3;
            this.Dance4 = c.Dance4;
            this.Dance5 = c.Dance5;
            this.Vocal = c.Vocal;
            this.Vocal1 = c.Vocal1;
            this.Vocal2 = c.Vocal2;
            this.Vocal3 = c.Vocal3;
            this.Vocal4 = c.Vocal4;
            this.Vocal5 = c.Vocal5;
            this.Performance = c.Performance;
            this.Performance1 = c.Performance1;
            this.Performance2 = c.Performance2;
            this.Performance3 = c.Performance3;
            this.Performance4 = c.Performance4;
            this.Performance5 = c.Performance5;
            this.Total = c.Total;
            this.Total1 = c.Total1;
            this.Total2 = c.Total2;
            this.Total3 = c.Total3;
            this.Total4 = c.Total4;
            this.Total5 = c.Total5;
            this.LiveSkill = c.LiveSkill;
            this.LiveSkillName = c.LiveSkillName;
            this.CenterSkill = c.CenterSkill;
            this.CenterSkillColor = c.CenterSkillColor;
            this.CenterSkillKind = c.CenterSkillKind;
            this.CenterSkillPercent = c.CenterSkillPercent;
            this.CalcPoint = c.CalcPoint;
            this.CalcPointWithCaptain = c.CalcPointWithCaptain;
            this.CardStar = c.CardStar;
            this.UserLevel = c.UserLevel;
            this.LiveSkillScale = c.LiveSkillScale;
            this.LiveSkillScaleL = c.LiveSkillScaleL;
            this.LiveSkillCombo = c.LiveSkillCombo;
            this.LiveSkillComboL = c.LiveSkillComboL;
            this.LiveSkillComboList = c.LiveSkillComboList;
            this.LiveSkillComboLList = c.LiveSkillComboLList;
            this.LiveScore = c.LiveScore;
            this.LiveSkillNameInt = c.LiveSkillNameInt;
        }

        //分析技能颜色元素
        public void Analyze()
        {
            // Each test runs on its own, so when the text holds several colour keywords the last
            // matching test wins. CenterSkill must not be null, or IndexOf throws.
            if (this.CenterSkill.IndexOf("黄色") > -1)
            {
                this.CenterSkillColor = "黄色";
            }
            if (this.CenterSkill.IndexOf("蓝色") > -1)
            {
                this.CenterSkillColor = "蓝色";
            }
            if (this.CenterSkill.IndexOf("绿色") > -1)
            {
                this.CenterSkillColor = "绿色";
            }
            if (this.CenterSkill.IndexOf("红色") > -1)
            {
                this.CenterSkillColor = "红色";
            }

            // The same last-match rule applies to kind: text naming a kind and also 所有, or ALL in
            // any letter case via ToUpper, ends as ALL.
            if (this.CenterSkill.IndexOf("综合") > -1)
            {
                this.CenterSkillKind = "综合";
            }
            if (this.CenterSkill.IndexOf("声乐") > -1)
            {
                this.CenterSkillKind = "声乐";
            }
            if (this.CenterSkill.IndexOf("表演") > -1)
            {
                this.CenterSkillKind = "表演";
            }
            if (this.CenterSkill.IndexOf("舞蹈") > -1)
            {
                this.CenterSkillKind = "舞蹈";
            }
            if (this.CenterSkill.IndexOf("所有") > -1 || this.CenterSkill.ToUpper().IndexOf("ALL") > -1)
            {
                this.CenterSkillKind = "ALL";
            }

            // The percentage comes from digit substrings, with later tests overriding earlier
            // ones: text containing both 50 and 35 gets 0.35. With none of the four, the previous
            // value stays, which is 0 on a new Card.
            if (this.CenterSkill.IndexOf("50") > -1)
            {
                this.CenterSkillPercent = 0.5;
            }
            if (this.CenterSkill.IndexOf("120") > -1)
            {
                this.CenterSkillPercent = 1.2;
            }
            if (this.CenterSkill.IndexOf("80") > -1)
            {
                this.CenterSkillPercent = 0.8;
            }
            if (this.CenterSkill.IndexOf("35") > -1)
            {
                this.CenterSkillPercent = 0.35;
            }

            // Totals are recomputed on every call from the five stat slots; for example, dance
            // 100, vocal 200 and performance 300 give 600.
            Total1 = this.Dance1 + this.Vocal1 + this.Performance1;
            Total2 = this.Dance2 + this.Vocal2 + this.Performance2;
            Total3 = this.Dance3 + this.Vocal3 + this.Performance3;
            Total4 = this.Dance4 + this.Vocal4 + this.Performance4;
            Total5 = this.Dance5 + this.Vocal5 + this.Performance5;

            // 分析技能名
            if (this.UserLevel == 1) this.LiveSkillName = "单卡" + this.LiveSkill;
            else if (this.UserLevel == 2) this.LiveSkillName = "二卡" + this.LiveSkill;
            else if (this.UserLevel == 3) this.LiveSkillName = "三卡" + this.LiveSkill;
            else if (this.UserLevel == 4) this.LiveSkillName = "四卡" + this.LiveSkill;
            else if (this.UserLevel == 5) this.LiveSkillName = "满破" + this.LiveSkill;

            // LiveSkillName above is set only for UserLevel 1 to 5 and is otherwise left as it
            // was. Three-star cards get codes 9 to 11 by duration alone and keep the previous code
            // if no duration matches. LiveSkill must not be null.
            if (this.CardStar == 3)
            {
                if (this.LiveSkill.IndexOf("5秒") > -1) this.LiveSkillNameInt = 9;
                else if (this.LiveSkill.IndexOf("8秒") > -1) this.LiveSkillNameInt = 10;
                else if (this.LiveSkill.IndexOf("12秒") > -1) this.LiveSkillNameInt = 11;
            }
            else
            {
                // Order matters: the longer keys are tested before the bare durations, because
                // 8秒长条 also contains 8秒. Text with no listed key falls to 6; for example, 12秒
                // alone gives 6 and 12秒滑键 gives 8.
                if (this.LiveSkill.IndexOf("8秒长条") > -1) this.LiveSkillNameInt = 4;
                else if (this.LiveSkill.IndexOf("8秒滑键") > -1) this.LiveSkillNameInt = 5;
                else if (this.LiveSkill.IndexOf("5秒长条") > -1) this.LiveSkillNameInt = 1;
                else if (this.LiveSkill.IndexOf("5秒滑键") > -1) this.LiveSkillNameInt = 2;
                else if (this.LiveSkill.IndexOf("12秒长条") > -1) this.LiveSkillNameInt = 7;
                else if (this.LiveSkill.IndexOf("12秒滑键") > -1) this.LiveSkillNameInt = 8;
                else if (this.LiveSkill.IndexOf("5秒") > -1) this.LiveSkillNameInt = 0;
                else if (this.LiveSkill.IndexOf("8秒") > -1) this.LiveSkillNameInt = 3;
                else this.LiveSkillNameInt = 6;
            }
        }

        public void AnalyzeLiveSkillWithPosition(int position)
        {
            // position must be a valid index into both arrays, and both must be set beforehand, or
            // this throws.
            this.LiveSkillCombo = this.LiveSkillComboList[position];
            this.LiveSkillComboL = this.LiveSkillComboLList[position];
        }
    }

    public class SpecialActivityScaleClass
    {
        public string CardName = "";
        public double[] Scale = new double[5];
    }

    /// <summary>
    /// Sorts FinalTotal objects by HighestScore, highest first. Any other type throws
    /// InvalidCastException. Equal or NaN scores compare as 0, and ArrayList.Sort does not keep
    /// such items in their input order.
    /// </summary>
    class ScoreCompare : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            FinalTotal pc1 = (FinalTotal)x;
            FinalTotal pc2 = (FinalTotal)y;
            if (pc1.HighestScore > pc2.HighestScore)
                return -1;
            if (pc1.HighestScore < pc2.HighestScore)
                return 1;

            return 0;
        }
    }

    /// <summary>
    /// Same descending pattern as ScoreCompare, keyed on HighestPTActivity.
    /// </summary>
    class PTActivityCompare : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            FinalTotal pc1 = (FinalTotal)x;
            FinalTotal pc2 = (FinalTotal)y;
            if (pc1.HighestPTActivity > pc2.HighestPTActivity)
                return -1;
            if (pc1.HighestPTActivity < pc2.HighestPTActivity)
                return 1;

            return 0;
        }
    }

    /// <summary>
    /// Same descending pattern, keyed on HighestPTNormal.
    /// </summary>
    class PTNormalCompare : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            FinalTotal pc1 = (FinalTotal)x;
            FinalTotal pc2 = (FinalTotal)y;
            if (pc1.HighestPTNormal > pc2.HighestPTNormal)
                return -1;
            if (pc1.HighestPTNormal < pc2.HighestPTNormal)
                return 1;

            return 0;
        }
    }

    /// <summary>
    /// Same descending pattern, keyed on HighestPT1_3.
    /// </summary>
    class PT1_3Compare : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            FinalTotal pc1 = (FinalTotal)x;
            FinalTotal pc2 = (FinalTotal)y;
            if (pc1.HighestPT1_3 > pc2.HighestPT1_3)
                return -1;
            if (pc1.HighestPT1_3 < pc2.HighestPT1_3)
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// Same descending pattern, keyed on HighestPT4.
    /// </summary>
    class PT4Compare : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            FinalTotal pc1 = (FinalTotal)x;
            FinalTotal pc2 = (FinalTotal)y;
            if (pc1.HighestPT4 > pc2.HighestPT4)
                return -1;
            if (pc1.HighestPT4 < pc2.HighestPT4)
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// Ranks Card objects by CalcPoint, largest first; casting any other type throws.
    /// </summary>
    class CalcPointCompare : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            Card pc1 = (Card)x;
            Card pc2 = (Card)y;
            if (pc1.CalcPoint > pc2.CalcPoint)
                return -1;
            if (pc1.CalcPoint < pc2.CalcPoint)
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// Unlike the other comparers this one is ascending: a card with CalcPointWithCaptain 10 sorts
    /// before one with 20.
    /// </summary>
    class CalcPointCompareWithCaptainUp : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            Card pc1 = (Card)x;
            Card pc2 = (Card)y;
            if (pc1.CalcPointWithCaptain > pc2.CalcPointWithCaptain)
                return 1;
            if (pc1.CalcPointWithCaptain < pc2.CalcPointWithCaptain)
                return -1;
            return 0;
        }
    }
}
