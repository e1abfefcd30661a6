/*
 * Simulates a player's run through a timed game event to find how many actions, bought stamina and
 * levels it takes to reach TargetScore. Callers set the public input fields, then call CalcMain
 * for a whole event or CalcHalfMain for a tour resumed partway, and read the results from the temp
 * fields. Both entry points first call calcBP. calcBP turns the event window, gifts and flags into
 * starting stamina, work tickets, bonus score and double cards. Each entry point then adds one-off
 * bonuses, charges the tour's first cycle and runs a greedy loop that takes one action per pass
 * until the score target is met. getLevelExp gives the experience threshold for each level-up
 * inside and after those loops.
 */
using System;

namespace ES
{
    /// <summary>
    /// Inputs, lookup tables and results are plain public fields with no validation. OfficeLevel,
    /// WorkTicketPerTimeIndex, LiveBPPerTimeIndex and TourDays must be inside their tables' bounds
    /// before a calculation runs, or an array access throws.
    /// </summary>
    public class ActivityProcess
    {
        /// <summary>
        /// Indexed by WorkTicketPerTimeIndex. For each work action it gives the score multiplier
        /// and, converted to int, the number of passes earned. Example: index 2 costs 2 stamina and
        /// scores 375 × 8 = 3000 when isActivityWork is set, with 8 passes and 20 × 3 = 60
        /// experience.
        /// </summary>
        public double[] WorkActivityScale = { 1, 4, 8, 12 };
        public int[] WorkExperinceSclae = { 1, 2, 3, 4 };

        /// <summary>
        /// Indexed by LiveBPPerTimeIndex. A normal live earns 10 × this value in passes and 20 ×
        /// LiveExperinceScale in experience. Example: index 3 costs 6 stamina and gives 60 passes
        /// and 300 experience.
        /// </summary>
        public double[] LiveActivityScale = { 1, 2, 3, 6, 10, 30 };
        public int[] LiveExperinceScale = { 5, 8, 10, 15, 20, 60 };

        /// <summary>
        /// Stamina cost of one work action and of one normal live, read through the two index
        /// fields. Work at index 0 costs no stamina.
        /// </summary>
        public int[] WorkTicketPerTimeTable = { 0, 1, 2, 3 };
        public int[] LiveBPPerTimeTable = { 1, 2, 3, 6, 10, 30 };
        /// <summary>
        /// isTour selects the tour branch of both calculations. isSP adds pass income and activity
        /// lives inside that branch.
        /// </summary>
        public bool isTour;
        public bool isSP;
        public int WorkTicketPerTimeIndex;
        public int LiveBPPerTimeIndex;
        /// <summary>
        /// StartDay and EndDay are inclusive day numbers. calcBP counts hours from StartHour on
        /// StartDay up to EndHour on EndDay.
        /// </summary>
        public int StartDay;
        public int StartExp;
        public bool isBounsBP;
        public int PackageBP;
        /// <summary>
        /// Cards owned at the start. calcBP copies them into tempDoubleCard, and the runs spend
        /// that copy, so this input keeps its value.
        /// </summary>
        public int DoubleCard;
        /// <summary>
        /// Values 1 to 20 add a daily bonus score in calcBP. Any other value adds nothing.
        /// </summary>
        public int ActivityAbility;

        public bool isActivityLiveUseDoubleCard;
        public bool isTourFirstCycleUseDoubleCard;
        /// <summary>
        /// Counts of bought packs. calcBP turns them into 3, 20 and 200 stamina per pack, plus 300
        /// cards for each Buy200_300Gift.
        /// </summary>
        public int Buy3Gift;
        public int Buy20Gift;
        public int Buy200_300Gift;

        /// <summary>
        /// Days in the tour's first cycle. The per-day path reads TourPT rows 0 to TourDays − 1, so
        /// the value must not exceed 30.
        /// </summary>
        public int TourDays;
        /// <summary>
        /// A nonzero TourFirstPT stands for the whole first cycle's points and replaces the TourPT
        /// table. It also makes repeat runs score TourRepeatPT1_3 and TourRepeatPT4 in place of the
        /// best TourPT day.
        /// </summary>
        public double TourFirstPT;
        public double TourRepeatPT1_3;
        public double TourRepeatPT4;
        public double TourFever;
        public bool isTourActivity1DAY3BP;
        public bool isTourActivity5Ticket3BP;
        public bool isWorkPlan;

        /// <summary>
        /// Progress already made, read only by CalcHalfMain: the score so far, the first-cycle days
        /// already played, and the stamina and cards already spent.
        /// </summary>
        public double TourCurrentScore;
        public int TourCurrentDay;
        public double TourCurrentUsedBP;
        public int TourCurrentUsedDouble;


        /// <summary>
        /// Minutes of event time per work ticket, indexed by OfficeLevel 0 to 15. With the default
        /// level 15, one ticket accrues every 35 minutes.
        /// </summary>
        public double[] WorkTicketByOfficeLevel=
        {
           60, 60, 56, 56, 53, 53, 53, 50, 50, 45, 45, 43, 43, 40, 40, 35
        };

        /// <summary>
        /// Tickets granted on each level-up, also indexed by OfficeLevel. At level 15 that is 12.
        /// </summary>
        public double[] WorkTicketOfLevelUpByOfficeLevel =
        {
            3, 3, 3, 3, 3, 5, 5, 5, 8, 8, 10, 10, 11, 11, 12, 12
        };

