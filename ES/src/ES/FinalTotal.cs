/*
 * Stores a five-card team with each card's captain-adjusted points and their sum, and can fold up
 * to fifteen more non-team cards into that sum. The five-card constructor fills CardArray,
 * TotalList and Total. SetSoloLiveSubCard reads CardArray, so it must run after that constructor.
 * The Highest* fields are the keys the FinalTotal comparers sort by.
 */
using System.Collections;

namespace ES
{
    public class FinalTotal
    {
        public Card[] CardArray = new Card[5];
        public double[] TotalList = new double[5];
        public Card[] TempCardList = new Card[5];
        public double Total;
        public string[] HighestCardList = new string[5];
        public string[] HighestCardListPT1_3 = new string[5];
        public string[] HighestPT1_3Supporter = new string[2];

        public string[] HighestCardListPT4 = new string[5];
        public string[] HighestPT4Supporter = new string[2];

        public string[] HighestCardListPTNormal = new string[5];
        public string[] HighestPTSupporterNormal = new string[2];

        public string[] HighestCardListPTActivity = new string[5];
        public string[] HighestPTSupporterActivity = new string[2];

        public double HighestScore;
        public double HighestScorePT1_3;
        public double HighestPT1_3;

        public double HighestScorePT4;
        public double HighestPT4;

        public double HighestScorePTNormal;
        public double HighestPTNormal;

        public double HighestScorePTActivity;
        public double HighestPTActivity;

        public string IdolGroupName = "";
        public string MusicName = "";

        public Card[] supportCard = new Card[2];
        public string[] SoloLiveSubCard;
        public double SoloLiveSubTotal;

        public FinalTotal()
        {

        }

        /// <summary>
        /// Total is the plain sum of the five CalcPointWithCaptain values; for example, 10 + 20 +
        /// 30 + 40 + 50 gives 150. The cards are stored by reference.
        /// </summary>
        public FinalTotal(Card c1, Card c2, Card c3, Card c4, Card c5)
        {
            this.TotalList[0] = c1.CalcPointWithCaptain;
            this.TotalList[1] = c2.CalcPointWithCaptain;
            this.TotalList[2] = c3.CalcPointWithCaptain;
            this.TotalList[3] = c4.CalcPointWithCaptain;
            this.TotalList[4] = c5.CalcPointWithCaptain;

            this.CardArray[0] = c1;
            this.CardArray[1] = c2;
            this.CardArray[2] = c3;
            this.CardArray[3] = c4;
            this.CardArray[4] = c5;

            this.Total = this.TotalList[0] + this.TotalList[1] + this.TotalList[2] + this.TotalList[3] + this.TotalList[4];
        }

        public void SetSoloLiveSubCard(ArrayList cardlist)
        {
            int index = 0;
            // The sub total and label array are reset on each call, but Total is not, so a second
            // call adds the new sub total to Total again.
            this.SoloLiveSubTotal = 0;
            this.SoloLiveSubCard = new string[15];
            for (int i = 0; i < 15; i++) this.SoloLiveSubCard[i] = "";
            // Walks the list from its end, so in a list sorted with CalcPointCompareWithCaptainUp
            // the highest-valued cards are taken first.
            for (int i = cardlist.Count - 1; i > -1; i--)
            {
                Card temp = cardlist[i] as Card;

                bool same = false;

                for (int j = 0; j < 5; j++)
                {
                    // Cards are matched by CardName only. Every CardArray slot must be non-null,
                    // and a non-Card entry in cardlist leaves temp null and throws here.
                    if (this.CardArray[j].CardName == temp.CardName)
                    {
                        same = true;
                        break;
                    }
                }
                if (!same)
                {
                    // Stops after fifteen labels; for example, with 20 eligible cards the 15
                    // nearest the end are kept and the rest add nothing. Unused slots stay empty
                    // strings.
                    if (index == 15) break;
                    // Label format is name, a dash, the star count with 星, then the level with 卡,
                    // for example name-5星3卡.
                    this.SoloLiveSubCard[index] = temp.CardName + "-" + temp.CardStar + "星" + temp.UserLevel + "卡";

                    this.SoloLiveSubTotal += temp.CalcPointWithCaptain;
                    index++;
                }

            }

            this.Total += this.SoloLiveSubTotal;
        }
    }

    /// <summary>
    /// Carries the same team and best-result fields as FinalTotal, but has no card-taking
    /// constructor and no solo-live sub-card fields.
    /// </summary>
    public class DebugFT
    {
        public Card[] CardArray = new Card[5];
        public double[] TotalList = new double[5];
        public Card[] TempCardList = new Card[5];
        public double Total;
        public string[] HighestCardList = new string[5];
        public string[] HighestCardListPT1_3 = new string[5];
        public string[] HighestPT1_3Supporter = new string[2];

        public string[] HighestCardListPT4 = new string[5];
        public string[] HighestPT4Supporter = new string[2];

        public string[] HighestCardListPTNormal = new string[5];
        public string[] HighestPTSupporterNormal = new string[2];

        public string[] HighestCardListPTActivity = new string[5];
        public string[] HighestPTSupporterActivity = new string[2];

        public double HighestScore;
        public double HighestScorePT1_3;
        public double HighestPT1_3;

        public double HighestScorePT4;
        public double HighestPT4;

        public double HighestScorePTNormal;
        public double HighestPTNormal;

        public double HighestScorePTActivity;
        public double HighestPTActivity;

        public string IdolGroupName = "";
        public string MusicName = "";

        public Card[] supportCard = new Card[2];
    }
}
