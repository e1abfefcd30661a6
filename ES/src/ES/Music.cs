/*
 * Holds one song's data and scores a five-card team on it in three ways. MusicDetail holds one
 * character per note; InitMusic weighs it into TotalScorePoint and TotalNotes, then InitQuickCalc
 * precomputes a base score and a table of skill bonuses per card slot, skill and level.
 * QuickCalcMusicScore then only sums five table entries and rescales them by the team's Total.
 * CalcMusicScore walks every note for the actual team instead, and LiCalcMusicScore uses the
 * separately filled Li* parameters without touching MusicDetail. SkillStartPosition and the
 * S5Notes, S8Notes and S12Notes windows must be set before InitMusic, because the table is built
 * from them once.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace ES
{
    public class Music
    {
        public string MusicName;
        public string MusicColor;
        public string GroupName;
        public double TotalNotes;
        /// <summary>
        /// Sum of note weights: 0.5 for '.', 10 for '0' and 1 for any other character. InitMusic
        /// adds to it starting from its current value, which is 0 on a new instance.
        /// </summary>
        private double TotalScorePoint;
        public string Group1 = "";
        public string Group2 = "";
        public string ActivityKind;
        /// <summary>
        /// One character per note; the scoring code treats '.', '0', '2' and '3' specially. When it
        /// is empty, the selector form disables the first calculation for the song.
        /// </summary>
        public string MusicDetail = "";
        public bool isMusicDetailAutoDetect;
        public int LiMusicDetailStatus;//0:不存在 1:部分缺失 2:完整
        public double HighestScoreTour, HighestPT4Tour, HighestScorePT4Tour, HighestPT1_3Tour, HighestScorePT1_3Tour, HighestTotalTour;//历届公演最高分
        public double HighestScore, HighestTotal, HighestScorePT1_3, HighestPT1_3, HighestScorePT4, HighestPT4, HighestScorePTNormal, HighestPTNormal, HighestScorePTActivity, HighestPTActivity;//总体最高分
        public string[] HighestCardListTour = new string[5] ;//历届公演所用卡
        public string[] HighestCardListPT4Tour = new string[5];
        public string[] HighestPT4SupporterTour = new string[2] ;//历届公演所用四格师傅
        public string IdolGroupName4Tour = "";
        public string[] HighestCardListPT1_3Tour = new string[5] ;
        public string[] HighestPT1_3SupporterTour = new string[2] ;//历届公演所用三格师傅
        public string IdolGroupName1_3Tour = "";
        public string[] HighestCardList = new string[5] ;//最高分所用卡
        public string IdolGroupNameHigheset = "";
        public string[] HighestCardListPT1_3 = new string[5] ;//最高PT所用卡
        public string[] HighestPT1_3Supporter = new string[2] ;//最高PT所用三格师傅
        public string IdolGroupName1_3 = "";
        public string[] HighestCardListPT4 = new string[5] ;
        public string[] HighestPT4Supporter = new string[2] ;//最高PT所用四格师傅
        public string IdolGroupName4 = "";
        public string[] HighestCardListPTNormal = new string[5] ;
        public string[] HighestPTSupporterNormal = new string[2] ;//最高PT所用师傅
        public string IdolGroupNameNormal = "";
        public string[] HighestCardListPTActivity = new string[5] ;//最高PT所用卡
        public string[] HighestPTSupporterActivity = new string[2] ;//最高PT所用三格师傅
        public string IdolGroupNameActivity = "";
        /// <summary>
        /// Both lists get five entries in the constructor, so slots 0-4 exist from the start.
        /// </summary>
        public ArrayList ActivityCardLevel = new ArrayList();
        public ArrayList ActivityCard = new ArrayList();
        /// <summary>
        /// Per card slot 0-4: the 1-based note where that slot's skill starts, and the window
        /// lengths that the three skill families use from that start.
        /// </summary>
        public int[] SkillStartPosition = new int[5], S5Notes = new int[5], S8Notes = new int[5], S12Notes = new int[5];
        public double[] LiveScore = new double[5];
        public double[] ActivityScale = new double[5];
        /// <summary>
        /// Rows 3-5 are filled in the constructor; rows 0-2 stay zero.
        /// </summary>
        public double[,] scaleTable = new double[6, 6]; //[技能][等级]对应的各个p值
        /// <summary>
        /// Filled by InitQuickCalc. Going by that code, the first index is the card slot (the same
        /// index used into SkillStartPosition), the second a card's LiveSkillNameInt 0-11 and the
        /// third its UserLevel minus 1. Each entry is the rounded bonus of that skill at that level
        /// from that slot, at a Total of 1,000,000.
        /// </summary>
        public double[,,] QuickCalc=new double[5,12,5];//[属性][卡技能+1][卡等级-1]
        /// <summary>
        /// The selector form sets this on a song and on its "（SP）" variant together.
        /// </summary>
        public bool CalcSP = false;
        /// <summary>
        /// Score of the song with no skills, from InitQuickCalc, at a Total of 1,000,000.
        /// </summary>
        public double QuickBasicScore = 0;
        /// <summary>
        /// LiCalcMusicScore returns Total × LiBasicScore + Total × skill sum / LiBasicScale.
        /// </summary>
        public double LiBasicScore = 0;
        public double LiBasicScale = 0;
        /// <summary>
        /// Per card slot: Li5S, Li8S and Li12S are the slot's whole weight for that window size,
        /// and the SL and SS arrays are the share of it that takes the LL or SS scale.
        /// LiCalcMusicScore applies the LO or SO scale to the difference, and the 3Star arrays take
        /// a single scale.
        /// </summary>
        public double[] Li5S = new double[5], Li8S = new double[5], Li12S = new double[5], Li5SS = new double[5], Li8SS = new double[5], Li12SS = new double[5], Li5SL = new double[5], Li8SL = new double[5], Li12SL = new double[5], Li5S3Star = new double[5], Li8S3Star = new double[5], Li12S3Star = new double[5];//实际参数
        /// <summary>
        /// The selector form sets this true when its first choice, which needs MusicDetail, is
        /// checked, and false when the choice that depends on LiMusicDetailStatus is checked.
        /// </summary>
        public bool MultiCalcModeUseZimu = true;
        public bool MusicTypeIsCNSpecial = false;
        public string TourMusicName1_3 = "";
        public string TourMusicName4 = "";
        public string TourMusicNamePT = "";
        public string[] SoloLiveSubCard;
        public double SoloLiveSubTotal = 0;

        /// <summary>
        /// Seeds five activity slots with level 0, scale 0 and a new Card each, so index 0-4 works
        /// at once.
        /// </summary>
        public Music()
        {
            for (int i = 0; i < 5; i++)
            {
                ActivityCardLevel.Add(0);
                ActivityScale[i] = 0;
                ActivityCard.Add(new Card());
            }
            // Rows 0-2 already hold the array's default zeros, and these writes keep them at 0.
            for (int j = 0; j < 3; j++)
            {
                for (int x = 0; x < 6; x++)
                {
                    scaleTable[j, x] = 0;
                }
            }
            // Each of rows 3-5 rises with the column: column 0 is 0 and column 5 holds the largest
            // value (0.05, 0.5 and 1.5).
            scaleTable[3, 0] = 0;
            scaleTable[3, 1] = 0.01;
            scaleTable[3, 2] = 0.02;
            scaleTable[3, 3] = 0.03;
            scaleTable[3, 4] = 0.04;
            scaleTable[3, 5] = 0.05;
            scaleTable[4, 0] = 0;
            scaleTable[4, 1] = 0.05;
            scaleTable[4, 2] = 0.15;
            scaleTable[4, 3] = 0.25;
            scaleTable[4, 4] = 0.35;
            scaleTable[4, 5] = 0.5;
            scaleTable[5, 0] = 0;
            scaleTable[5, 1] = 0.2;
            scaleTable[5, 2] = 0.5;
            scaleTable[5, 3] = 0.75;
            scaleTable[5, 4] = 1.0;
            scaleTable[5, 5] = 1.5;
        }

        /// <summary>
        /// Must run before InitQuickCalc and CalcMusicScore, which read the TotalScorePoint and
        /// TotalNotes it sets. Example: MusicDetail "1.02" gives 1 + 0.5 + 10 + 1 = 12.5 points and
        /// 4 notes.
        /// </summary>
        public void InitMusic(LiveSkill ls)
        {
            for (int k = 0; k < MusicDetail.Length; k++)
            {
                if (MusicDetail[k].ToString() == ".")
                {
                    TotalScorePoint += 0.5;
                }
                else if (MusicDetail[k].ToString() == "0")
                {
                    TotalScorePoint += 10;
                }
                else
                {
                    TotalScorePoint += 1;
                }
            }
            // TotalNotes is the raw character count; the weights do not affect it, so "1.02"
            // counts 4.
            TotalNotes = Convert.ToDouble(MusicDetail.Length);
            InitQuickCalc(ls);
        }
        /// <summary>
        /// Precomputes everything QuickCalcMusicScore needs at a fixed Total of 1,000,000, so the
        /// summed score can be scaled linearly later. It reads TotalScorePoint and TotalNotes from
        /// InitMusic and the skill window arrays, so changing a window afterwards needs another
        /// run.
        /// </summary>
        public void InitQuickCalc(LiveSkill LS)
        {
            string NoteDetail = MusicDetail;
            // Points per unit of weight, with 2,000,000 being 2 × the fixed Total. Example: 100
            // plain notes give TotalScorePoint 100 and s 20,000. An empty MusicDetail makes this a
            // division by zero that yields infinity; QuickBasicScore then stays 0 and every table
            // entry becomes NaN (0 × infinity).
            double s = Math.Round(2000000 / TotalScorePoint);
            double tempBasicScore = 0;
            for (int j = 0; j < NoteDetail.Length; j++)
            {
                double tempMulti; double tempL;
                if (NoteDetail[j].ToString() == ".")
                    tempMulti = 0.5;
                else if (NoteDetail[j].ToString() == "0")
                    tempMulti = 10;
                else
                    tempMulti = 1;

                // Position multiplier by 0-based index j, with each band ending one note before
                // 10, 20, 40, 70 and 90 percent. For 100 notes, j 0-8 get 1, 9-18 get 1.2, 19-38
                // get 1.4, 39-68 get 1.6, 69-88 get 1.8 and 89-99 get 2.
                if (j < (TotalNotes * 0.1) - 1)
                {
                    tempL = 1;
                }
                else if (j < (TotalNotes * 0.2) - 1)
                {
                    tempL = 1.2;
                }
                else if (j < (TotalNotes * 0.4) - 1)
                {
                    tempL = 1.4;
                }
                else if (j < (TotalNotes * 0.7) - 1)
                {
                    tempL = 1.6;
                }
                else if (j < (TotalNotes * 0.9) - 1)
                {
                    tempL = 1.8;
                }
                else
                {
                    tempL = 2.0;
                }
                // Each note is rounded on its own before it is added, the same per-note rounding
                // CalcMusicScore uses.
                tempBasicScore = tempBasicScore + Math.Round(s * tempMulti * tempL);
            }
            QuickBasicScore = tempBasicScore;

            // n is the card slot, o the skill number and p the level index; each of the 5 × 12 × 5
            // = 300 entries takes a full pass over the notes.
            for (int n = 0; n < 5; n++)
            {
                for (int o = 0; o < 12; o++)
                {
                    for (int p = 0; p < 5; p++)
                    {
                        double MusicAddition = 0;
                        for (int k = 0; k < NoteDetail.Length; k++)
                        {
                            // k + 1 turns the 0-based index into the 1-based position that
                            // SkillStartPosition uses.
                            if (k + 1 >= SkillStartPosition[n])
                            {
                                // Skills 0, 1, 2 and 9 use only the S5Notes window; 3, 4, 5 and 10
                                // also the S8Notes window; 6, 7, 8 and 11 also the S12Notes
                                // window. Because the tests are joined by or, the longest window
                                // that applies wins. Example: start 10 with S5Notes 5 covers
                                // positions 10-14 for o 0.
                                if ((k + 1) < (SkillStartPosition[n] + S5Notes[n])
                                     || (((k + 1) < (SkillStartPosition[n] + S8Notes[n])) && o > 2 && o != 9)
                                     || (((k + 1) < (SkillStartPosition[n] + S12Notes[n])) && o > 5 && (o != 9) && (o != 10)))
                                {
                                    // For o 1, 4 and 7, a '2' note takes the LL scale and a '.'
                                    // half of it, while '0' takes ten times the LO scale and any
                                    // other note takes the LO scale once.
                                    if (o == 4)//8L-LL
                                    {
                                        if (NoteDetail[k].ToString() == "2")
                                        {
                                            MusicAddition = MusicAddition + LS.scale8LL[p];
                                        }
                                        else if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale8LL[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale8LO[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale8LO[p];
                                        }
                                    }
                                    else if (o == 1)//5L-LL
                                    {
                                        if (NoteDetail[k].ToString() == "2")
                                        {
                                            MusicAddition = MusicAddition + LS.scale5LL[p];
                                        }
                                        else if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale5LL[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale5LO[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale5LO[p];
                                        }
                                    }
                                    else if (o == 7)//12L-LL
                                    {
                                        if (NoteDetail[k].ToString() == "2")
                                        {
                                            MusicAddition = MusicAddition + LS.scale12LL[p];
                                        }
                                        else if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale12LL[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale12LO[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale12LO[p];
                                        }
                                    }
                                    else if (o == 5)//8SL-SS
                                    {
                                        // For o 2, 5 and 8, only a '3' note takes the SS scale; a
                                        // '.' takes half the SO scale, unlike the LL branches,
                                        // where '.' takes half the LL scale.
                                        if (NoteDetail[k].ToString() == "3")
                                        {
                                            MusicAddition = MusicAddition + LS.scale8SS[p];
                                        }
                                        else if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale8SO[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale8SO[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale8SO[p];
                                        }
                                    }
                                    else if (o == 2)//5SL-SS
                                    {
                                        if (NoteDetail[k].ToString() == "3")
                                        {
                                            MusicAddition = MusicAddition + LS.scale5SS[p];
                                        }
                                        else if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale5SO[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale5SO[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale5SO[p];
                                        }
                                    }
                                    else if (o == 8)//12SL-SS
                                    {
                                        if (NoteDetail[k].ToString() == "3")
                                        {
                                            MusicAddition = MusicAddition + LS.scale12SS[p];
                                        }
                                        else if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale12SO[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale12SO[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale12SO[p];
                                        }
                                    }
                                    else if (o == 0)//5S
                                    {
                                        // Skills 0, 3, 6, 9, 10 and 11 have a single scale,
                                        // weighted 0.5 for '.', 10 for '0' and 1 otherwise.
                                        if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale5S[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale5S[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale5S[p];
                                        }
                                    }
                                    else if (o == 3)//8S
                                    {
                                        if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale8S[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale8S[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale8S[p];
                                        }
                                    }
                                    else if (o == 6)//12S
                                    {
                                        if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale12S[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale12S[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale12S[p];
                                        }
                                    }
                                    else if (o == 9)//5S3Star
                                    {
                                        if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale5S3Star[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale5S3Star[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale5S3Star[p];
                                        }
                                    }
                                    else if (o == 10)//8S3Star
                                    {
                                        if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale8S3Star[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale8S3Star[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale8S3Star[p];
                                        }
                                    }
                                    else if (o == 11)//12S3Star
                                    {
                                        if (NoteDetail[k].ToString() == ".")
                                        {
                                            MusicAddition = MusicAddition + (0.5 * LS.scale12S3Star[p]);
                                        }
                                        else if (NoteDetail[k].ToString() == "0")
                                        {
                                            MusicAddition = MusicAddition + (10 * LS.scale12S3Star[p]);
                                        }
                                        else
                                        {
                                            MusicAddition = MusicAddition + LS.scale12S3Star[p];
                                        }
                                    }
                                }
                            }
                        }
                        // The window's summed weighted scale becomes points and is rounded once
                        // per entry rather than per note. Its sum therefore can differ slightly
                        // from CalcMusicScore, which rounds each note together with its position
                        // multiplier.
                        MusicAddition = Math.Round(MusicAddition * s);
                        QuickCalc[n, o, p] = MusicAddition;
                    }
                }
            }
        }

        /// <summary>
        /// Adds each slot's precomputed bonus to QuickBasicScore and rescales from the fixed
        /// 1,000,000 to FT.Total. LiveSkillNameInt must be 0-11 and UserLevel 1-5, or the table
        /// index throws. Example: 1,200,000 + 150,000 of bonuses at Total 250,000 gives 1,350,000 ×
        /// 0.25 = 337,500.
        /// </summary>
        public double QuickCalcMusicScore(FinalTotal FT)
        {
            double Score = QuickBasicScore;
            for (int i = 0; i < 5; i++)
            {
                // Slot i reads row i of the table, so the same card gets a different bonus in a
                // different slot whenever the slots' windows differ.
                Score = Score + QuickCalc[i, (FT.TempCardList[i] as Card).LiveSkillNameInt, (FT.TempCardList[i] as Card).UserLevel - 1];
            }
            Score = Math.Round(Score * FT.Total / 1000000);
            return Score;
        }

        /// <summary>
        /// Scores from the Li* parameters and LiBasicScore/LiBasicScale, reading neither
        /// MusicDetail, TotalScorePoint nor QuickCalc. Each slot adds scale × weight for its skill,
        /// and LL and SS skills split the weight. Example: Li8S 40 with Li8SL 15 gives 15 × the LL
        /// scale + 25 × the LO scale. A skill number outside 0-11 adds nothing.
        /// </summary>
        public double LiCalcMusicScore(FinalTotal FT, LiveSkill LS)
        {
            double TempScaleScore = 0;
            for (int i = 0; i < 5; i++)
            {
                Card TempCard = FT.TempCardList[i] as Card;
                if (TempCard.LiveSkillNameInt == 0)//5S
                {
                    TempScaleScore = TempScaleScore + (LS.scale5S[TempCard.UserLevel - 1] * Li5S[i]);
                }
                else if (TempCard.LiveSkillNameInt == 1)//5LL
                {
                    TempScaleScore = TempScaleScore + (LS.scale5LL[TempCard.UserLevel - 1] * Li5SL[i]) + (LS.scale5LO[TempCard.UserLevel - 1] * (Li5S[i] - Li5SL[i]));
                }
                else if (TempCard.LiveSkillNameInt == 2)//5SS
                {
                    TempScaleScore = TempScaleScore + (LS.scale5SS[TempCard.UserLevel - 1] * Li5SS[i]) + (LS.scale5SO[TempCard.UserLevel - 1] * (Li5S[i] - Li5SS[i]));
                }
                else if (TempCard.LiveSkillNameInt == 3)//8S
                {
                    TempScaleScore = TempScaleScore + (LS.scale8S[TempCard.UserLevel - 1] * Li8S[i]);
                }
                else if (TempCard.LiveSkillNameInt == 4)//8LL
                {
                    TempScaleScore = TempScaleScore + (LS.scale8LL[TempCard.UserLevel - 1] * Li8SL[i]) + (LS.scale8LO[TempCard.UserLevel - 1] * (Li8S[i] - Li8SL[i]));
                }
                else if (TempCard.LiveSkillNameInt == 5)//8SS
                {
                    TempScaleScore = TempScaleScore + (LS.scale8SS[TempCard.UserLevel - 1] * Li8SS[i]) + (LS.scale8SO[TempCard.UserLevel - 1] * (Li8S[i] - Li8SS[i]));
                }
                else if (TempCard.LiveSkillNameInt == 6)//12S
                {
                    TempScaleScore = TempScaleScore + (LS.scale12S[TempCard.UserLevel - 1] * Li12S[i]);
                }
                else if (TempCard.LiveSkillNameInt == 7)//12LL
                {
                    TempScaleScore = TempScaleScore + (LS.scale12LL[TempCard.UserLevel - 1] * Li12SL[i]) + (LS.scale12LO[TempCard.UserLevel - 1] * (Li12S[i] - Li12SL[i]));
                }
                else if (TempCard.LiveSkillNameInt == 8)//12SS
                {
                    TempScaleScore = TempScaleScore + (LS.scale12SS[TempCard.UserLevel - 1] * Li12SS[i]) + (LS.scale12SO[TempCard.UserLevel - 1] * (Li12S[i] - Li12SS[i]));
                }
                else if (TempCard.LiveSkillNameInt == 9)//5S3Star
                {
                    TempScaleScore = TempScaleScore + (LS.scale5S3Star[TempCard.UserLevel - 1] * Li5S3Star[i]);
                }
                else if (TempCard.LiveSkillNameInt == 10)//8S3Star
                {
                    TempScaleScore = TempScaleScore + (LS.scale8S3Star[TempCard.UserLevel - 1] * Li8S3Star[i]);
                }
                else if (TempCard.LiveSkillNameInt == 11)//12S3Star
                {
                    TempScaleScore = TempScaleScore + (LS.scale12S3Star[TempCard.UserLevel - 1] * Li12S3Star[i]);
                }

            }
            // Both parts scale linearly with FT.Total. Because this is double division, a
            // LiBasicScale of 0 gives infinity or NaN rather than an exception.
            return Math.Round(FT.Total * LiBasicScore + FT.Total * TempScaleScore / LiBasicScale);
        }

        /// <summary>
        /// Full per-note score for the actual team: each note gets round(s × weight × (position
        /// multiplier + the scales of all skills whose window covers it)). With FT.Total at
        /// 1,000,000, s equals the s in InitQuickCalc.
        /// </summary>
        public double CalcMusicScore(FinalTotal FT, LiveSkill LS)
        {
            // Example: Total 300,000 over TotalScorePoint 100 gives s = 6,000.
            double s = (Math.Round((FT.Total * 2) / TotalScorePoint));
            double TempScore = 0;
            for (int j = 0; j < MusicDetail.Length; j++)
            {
                double tempMulti;
                double tempRankScale;
                if (MusicDetail[j] == '.')
                    tempMulti = 0.5;
                else if (MusicDetail[j] == '0')
                    tempMulti = 10;
                else
                    tempMulti = 1;

                if (j < TotalNotes * 0.1 - 1)
                {
                    tempRankScale = 1;
                }
                else if (j < TotalNotes * 0.2 - 1)
                {
                    tempRankScale = 1.2;
                }
                else if (j < TotalNotes * 0.4 - 1)
                {
                    tempRankScale = 1.4;
                }
                else if (j < TotalNotes * 0.7 - 1)
                {
                    tempRankScale = 1.6;
                }
                else if (j < TotalNotes * 0.9 - 1)
                {
                    tempRankScale = 1.8;
                }
                else
                {
                    tempRankScale = 2;
                }

                // Windows from different slots can overlap, and each active slot adds its scale to
                // the same note.
                for (int k = 0; k < 5; k++)
                {
                    if (j + 1 >= SkillStartPosition[k])
                    {
                        // Same window rule as in InitQuickCalc, with the card's LiveSkillNameInt
                        // in place of o.
                        if ((j + 1) < (SkillStartPosition[k] + S5Notes[k])
                            || (((j + 1) < (SkillStartPosition[k] + S8Notes[k])) && FT.TempCardList[k].LiveSkillNameInt > 2 && FT.TempCardList[k].LiveSkillNameInt != 9)
                            || (((j + 1) < (SkillStartPosition[k] + S12Notes[k])) && FT.TempCardList[k].LiveSkillNameInt > 5 && (FT.TempCardList[k].LiveSkillNameInt != 9) && (FT.TempCardList[k].LiveSkillNameInt != 10)))
                        {
                            if (FT.TempCardList[k].LiveSkillNameInt == 4)
                            {
                                // '.' and '2' take the LL scale and other notes the LO scale. The
                                // note weight is applied later through tempMulti, so a '.' still
                                // counts half and a '0' ten times, as in InitQuickCalc.
                                if (MusicDetail[j] == '.' || MusicDetail[j] == '2')
                                    tempRankScale += (LS.scale8LL[FT.TempCardList[k].UserLevel - 1]);
                                else
                                    tempRankScale += (LS.scale8LO[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 1)
                            {
                                if (MusicDetail[j] == '.' || MusicDetail[j] == '2')
                                    tempRankScale += (LS.scale5LL[FT.TempCardList[k].UserLevel - 1]);
                                else
                                    tempRankScale += (LS.scale5LO[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 7)
                            {
                                if (MusicDetail[j] == '.' || MusicDetail[j] == '2')
                                    tempRankScale += (LS.scale12LL[FT.TempCardList[k].UserLevel - 1]);
                                else
                                    tempRankScale += (LS.scale12LO[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 5)
                            {
                                // Only '3' takes the SS scale; a '.' takes the SO scale here,
                                // matching InitQuickCalc.
                                if (MusicDetail[j] == '3')
                                    tempRankScale += (LS.scale8SS[FT.TempCardList[k].UserLevel - 1]);
                                else
                                    tempRankScale += (LS.scale8SO[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 2)
                            {
                                if (MusicDetail[j] == '3')
                                    tempRankScale += (LS.scale5SS[FT.TempCardList[k].UserLevel - 1]);
                                else
                                    tempRankScale += (LS.scale5SO[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 8)
                            {
                                if (MusicDetail[j] == '3')
                                    tempRankScale += (LS.scale12SS[FT.TempCardList[k].UserLevel - 1]);
                                else
                                    tempRankScale += (LS.scale12SO[FT.TempCardList[k].UserLevel - 1]);
                            }
                            // A separate if chain that only the six single-scale skills match, so
                            // no card adds its scale twice.
                            if (FT.TempCardList[k].LiveSkillNameInt == 0)
                            {
                                tempRankScale += (LS.scale5S[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 3)
                            {
                                tempRankScale += (LS.scale8S[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 6)
                            {
                                tempRankScale += (LS.scale12S[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 9)
                            {
                                tempRankScale += (LS.scale5S3Star[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 10)
                            {
                                tempRankScale += (LS.scale8S3Star[FT.TempCardList[k].UserLevel - 1]);
                            }
                            else if (FT.TempCardList[k].LiveSkillNameInt == 11)
                            {
                                tempRankScale += (LS.scale12S3Star[FT.TempCardList[k].UserLevel - 1]);
                            }
                        }
                    }
                }
                TempScore = TempScore + Math.Round(s * tempMulti * tempRankScale);
            }
            return TempScore;
        }
    }
}