        /// <summary>
        /// isActivityWork chooses between the 375 and 250 base scores. The experience and pass
        /// bases are multiplied by the scale tables.
        /// </summary>
        public int WorkBaseExperience=20;
        public double WorkAcitvityBaseScore=375;
        public double WorkNormalBaseScore=250;
        public int WorkBaseActivityPass=1;

        /// <summary>
        /// An activity live gives the bare 20 experience, or 40 when cards double it. A normal live
        /// multiplies both bases by the live scale tables.
        /// </summary>
        public int LiveBaseExperience=20;
        public int LiveBaseActivityPass = 10;

        /// <summary>
        /// BounsBP is added once to the starting stamina by both entry points.
        /// </summary>
        public int BounsBP=60;
        public int BounsDiamond=800;
        public double LiveNormalScore=1;

        public double LiveActivityScore=1;
        /// <summary>
        /// Read only on non-tour runs, where it trades passes for 50 extra stamina.
        /// </summary>
        public bool isClimax;

        /// <summary>
        /// With the defaults, the window runs from 12:00 on StartDay to 21:00 on day 8.
        /// </summary>
        public int StartHour = 12;
        public int EndDay = 8;
        public int EndHour = 21;


        /// <summary>
        /// Added once on top of calcBP's totals in each entry point.
        /// </summary>
        public int StartBP = 30;
        public int StartTicket = 22;

        public int OfficeLevel = 15;

        public int StartLevel = 1;

        public bool isActivityWork=true;
        /// <summary>
        /// The greedy loops stop as soon as tempSocre reaches this value. Every loop needs some
        /// action that adds score, or it will not end.
        /// </summary>
        public double TargetScore = 3500000;
        /// <summary>
        /// NormalLiveScore is scored per stamina spent in a normal live. ActivityLiveScore is
        /// scored per 100-pass activity live.
        /// </summary>
        public double NormalLiveScore=2000;
        public double ActivityLiveScore=10000;
        /// <summary>
        /// When set, each event day adds 15000 to the bonus score. isBigVIP adds cards per day.
        /// </summary>
        public bool is15000Bouns=true;
        public bool isBigVIP = true;

        /// <summary>
        /// First-cycle points, one row per tour day and four columns per day. The first three
        /// columns cost 3 stamina each and can be doubled for 3 cards each. The fourth costs 10
        /// stamina and is never doubled, so a full day costs 19.
        /// </summary>
        public double[,] TourPT = new double[30, 4];
        /// <summary>
        /// In the tour loop, chooses repeat tour runs at 19 stamina over normal lives at
        /// tempLiveBPPerTime.
        /// </summary>
        public bool isRepeatTour = true;
        /// <summary>
        /// Starts every TourPT cell at zero, so rows that are never filled add no points.
        /// </summary>
        public ActivityProcess()
        {
            for (int i=0;i<30;i++)
            {
                for (int j=0;j<4;j++)
                {
                    TourPT[i,j]=0;
                }
            }
        }
        /// <summary>
        /// Results of the last calculation. tempTotalBP is the stamina balance, and it can drop
        /// below zero while work actions are paid for. tempBuyBP is the stamina that had to be
        /// bought. tempSocre is the running score, and the level and experience fields hold the
        /// final progression.
        /// </summary>
        public double tempTotalBP = 0;
        public double tempTotalTicket;
        public double tempTotalHour;
        public int tempCurrentExp;
        public int tempEndLevel;
        public double tempSocre;
        public int tempActivityPass = 0;
        public int tempNormalLiveTimes;
        public int tempActivityLiveTimes;
        public int tempSPNormalLiveTimes;
        public int tempSPActivityLiveTimes;
        public int tempWorkTimes;
        public int tempBuyBP;
        public int tempDoubleCard;
        public int tempBounsScore;
        public int tempWorkTicketPerTime;
        public int tempLiveBPPerTime;

        /// <summary>
        /// Best first-cycle day for repeat runs. It stores the 1-based day number and that day's
        /// total, both without cards (0) and with the first three columns doubled (3).
        /// </summary>
        public int tempTourRepeatDay0Double;
        public int tempTourRepeatDay3Double;
        public double tempTourRepeatPT0Double;
        public double tempTourRepeatPT3Double;
        /// <summary>
        /// Rebuilds the event-wide resources from the inputs: hours in the window, the ticket
        /// supply, stamina from time and gifts, the daily bonus score and cards. It resets
        /// tempTotalHour, tempBounsScore, tempTotalBP, tempDoubleCard and tempTotalTicket. It only
        /// adds to tempActivityPass.
        /// </summary>
        private void calcBP()
        {
            tempTotalHour = 0;
            tempBounsScore = 0;
            tempTotalBP = 0;
            tempDoubleCard = DoubleCard;

            // Inclusive range. If StartDay is after EndDay, no hours accrue and no stamina comes
            // from time.
            for (int i=StartDay;i<=EndDay;i++)
            {
                // The bonus rises by 200 per step, from 3000 at 1 to 5200 at 12. It then rises by
                // 100 per step, up to 6000 at 20.
                switch (ActivityAbility)
                {
                    case 1:
                        tempBounsScore += 3000;
                        break;
                    case 2:
                        tempBounsScore += 3200;
                        break;
                    case 3:
                        tempBounsScore += 3400;
                        break;
                    case 4:
                        tempBounsScore += 3600;
                        break;
                    case 5:
                        tempBounsScore += 3800;
                        break;
                    case 6:
                        tempBounsScore += 4000;
                        break;
                    case 7:
                        tempBounsScore += 4200;
                        break;
                    case 8:
                        tempBounsScore += 4400;
                        break;
                    case 9:
                        tempBounsScore += 4600;
                        break;
                    case 10:
                        tempBounsScore += 4800;
                        break;
                    case 11:
                        tempBounsScore += 5000;
                        break;
                    case 12:
                        tempBounsScore += 5200;
                        break;
                    case 13:
                        tempBounsScore += 5300;
                        break;
                    case 14:
                        tempBounsScore += 5400;
                        break;
                    case 15:
                        tempBounsScore += 5500;
                        break;
                    case 16:
                        tempBounsScore += 5600;
                        break;
                    case 17:
                        tempBounsScore += 5700;
                        break;
                    case 18:
                        tempBounsScore += 5800;
                        break;
                    case 19:
                        tempBounsScore += 5900;
                        break;
                    case 20:
                        tempBounsScore += 6000;
                        break;

                }

                if (is15000Bouns)
                {
                    tempBounsScore += 15000;
                }
                if (isBigVIP)
                {
                    // Each event day adds 15 cards to this run's working total.
                    tempDoubleCard += 15;
                }

                // Hours per day. Example: StartDay 0, EndDay 8, StartHour 12, EndHour 21 gives 12
                // + 7 × 24 + 21 = 201 hours.
                if (i == StartDay)
                {
                    // A one-day window counts only the span between the two hours, so 12 to 21
                    // gives 9.
                    if (i == EndDay)
                    {
                        tempTotalHour += (EndHour - StartHour);
                    }
                    else
                    {
                        tempTotalHour += (24 - StartHour);
                    }

                }
                else if (i == EndDay)
                {
                    tempTotalHour += (EndHour);
                }
                else
                {
                    tempTotalHour += 24;
                }
            }

            // On tours the optional tasks pay stamina: 27, 27 and 24. Off tours the work plan pays
            // 400 passes.
            if (isTour)
            {
                if (isTourActivity1DAY3BP)
                {
                    tempTotalBP += 27;
                }
                if (isTourActivity5Ticket3BP)
                {
                    tempTotalBP += 27;
                }
                if (isWorkPlan)
                {
                    tempTotalBP += 24;
                }
            }
            else
            {
                if (isWorkPlan)
                {
                    tempActivityPass += 400;
                }
            }

            tempTotalBP += 3 * Buy3Gift;
            tempTotalBP += 20 * Buy20Gift;

            // Two stamina per hour of window, so the 201-hour example gives 402.
            tempTotalBP += 2 * tempTotalHour;


            // Whole tickets only. With 201 hours at office level 15, 12060 minutes / 35 = 344.57,
            // which floors to 344.
            tempTotalTicket = Math.Floor(Convert.ToDouble( tempTotalHour * 60) / WorkTicketByOfficeLevel[OfficeLevel]);

            tempTotalBP += 200 * Buy200_300Gift;

            // The large pack also raises the card supply, on top of any daily cards added in the
            // loop above.
            tempDoubleCard += 300 * Buy200_300Gift;


        }

        /// <summary>
        /// Runs the whole event. After calcBP it adds the one-off bonuses, charges the tour's first
        /// cycle, and loops greedily until the score target is met. It then applies any level-ups
        /// the last actions earned.
        /// </summary>
        public void CalcMain()
        {
            tempActivityPass = 0;
            calcBP();

            tempSocre = 0;
            tempNormalLiveTimes = 0;
            tempActivityLiveTimes = 0;
            tempSPNormalLiveTimes = 0;
            tempSPActivityLiveTimes = 0;
            tempWorkTimes = 0;
            tempBuyBP = 0;

            // Progression starts from the input level and experience. The loops then carry
            // experience over between levels.
            tempCurrentExp = StartExp;
            tempEndLevel = StartLevel;



            // With no gifts or flags, the 201-hour example starts at 402 + 60 + 30 = 492 stamina.
            tempTotalBP = tempTotalBP + BounsBP + StartBP;
            tempTotalTicket += StartTicket;

            tempTourRepeatDay0Double=0;
            tempTourRepeatDay3Double=0;
            tempTourRepeatPT0Double=0;
            tempTourRepeatPT3Double=0;

            // With isBounsBP: 100 stamina, plus 21 more on tours or 350 passes otherwise. Without
            // it: 27 stamina on tours or 450 passes otherwise.
            if (isBounsBP)
            {
                tempTotalBP += 100;
                if (isTour)
                {
                    tempTotalBP += 21;
                }
                else
                {
                    tempActivityPass += 350;
                }
            }
            else
            {
                if (isTour)
                {
                    tempTotalBP += 27;
                }
                else
                {
                    tempActivityPass += 450;
                }
            }

            // Example: a non-tour run without isBounsBP ends this block with 450 − 100 = 350
            // passes and 50 more stamina.
            if (isClimax && !isTour)
            {
                if (isBounsBP)
                {
                    tempTotalBP += 50;
                    tempActivityPass -= 50;
                }
                else
                {
                    tempTotalBP += 50;
                    tempActivityPass -= 100;
                }

            }

            tempTotalBP += PackageBP;


            // The daily bonus total from calcBP seeds the score before any action is counted.
            tempSocre += tempBounsScore;

            // Per-action costs are fixed for the whole run from the chosen table indexes.
            tempLiveBPPerTime = LiveBPPerTimeTable[LiveBPPerTimeIndex];
            tempWorkTicketPerTime = WorkTicketPerTimeTable[WorkTicketPerTimeIndex];

            if (isTour)
            {
                // The first cycle is charged as one block at 19 stamina per day. Doubling charges
                // 9 cards per day without checking the balance. tempDoubleCard can therefore go
                // below zero, and every later 5- or 9-card check then fails.
                if (TourFirstPT != 0)
                {
                    tempSocre += TourFirstPT;
                    tempTotalBP -= 19 * TourDays;
                    if (isTourFirstCycleUseDoubleCard)
                    {
                        tempSocre += TourFirstPT;
                        tempDoubleCard -= 9 * TourDays;
                    }
                }
                else
                {
                    tempTourRepeatDay0Double = 0;
                    tempTourRepeatDay3Double = 0;
                    tempTourRepeatPT0Double = 0;
                    tempTourRepeatPT3Double = 0;


                    // Per-day path. Every row up to TourDays is scored and charged. Each day is
                    // also compared to find the best one for repeat runs.
                    for (int i = 0; i < TourDays; i++)
                    {
                        double temp04 = 0;
                        double temp03 = 0;
                        if (isSP)
                        {
                            tempActivityPass += 190;
                        }
                        // temp04 sums the four columns. temp03 sums them with the first three
                        // counted twice. Example: a row of 100, 200, 300, 400 gives temp04 = 1000,
                        // temp03 = 1600, and costs 19 stamina.
                        for (int j = 0; j < 4; j++)
                        {

                            temp04 += TourPT[i, j];
                            temp03 += TourPT[i, j];
                            tempSocre += TourPT[i, j];
                            if (j < 3)
                            {
                                temp03 += TourPT[i, j];
                                tempTotalBP -= 3;
                                // Cards are checked column by column. A short supply doubles the
                                // earliest columns and days first, and each doubled column adds 30
                                // passes on SP runs.
                                if (tempDoubleCard >= 3 && isTourFirstCycleUseDoubleCard)
                                {
                                    tempSocre += TourPT[i, j];
                                    tempDoubleCard -= 3;
                                    if (isSP)
                                    {
                                        tempActivityPass += 30;
                                    }
                                    
                                }
                            }
                            else
                            {
                                tempTotalBP -= 10;
                            }
                        }
                        // Strict comparison keeps the earliest day on ties. If every day sums to
                        // zero, the day and the total stay 0.
                        if (tempTourRepeatPT0Double < temp04)
                        {
                            tempTourRepeatPT0Double = temp04;
                            tempTourRepeatDay0Double = i + 1;
                        }
                        if (tempTourRepeatPT3Double < temp03)
                        {
                            tempTourRepeatPT3Double = temp03;
                            tempTourRepeatDay3Double = i + 1;
                        }
                    }
                }

                // The order is fixed: level-up, SP activity live, work, repeat run or normal live,
                // then buy one stamina. Each branch ends with continue, so exactly one action
                // happens per pass.
                while (tempSocre < TargetScore)
                {
                    // Level-ups are taken before anything else. Their 10 stamina and extra tickets
                    // can then fund the next action. Several level-ups in a row take several
                    // passes.
                    if (tempCurrentExp >= getLevelExp(tempEndLevel))
                    {
                        tempCurrentExp -= getLevelExp(tempEndLevel);
                        tempEndLevel++;
                        tempTotalBP += 10;
                        tempTotalTicket += WorkTicketOfLevelUpByOfficeLevel[OfficeLevel];
                        continue;
                    }

                    // Spends 100 passes. Five cards double both the score and the experience when
                    // isActivityLiveUseDoubleCard is set.
                    if (isSP && tempActivityPass >= 100)
                    {
                        tempActivityPass -= 100;
                        tempSocre += ActivityLiveScore;
                        tempCurrentExp += LiveBaseExperience;
                        tempSPActivityLiveTimes++;

                        if (tempDoubleCard >= 5 && isActivityLiveUseDoubleCard)
                        {
                            tempDoubleCard -= 5;
                            tempSocre += ActivityLiveScore;
                            tempCurrentExp += LiveBaseExperience;
                        }

                        continue;
                    }

                    // Tickets are used before any stamina-only action. Each work action still
                    // costs tempWorkTicketPerTime stamina with no balance check, so tempTotalBP
                    // can turn negative. That debt is settled after the loop.
                    if (tempTotalTicket > 0)
                    {
                        tempTotalTicket -= 1;
                        tempTotalBP -= tempWorkTicketPerTime;
                        if (isActivityWork)
                        {
                            tempSocre += WorkAcitvityBaseScore * WorkActivityScale[WorkTicketPerTimeIndex];
                        }
                        else
                        {
                            tempSocre += WorkNormalBaseScore * WorkActivityScale[WorkTicketPerTimeIndex];
                        }
                        if (isSP)
                        {
                            // On tours, work gives passes only when isSP is set.
                            tempActivityPass += WorkBaseActivityPass * Convert.ToInt32(WorkActivityScale[WorkTicketPerTimeIndex]);
                        }
                        tempCurrentExp += WorkBaseExperience * WorkExperinceSclae[WorkTicketPerTimeIndex];
                        tempWorkTimes++;
                        continue;
                    }

                    // A repeat run costs 19 stamina, the same as one day of the first cycle.
                    if (tempTotalBP >= 19 && isRepeatTour)
                    {
                        tempTotalBP -= 19;
                        if (TourFirstPT == 0)//重复回合可用
                        {
                            // With 9 cards the run scores the best doubled day and gives 1600
                            // experience, counted as an activity live. Otherwise it scores the
                            // best plain day for 1000 experience.
                            if (tempDoubleCard >= 9)
                            {
                                tempSocre += tempTourRepeatPT3Double;
                                tempDoubleCard -= 9;
                                tempCurrentExp += 1600;
                                tempActivityLiveTimes++;
                                if (isSP)
                                {
                                    tempActivityPass += 280;
                                }
                            }
                            else
                            {
                                tempSocre += tempTourRepeatPT0Double;
                                tempCurrentExp += 1000;
                                tempNormalLiveTimes++;
                                if (isSP)
                                {
                                    tempActivityPass += 190;
                                }
                            }
                        }
                        else
                        {
                            // With a fixed first-cycle total, a repeat run scores TourRepeatPT1_3
                            // + TourRepeatPT4. Nine cards add TourRepeatPT1_3 once more and 600
                            // experience.
                            tempSocre += TourRepeatPT1_3 + TourRepeatPT4;
                            tempCurrentExp += 1000;
                            if (tempDoubleCard >= 9)
                            {
                                tempSocre += TourRepeatPT1_3;
                                tempDoubleCard -= 9;
                                tempCurrentExp += 600;
                                tempActivityLiveTimes++;
                            }
                            else
                            {
                                tempNormalLiveTimes++;
                            }
                        }

                        continue;
                    }
                    else if (tempTotalBP >= tempLiveBPPerTime && !isRepeatTour)
                    {
                        tempTotalBP -= tempLiveBPPerTime;
                        tempSocre += NormalLiveScore * tempLiveBPPerTime;
                        tempActivityPass += LiveBaseActivityPass * Convert.ToInt32(LiveActivityScale[LiveBPPerTimeIndex]);
                        tempCurrentExp += LiveBaseExperience * LiveExperinceScale[LiveBPPerTimeIndex];
                        tempSPNormalLiveTimes++;
                        // Cards equal to the stamina cost double the score, passes and experience
                        // of this live.
                        if(tempDoubleCard>=tempLiveBPPerTime)
                        {
                            tempDoubleCard-=tempLiveBPPerTime;
                            tempSocre += NormalLiveScore * tempLiveBPPerTime;
                            tempActivityPass += LiveBaseActivityPass * Convert.ToInt32(LiveActivityScale[LiveBPPerTimeIndex]);
                            tempCurrentExp += LiveBaseExperience * LiveExperinceScale[LiveBPPerTimeIndex];
                        }
                        continue;
                    }
                    else
                    {
                        // Buys one stamina per pass until the 19 or the live cost can be paid. The
                        // loop only reaches this when no ticket remains.
                        tempTotalBP += 1;
                        tempBuyBP += 1;
                        continue;
                    }
                }
                // Any stamina debt left by work actions counts as bought. Example: a balance of −7
                // adds 7 to tempBuyBP and resets the balance to 0.
                if (tempTotalBP < 0)
                {
                    tempBuyBP -= Convert.ToInt32(tempTotalBP);
                    tempTotalBP = 0;
                }
            }
            else
            {
                // The non-tour order differs from the tour one: activity live, level-up, stamina
                // top-up, work, normal live, and finally a buy.
                while (tempSocre < TargetScore)
                {
                    if (tempActivityPass >= 100)
                    {
                        tempActivityPass -= 100;
                        tempSocre += ActivityLiveScore;
                        tempCurrentExp += LiveBaseExperience;
                        tempActivityLiveTimes++;
                        if (tempDoubleCard >= 5 && isActivityLiveUseDoubleCard)
                        {
                            tempDoubleCard -= 5;
                            tempSocre += ActivityLiveScore;
                            tempCurrentExp += LiveBaseExperience;
                        }
                        continue;
                    }
                    else if (tempCurrentExp >= getLevelExp(tempEndLevel))
                    {
                        tempCurrentExp -= getLevelExp(tempEndLevel);
                        tempEndLevel++;
                        tempTotalBP += 10;
                        tempTotalTicket += WorkTicketOfLevelUpByOfficeLevel[OfficeLevel];
                        continue;
                    }
                    else if (tempTotalBP < 0)
                    {
                        // Work pushed stamina below zero, so a whole live's cost is bought.
                        // Example: −2 with a cost of 10 becomes 8.
                        tempTotalBP += tempLiveBPPerTime;
                        tempBuyBP += tempLiveBPPerTime;
                        continue;
                    }
                    else if (tempTotalTicket > 0)
                    {
                        tempTotalTicket -= 1;
                        tempTotalBP -= tempWorkTicketPerTime;
                        if (isActivityWork)
                        {
                            tempSocre += WorkAcitvityBaseScore * WorkActivityScale[WorkTicketPerTimeIndex];
                        }
                        else
                        {
                            tempSocre += WorkNormalBaseScore * WorkActivityScale[WorkTicketPerTimeIndex];
                        }

                        // Off tours, every work action earns passes, whatever isSP is.
                        tempActivityPass += WorkBaseActivityPass * Convert.ToInt32(WorkActivityScale[WorkTicketPerTimeIndex]);
                        tempCurrentExp += WorkBaseExperience * WorkExperinceSclae[WorkTicketPerTimeIndex];
                        tempWorkTimes++;
                        continue;
                    }
                    else
                        if (tempTotalBP >= tempLiveBPPerTime)
                        {
                            // A normal live is counted in tempNormalLiveTimes here. On tours it is
                            // counted in tempSPNormalLiveTimes.
                            tempTotalBP -= tempLiveBPPerTime;
                            tempSocre += NormalLiveScore * tempLiveBPPerTime;
                            tempActivityPass += LiveBaseActivityPass * Convert.ToInt32(LiveActivityScale[LiveBPPerTimeIndex]);
                            tempCurrentExp += LiveBaseExperience * LiveExperinceScale[LiveBPPerTimeIndex];
                            tempNormalLiveTimes++;
                            if (tempDoubleCard >= tempLiveBPPerTime)
                            {
                                tempDoubleCard -= tempLiveBPPerTime;
                                tempSocre += NormalLiveScore * tempLiveBPPerTime;
                                tempActivityPass += LiveBaseActivityPass * Convert.ToInt32(LiveActivityScale[LiveBPPerTimeIndex]);
                                tempCurrentExp += LiveBaseExperience * LiveExperinceScale[LiveBPPerTimeIndex];
                            }
                            continue;
                        }
                    // Reached only with no tickets and too little stamina for a live. It buys one
                    // live's worth at once.
                    tempTotalBP += tempLiveBPPerTime;
                    tempBuyBP += tempLiveBPPerTime;
                }
                // Settles any debt the same way as the tour branch.
                if (tempTotalBP < 0)
                {
                    tempBuyBP -= Convert.ToInt32(tempTotalBP);
                    tempTotalBP = 0;
                }
            }


            // The target can be met with experience left above the threshold. These level-ups
            // still add stamina and tickets to the reported totals, but nothing spends them.
            while (tempCurrentExp >= getLevelExp(tempEndLevel))
            {

                tempCurrentExp -= getLevelExp(tempEndLevel);
                tempEndLevel++;
                tempTotalBP += 10;
                tempTotalTicket += WorkTicketOfLevelUpByOfficeLevel[OfficeLevel];
                continue;
            }

        }
        /// <summary>
        /// Resumes a run partway through a tour. It starts from TourCurrentScore and subtracts the
        /// stamina and cards already used, charges only the first-cycle days from TourCurrentDay
        /// on, and then runs the same loops as CalcMain.
        /// </summary>
        public void CalcHalfMain()
        {
            // The pass count is reset before calcBP, as in CalcMain, because calcBP can add to it.
            tempActivityPass = 0;
            calcBP();

            tempSocre = 0;
            tempNormalLiveTimes = 0;
            tempActivityLiveTimes = 0;
            tempWorkTimes = 0;
            tempBuyBP = 0;


            tempCurrentExp = StartExp;
            tempEndLevel = StartLevel;

            tempTotalBP = tempTotalBP + BounsBP + StartBP;
            tempTotalTicket += StartTicket;

            tempTourRepeatDay0Double = 0;
            tempTourRepeatDay3Double = 0;
            tempTourRepeatPT0Double = 0;
            tempTourRepeatPT3Double = 0;

            // The score already earned replaces the zero set above. The daily bonus from calcBP is
            // still added on top of it further down.
            tempSocre = TourCurrentScore;
            // TourCurrentUsedBP is a double, so the stamina balance can become fractional from
            // here on.
            tempTotalBP -= TourCurrentUsedBP;
            tempDoubleCard -= TourCurrentUsedDouble;

            tempSPActivityLiveTimes = 0;
            tempSPNormalLiveTimes = 0;

            if (isBounsBP)
            {
                tempTotalBP += 100;
                // Only this entry point grants the 700 extra passes for SP runs with isBounsBP.
                if (isSP)
                {
                    tempActivityPass += 700;
                }
                if (isTour)
                {
                    tempTotalBP += 21;
                }
                else
                {
                    tempActivityPass += 350;
                }
            }
            else
            {
                if (isTour)
                {
                    tempTotalBP += 27;
                }
                else
                {
                    tempActivityPass += 450;
                }
            }

            // As in CalcMain, a climax non-tour event trades passes for 50 extra stamina.
            if (isClimax && !isTour)
            {
                if (isBounsBP)
                {
                    tempTotalBP += 50;
                    tempActivityPass -= 50;
                }
                else
                {
                    tempTotalBP += 50;
                    tempActivityPass -= 100;
                }

            }

            tempTotalBP += PackageBP;


            tempSocre += tempBounsScore;

            tempLiveBPPerTime = LiveBPPerTimeTable[LiveBPPerTimeIndex];
            tempWorkTicketPerTime = WorkTicketPerTimeTable[WorkTicketPerTimeIndex];

            if (isTour)
            {
                if (TourFirstPT != 0)
                {
                    // Only the first-cycle days still remaining are scored and charged, at their
                    // share of TourFirstPT, 19 stamina and 9 cards each. The days already played
                    // are in TourCurrentScore.
                    tempSocre += TourFirstPT * (TourDays - TourCurrentDay) / TourDays;
                    // Example: TourDays 7, TourCurrentDay 3, TourFirstPT 70000 gives 70000 × 4 / 7
                    // = 40000 points and 76 stamina. Doubling takes 36 cards.
                    tempTotalBP -= 19 * (TourDays - TourCurrentDay);
                    if (isTourFirstCycleUseDoubleCard)
                    {
                        tempSocre += TourFirstPT * (TourDays - TourCurrentDay) / TourDays;
                        tempDoubleCard -= 9 * (TourDays - TourCurrentDay);
                    }
                }
                else
                {
                    tempTourRepeatDay0Double=0;
                    tempTourRepeatDay3Double=0;
                    tempTourRepeatPT0Double=0;
                    tempTourRepeatPT3Double=0;

                    // Rows before TourCurrentDay are neither scored nor charged. They still take
                    // part in the search for the best repeat day.
                    for (int i = 0; i < TourDays; i++)
                    {
                        double temp04 = 0;
                        double temp03 = 0;
                         // SP pass income is counted only for days still to be played.
                         if(i >= TourCurrentDay&&isSP)
                         {
                             tempActivityPass += 190;
                         }
                        for (int j = 0; j < 4; j++)
                        {
                            temp04 += TourPT[i, j];
                            temp03 += TourPT[i, j];
                            if (i >= TourCurrentDay)
                            {
                                tempSocre += TourPT[i, j];
                            }
                            if (j < 3)
                            {
                                temp03 += TourPT[i, j];
                                if (i >= TourCurrentDay)
                                {
                                    tempTotalBP -= 3;
                                    // As in CalcMain, cards are checked column by column, but only
                                    // for remaining days.
                                    if (tempDoubleCard >= 3 && isTourFirstCycleUseDoubleCard)
                                    {
                                        tempSocre += TourPT[i, j];
                                        tempDoubleCard -= 3;
                                        if (isSP)
                                        {
                                            tempActivityPass += 30;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (i >= TourCurrentDay) { tempTotalBP -= 10; }
                            }
                        }
                        if (tempTourRepeatPT0Double < temp04)
                        {
                            tempTourRepeatPT0Double = temp04;
                            tempTourRepeatDay0Double = i + 1;
                        }
                        if (tempTourRepeatPT3Double < temp03)
                        {
                            tempTourRepeatPT3Double = temp03;
                            tempTourRepeatDay3Double = i + 1;
                        }
                    }

                }

                // Same action order and rules as the tour loop in CalcMain.
                while (tempSocre < TargetScore)
                {
                    if (tempCurrentExp >= getLevelExp(tempEndLevel))
                    {
                        tempCurrentExp -= getLevelExp(tempEndLevel);
                        tempEndLevel++;
                        tempTotalBP += 10;
                        tempTotalTicket += WorkTicketOfLevelUpByOfficeLevel[OfficeLevel];
                        continue;
                    }

                    if (isSP && tempActivityPass >= 100)
                    {
                        tempActivityPass -= 100;
                        tempSocre += ActivityLiveScore;
                        tempCurrentExp += LiveBaseExperience;
                        tempSPActivityLiveTimes++;
                        if (tempDoubleCard >= 5 && isActivityLiveUseDoubleCard)
                        {
                            tempDoubleCard -= 5;
                            tempSocre += ActivityLiveScore;
                            tempCurrentExp += LiveBaseExperience;
                        }

                        continue;
                    }

                    if (tempTotalTicket > 0)
                    {
                        tempTotalTicket -= 1;
                        tempTotalBP -= tempWorkTicketPerTime;
                        if (isActivityWork)
                        {
                            tempSocre += WorkAcitvityBaseScore * WorkActivityScale[WorkTicketPerTimeIndex];
                        }
                        else
                        {
                            tempSocre += WorkNormalBaseScore * WorkActivityScale[WorkTicketPerTimeIndex];
                        }
                        if (isSP)
                        {
                            tempActivityPass += WorkBaseActivityPass * Convert.ToInt32(WorkActivityScale[WorkTicketPerTimeIndex]);
                        }
                        tempCurrentExp += WorkBaseExperience * WorkExperinceSclae[WorkTicketPerTimeIndex];
                        tempWorkTimes++;
                        continue;
                    }

                    // Same repeat-run choice as in CalcMain: the best day's totals from the
                    // per-day table, or the fixed repeat values.
                    if (tempTotalBP >= 19 && isRepeatTour)
                    {
                        tempTotalBP -= 19;
                        if (TourFirstPT == 0)//重复回合可用
                        {
                            if (tempDoubleCard >= 9){
                                tempSocre += tempTourRepeatPT3Double;
                                tempDoubleCard -= 9;
                                tempCurrentExp += 1600;
                                tempActivityLiveTimes++;
                                if (isSP)
                                {
                                    tempActivityPass += 280;
                                }
                            }
                            else
                            {
                                tempSocre += tempTourRepeatPT0Double;
                                tempCurrentExp += 1000;
                                tempNormalLiveTimes++;
                                if (isSP)
                                {
                                    tempActivityPass += 190;
                                }
                            }
                        }
                        else
                        {
                            tempSocre += TourRepeatPT1_3 + TourRepeatPT4;
                            tempCurrentExp += 1000;
                            if (tempDoubleCard >= 9)
                            {
                                tempSocre += TourRepeatPT1_3;
                                tempDoubleCard -= 9;
                                tempCurrentExp += 600;
                                tempActivityLiveTimes++;
                            }
                            else {
                                tempNormalLiveTimes++;
                            }
                        }

                        continue;
                    }
                    else if (tempTotalBP >= tempLiveBPPerTime && !isRepeatTour)
                    {
                        tempTotalBP -= tempLiveBPPerTime;
                        tempSocre += NormalLiveScore * tempLiveBPPerTime;
                        tempActivityPass += LiveBaseActivityPass * Convert.ToInt32(LiveActivityScale[LiveBPPerTimeIndex]);
                        tempCurrentExp += LiveBaseExperience * LiveExperinceScale[LiveBPPerTimeIndex];
                        tempSPNormalLiveTimes++;
                        if (tempDoubleCard >= tempLiveBPPerTime)
                        {
                            tempDoubleCard -= tempLiveBPPerTime;
                            tempSocre += NormalLiveScore * tempLiveBPPerTime;
                            tempActivityPass += LiveBaseActivityPass * Convert.ToInt32(LiveActivityScale[LiveBPPerTimeIndex]);
                            tempCurrentExp += LiveBaseExperience * LiveExperinceScale[LiveBPPerTimeIndex];
                        }
                        continue;
                    }
                    else
                    {
                        // One stamina is bought per pass until 19 or the live cost is covered.
                        tempTotalBP += 1;
                        tempBuyBP += 1;
                        continue;
                    }
                }
                if (tempTotalBP < 0)
                {
                    // Convert.ToInt32 rounds a fractional debt to the nearest integer before
                    // adding it to the bought count.
                    tempBuyBP -= Convert.ToInt32(tempTotalBP);
                    tempTotalBP = 0;
                }
            }
            else
            {
                // Same non-tour action order as CalcMain.
                while (tempSocre < TargetScore)
                {
                    if (tempActivityPass >= 100)
                    {
                        tempActivityPass -= 100;
                        tempSocre += ActivityLiveScore;
                        tempCurrentExp += LiveBaseExperience;
                        tempActivityLiveTimes++;
                        if (tempDoubleCard >= 5 && isActivityLiveUseDoubleCard)
                        {
                            tempDoubleCard -= 5;
                            tempSocre += ActivityLiveScore;
                            tempCurrentExp += LiveBaseExperience;
                        }
                        continue;
                    }
                    else if (tempCurrentExp >= getLevelExp(tempEndLevel))
                    {
                        tempCurrentExp -= getLevelExp(tempEndLevel);
                        tempEndLevel++;
                        tempTotalBP += 10;
                        tempTotalTicket += WorkTicketOfLevelUpByOfficeLevel[OfficeLevel];
                        continue;
                    }
                    else if (tempTotalBP < 0)
                    {
                        tempTotalBP += tempLiveBPPerTime;
                        tempBuyBP += tempLiveBPPerTime;
                        continue;
                    }
                    else if (tempTotalTicket > 0)
                    {
                        tempTotalTicket -= 1;
                        tempTotalBP -= tempWorkTicketPerTime;
                        if (isActivityWork)
                        {
                            tempSocre += WorkAcitvityBaseScore * WorkActivityScale[WorkTicketPerTimeIndex];
                        }
                        else
                        {
                            tempSocre += WorkNormalBaseScore * WorkActivityScale[WorkTicketPerTimeIndex];
                        }
                        tempActivityPass += WorkBaseActivityPass * Convert.ToInt32(WorkActivityScale[WorkTicketPerTimeIndex]);
                        tempCurrentExp += WorkBaseExperience * WorkExperinceSclae[WorkTicketPerTimeIndex];
                        tempWorkTimes++;
                        continue;
                    }
                    else
                        if (tempTotalBP >= tempLiveBPPerTime)
                        {
                            tempTotalBP -= tempLiveBPPerTime;
                            tempSocre += NormalLiveScore * tempLiveBPPerTime;
                            tempActivityPass += LiveBaseActivityPass * Convert.ToInt32(LiveActivityScale[LiveBPPerTimeIndex]);
                            tempCurrentExp += LiveBaseExperience * LiveExperinceScale[LiveBPPerTimeIndex];
                            tempNormalLiveTimes++;
                            if (tempDoubleCard >= tempLiveBPPerTime)
                            {
                                tempDoubleCard -= tempLiveBPPerTime;
                                tempSocre += NormalLiveScore * tempLiveBPPerTime;
                                tempActivityPass += LiveBaseActivityPass * Convert.ToInt32(LiveActivityScale[LiveBPPerTimeIndex]);
                                tempCurrentExp += LiveBaseExperience * LiveExperinceScale[LiveBPPerTimeIndex];
                            }
                            continue;
                        }
                    // Reached only with no tickets and too little stamina for a live. It buys one
                    // live's worth at once.
                    tempTotalBP += tempLiveBPPerTime;
                    tempBuyBP += tempLiveBPPerTime;
                }
                if (tempTotalBP < 0)
                {
                    tempBuyBP -= Convert.ToInt32(tempTotalBP);
                    tempTotalBP = 0;
                }
            }


            // Converts experience left over at the target into level-ups, each adding 10 stamina
            // and level-up tickets.
            while (tempCurrentExp >= getLevelExp(tempEndLevel))
            {

                tempCurrentExp -= getLevelExp(tempEndLevel);
                tempEndLevel++;
                tempTotalBP += 10;
                tempTotalTicket += WorkTicketOfLevelUpByOfficeLevel[OfficeLevel];
                continue;
            }

        }
        /// <summary>
        /// Experience needed to leave a level: 200 per level up to 25 (level 10 needs 2000, level
        /// 25 needs 5000), then 100 more for each level after that (26 needs 5100, 30 needs 5500).
        /// </summary>
        private int getLevelExp(int level)
        {
            int res;
            if (level < 26)
            {
                res = 200 * level;
            }
            else
            {
                res = 5000 + (level - 25) * 100;
            }
            return res;
        }
    }
}
