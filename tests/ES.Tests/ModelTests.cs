/*
 * Unit tests for the scoring model: the three Music score calculations and its skill windows,
 * Card's parsing of skill text into colour, kind, percent and a numeric skill code, FinalTotal's
 * choice of solo-live subs, the sort comparers and ActivityProcess's event plans. Fixtures are
 * kept to a few notes or a single day so each expected value can be traced in the comment beside
 * it. Several expectations read LiveSkill's scale tables directly instead of repeating their
 * numbers.
 */
using System.Collections;
using Xunit;

namespace ES.Tests
{
    public class MusicTests
    {
        /// <summary>
        /// Chart "1.01": weights 1, 0.5, 10, 1 (12.5 in all); combo scales 1.4, 1.6, 1.8, 2.0.
        /// Slot 0's skill covers notes 2 and 3.
        /// </summary>
        static Music ShortSong()
        {
            Music music = new Music();
            music.MusicDetail = "1.01";
            // Only slot 0 gets a window, so only the weights 0.5 and 10 of notes 2 and 3 enter the
            // skill terms below.
            music.SkillStartPosition[0] = 2;
            music.S5Notes[0] = 2;
            return music;
        }

        /// <summary>
        /// Slot 0 holds a level 1 5-second score card (code 0), slot 1 a level 5 5-second long-note
        /// card (code 1) that has no skill window in this song.
        /// </summary>
        static FinalTotal Team()
        {
            FinalTotal team = new FinalTotal();
            // This Total is the 500,000 factor in the Li expectation further down.
            team.Total = 500000;
            for (int i = 0; i < 5; i++)
            {
                team.TempCardList[i] = new Card();
            }
            team.TempCardList[1].LiveSkillNameInt = 1;
            team.TempCardList[1].UserLevel = 5;
            return team;
        }

        [Fact]
        public void ThreeCalculationsScoreTheShortChart()
        {
            LiveSkill ls = new LiveSkill();
            Music music = ShortSong();
            music.InitMusic(ls);
            FinalTotal team = Team();

            // s = round(2,000,000 / 12.5) = 160,000: notes 224,000 + 128,000 + 2,880,000 + 320,000.
            Assert.Equal(3552000, music.QuickBasicScore);
            // Skill: 160,000 * (0.5 + 10) * 0.6 = 1,008,000; (3,552,000 + 1,008,000) / 2.
            Assert.Equal(2280000, music.QuickCalcMusicScore(team));
            // s = 80,000: 112,000 + 80,000 * 0.5 * 2.2 + 80,000 * 10 * 2.4 + 160,000.
            Assert.Equal(2280000, music.CalcMusicScore(team, ls));

            // LiBasicScore 4 and LiBasicScale 2 are the multiplier and the divisor in the expected
            // formula below.
            music.LiBasicScore = 4;
            music.LiBasicScale = 2;
            music.Li5S[0] = 11;
            // Li5S[1] = 10 with Li5SL[1] = 4 gives slot 1 four notes at 1.6 and the remaining 10 -
            // 4 = 6 at 0.42, while slot 0's Li5S[0] = 11 is taken at 0.6.
            music.Li5S[1] = 10;
            music.Li5SL[1] = 4;
            // 0.6 * 11 + (1.6 * 4 + 0.42 * 6) = 15.52; 500,000 * 4 + 500,000 * 15.52 / 2.
            Assert.Equal(5880000, music.LiCalcMusicScore(team, ls));
        }

        [Fact]
        public void SkillWindowsFollowTheSkillLength()
        {
            LiveSkill ls = new LiveSkill();
            Music music = new Music();
            music.MusicDetail = "11111111";
            music.SkillStartPosition[0] = 1;
            music.S5Notes[0] = 2;
            music.S8Notes[0] = 4;
            music.S12Notes[0] = 6;
            music.InitMusic(ls);
            // 250,000 is 2,000,000 spread over this chart's total weight of 8.
            double s = 250000;

            // A 5-second skill covers 2 notes, an 8-second one 4 and a 12-second one 6; the
            // three-star 8-second code (10) stops at 4 and the three-star 5-second code (9) at 2.
            Assert.Equal(System.Math.Round(s * 2 * ls.scale5S[0]), music.QuickCalc[0, 0, 0]);
            Assert.Equal(System.Math.Round(s * 4 * ls.scale8S[0]), music.QuickCalc[0, 3, 0]);
            Assert.Equal(System.Math.Round(s * 6 * ls.scale12S[0]), music.QuickCalc[0, 6, 0]);
            Assert.Equal(System.Math.Round(s * 2 * ls.scale5S3Star[0]), music.QuickCalc[0, 9, 0]);
            Assert.Equal(System.Math.Round(s * 4 * ls.scale8S3Star[0]), music.QuickCalc[0, 10, 0]);
        }

        [Fact]
        public void LongAndSlideSkillsWeighTheirOwnNotes()
        {
            LiveSkill ls = new LiveSkill();
            Music music = new Music();
            music.MusicDetail = "2.31";
            music.SkillStartPosition[0] = 1;
            music.S5Notes[0] = 4;
            music.InitMusic(ls);
            // round(2,000,000 / 3.5) = 571,429. Both expected sums cover a weight of 3.5 (1.5 + 2
            // and 1 + 2.5), the whole chart, so every note counts in each window.
            double s = System.Math.Round(2000000 / 3.5);

            // Long-note skill: the long note and the half note at the long-note scale, the others
            // at the other-note scale. Slide skill: only the slide note at the slide scale.
            Assert.Equal(System.Math.Round(s * (1.5 * ls.scale5LL[2] + 2 * ls.scale5LO[2])), music.QuickCalc[0, 1, 2]);
            Assert.Equal(System.Math.Round(s * (ls.scale5SS[2] + 2.5 * ls.scale5SO[2])), music.QuickCalc[0, 2, 2]);
        }
    }

    public class CardTests
    {
        [Fact]
        public void AnalyzeReadsCenterSkillAndLiveSkill()
        {
            Card card = new Card();
            card.CenterSkill = "蓝色偶像的舞蹈提升80%";
            card.LiveSkill = "8秒长条得分提升";
            card.UserLevel = 3;
            card.Dance1 = 3000;
            card.Vocal1 = 2500;
            card.Performance1 = 2000;
            card.Analyze();

            Assert.Equal("蓝色", card.CenterSkillColor);
            Assert.Equal("舞蹈", card.CenterSkillKind);
            Assert.Equal(0.8, card.CenterSkillPercent);
            // Dance1 + Vocal1 + Performance1 = 3000 + 2500 + 2000 = 7500.
            Assert.Equal(7500, card.Total1);
            // With UserLevel 3, the expected name carries 三卡 ahead of the skill text. Code 4 fits
            // the table below: the 8-second block starts at 3 and long notes add 1.
            Assert.Equal("三卡8秒长条得分提升", card.LiveSkillName);
            Assert.Equal(4, card.LiveSkillNameInt);
        }

        /// <summary>
        /// Codes form blocks of three by length, 5 seconds from 0, 8 from 3 and 12 from 6, with
        /// score, long note and slide at offsets 0, 1 and 2, so 12秒滑键 is 6 + 2 = 8. Star-3 rows
        /// expect 9, 10 and 11 for the three lengths, including 5秒长条, where star 5 gives 1.
        /// </summary>
        [Theory]
        [InlineData(5, "5秒长条", 1)]
        [InlineData(5, "5秒滑键", 2)]
        [InlineData(5, "8秒滑键", 5)]
        [InlineData(5, "12秒长条", 7)]
        [InlineData(5, "12秒滑键", 8)]
        [InlineData(5, "5秒得分", 0)]
        [InlineData(5, "8秒得分", 3)]
        [InlineData(5, "12秒得分", 6)]
        [InlineData(3, "5秒长条", 9)]
        [InlineData(3, "8秒得分", 10)]
        [InlineData(3, "12秒得分", 11)]
        public void LiveSkillCodeByStarAndText(int star, string skill, int code)
        {
            Card card = new Card();
            card.CenterSkill = "";
            card.CardStar = star;
            card.LiveSkill = skill;
            card.Analyze();
            Assert.Equal(code, card.LiveSkillNameInt);
        }

        [Fact]
        public void LaterCenterSkillWordsWin()
        {
            Card card = new Card();
            card.CenterSkill = "黄色红色声乐所有属性提升50%和35%";
            card.LiveSkill = "";
            // The text names two colours and two percents, and the later ones are expected; 所有属性
            // after 声乐 gives ALL.
            card.Analyze();
            Assert.Equal("红色", card.CenterSkillColor);
            Assert.Equal("ALL", card.CenterSkillKind);
            Assert.Equal(0.35, card.CenterSkillPercent);
        }

        [Fact]
        public void AnalyzeLiveSkillWithPositionPicksThatPositionsCombo()
        {
            Card card = new Card();
            card.LiveSkillComboList = new double[] { 10, 20, 30 };
            card.LiveSkillComboLList = new double[] { 1, 2, 3 };
            // The position is a zero-based index into both lists, so 2 picks the third entries, 30
            // and 3.
            card.AnalyzeLiveSkillWithPosition(2);
            Assert.Equal(30, card.LiveSkillCombo);
            Assert.Equal(3, card.LiveSkillComboL);
        }
    }

    public class FinalTotalTests
    {
        static Card NewCard(string name, double point)
        {
            Card card = new Card();
            card.CardName = name;
            // Only these two fields are set, yet the expected sub names end in -5星1卡.
            card.CalcPointWithCaptain = point;
            return card;
        }

        [Fact]
        public void SoloLiveTakesFifteenBestSubsNotInTheTeam()
        {
            FinalTotal team = new FinalTotal(NewCard("A", 100), NewCard("B", 100), NewCard("C", 100), NewCard("D", 100), NewCard("E", 100));
            ArrayList cards = new ArrayList();
            for (int i = 1; i <= 20; i++)
            {
                cards.Add(NewCard("S" + i, i));
            }
            // This card has the team's first name and the highest points. It is expected to be
            // skipped, so the subs are the fifteen highest of S1 to S20.
            cards.Add(NewCard("A", 1000));

            team.SetSoloLiveSubCard(cards);

            // "A" is in the team; the next fifteen from the end are S20 down to S6.
            Assert.Equal("S20-5星1卡", team.SoloLiveSubCard[0]);
            Assert.Equal("S6-5星1卡", team.SoloLiveSubCard[14]);
            // 6 + 7 + ... + 20 = (6 + 20) * 15 / 2 = 195, and Total adds the five team cards' 500
            // to give 695.
            Assert.Equal(195, team.SoloLiveSubTotal);
            Assert.Equal(695, team.Total);
        }

        [Fact]
        public void FewSubsLeaveEmptySlots()
        {
            FinalTotal team = new FinalTotal(NewCard("A", 1), NewCard("B", 1), NewCard("C", 1), NewCard("D", 1), NewCard("E", 1));
            ArrayList cards = new ArrayList();
            cards.Add(NewCard("X", 7));
            team.SetSoloLiveSubCard(cards);
            Assert.Equal("X-5星1卡", team.SoloLiveSubCard[0]);
            // Sub slots left unfilled hold empty strings, not null. Total 12 is the five team
            // cards of 1 plus X's 7.
            Assert.Equal("", team.SoloLiveSubCard[1]);
            Assert.Equal(12, team.Total);
        }
    }

    public class ComparerTests
    {
        [Fact]
        public void ComparersSortTeamsDownAndCaptainPointsUp()
        {
            FinalTotal low = new FinalTotal();
            FinalTotal high = new FinalTotal();
            low.HighestScore = low.HighestPTActivity = low.HighestPTNormal = low.HighestPT1_3 = low.HighestPT4 = 1;
            high.HighestScore = high.HighestPTActivity = high.HighestPTNormal = high.HighestPT1_3 = high.HighestPT4 = 2;
            // Every team comparer is expected to put the higher value first and to give 0 for a
            // team compared with itself.
            foreach (IComparer comparer in new IComparer[] { new ScoreCompare(), new PTActivityCompare(), new PTNormalCompare(), new PT1_3Compare(), new PT4Compare() })
            {
                ArrayList teams = new ArrayList { low, high };
                teams.Sort(comparer);
                Assert.Same(high, teams[0]);
                Assert.Equal(0, comparer.Compare(low, low));
            }

            Card a = new Card();
            Card b = new Card();
            // Both point fields get the same value, so these asserts hold whichever field each
            // card comparer reads. They check only the direction: down for CalcPointCompare, up
            // for the Up variant.
            a.CalcPoint = a.CalcPointWithCaptain = 1;
            b.CalcPoint = b.CalcPointWithCaptain = 2;
            ArrayList cards = new ArrayList { a, b };
            cards.Sort(new CalcPointCompare());
            Assert.Same(b, cards[0]);
            cards.Sort(new CalcPointCompareWithCaptainUp());
            Assert.Same(a, cards[0]);
        }
    }

    public class ActivityProcessTests
    {
        /// <summary>
        /// One event day from 12:00 to 21:00 (9 hours: 18 stamina, 540 / 35 = 15 tickets), no
        /// daily bonus.
        /// </summary>
        static ActivityProcess OneDay()
        {
            ActivityProcess p = new ActivityProcess();
            // Equal StartDay and EndDay make the span a single day. 540 / 35 = 15.43 becomes the
            // 15 tickets in the summary.
            p.StartDay = 1;
            p.EndDay = 1;
            p.is15000Bouns = false;
            p.isBigVIP = false;
            return p;
        }

        [Fact]
        public void CalcMainSpendsPassesThenWorksAndLevelsUp()
        {
            ActivityProcess p = OneDay();
            p.TargetScore = 60000;
            p.WorkTicketPerTimeIndex = 3;
            p.CalcMain();

            // 450 passes give four lives (40,000); five works of 4,500 follow, the second of
            // which brings the level-up to level 2.
            Assert.Equal(62500, p.tempSocre);
            // Lives alone give 40,000. Four works would reach only 58,000, short of 60,000, so the
            // fifth work passes the target at 62,500.
            Assert.Equal(4, p.tempActivityLiveTimes);
            Assert.Equal(5, p.tempWorkTimes);
            Assert.Equal(2, p.tempEndLevel);
            Assert.Equal(280, p.tempCurrentExp);
            Assert.Equal(110, p.tempActivityPass);
            Assert.Equal(103, p.tempTotalBP);
            Assert.Equal(44, p.tempTotalTicket);
            Assert.Equal(0, p.tempBuyBP);
        }

        [Fact]
        public void CalcHalfMainRepeatsTheBestTourDay()
        {
            ActivityProcess p = OneDay();
            p.StartHour = 21;
            p.StartTicket = 0;
            p.isTour = true;
            p.TourDays = 2;
            p.TourCurrentDay = 1;
            p.TourCurrentScore = 1000;
            p.TourCurrentUsedBP = 8;
            p.DoubleCard = 9;
            p.TargetScore = 3000;
            // Row 0 is day 1 with 100 + 100 + 100 + 50 = 350. Row 1 is day 2 with 200 and 100
            // around zeros, 300 in all.
            p.TourPT[0, 0] = p.TourPT[0, 1] = p.TourPT[0, 2] = 100;
            p.TourPT[0, 3] = 50;
            p.TourPT[1, 0] = 200;
            p.TourPT[1, 3] = 100;
            p.CalcHalfMain();

            // Day 1 is already played but still the best replay: 350 plain, 650 with 9 cards.
            Assert.Equal(650, p.tempTourRepeatPT3Double);
            Assert.Equal(1, p.tempTourRepeatDay3Double);
            Assert.Equal(350, p.tempTourRepeatPT0Double);
            // 1,000 + day 2's 300 + one doubled replay 650, then three works of 375.
            Assert.Equal(3075, p.tempSocre);
            Assert.Equal(1, p.tempActivityLiveTimes);
            Assert.Equal(3, p.tempWorkTimes);
            Assert.Equal(4, p.tempEndLevel);
            // All nine double cards go into the one doubled replay.
            Assert.Equal(0, p.tempDoubleCard);
            Assert.Equal(101, p.tempTotalBP);
            Assert.Equal(33, p.tempTotalTicket);
        }

        [Fact]
        public void BigVipCardsCountInEachRunAlone()
        {
            ActivityProcess p = OneDay();
            p.isBigVIP = true;
            p.TargetScore = 0;
            p.CalcMain();
            Assert.Equal(15, p.tempDoubleCard);
            // The second run is expected to give 15 again rather than 30, and the DoubleCard input
            // stays 0, so a run's cards exist only in tempDoubleCard.
            p.CalcMain();
            Assert.Equal(15, p.tempDoubleCard);
            Assert.Equal(0, p.DoubleCard);
        }

        [Fact]
        public void CalcHalfMainFromTheStartMatchesCalcMain()
        {
            ActivityProcess p = OneDay();
            p.isWorkPlan = true;
            p.isClimax = true;
            p.TargetScore = 0;
            p.CalcMain();
            double bp = p.tempTotalBP;
            // 400 + 450 - 100 = 750. CalcHalfMain must reach the same pass count and the total
            // stamina saved in bp.
            Assert.Equal(400 + 450 - 100, p.tempActivityPass);

            p.CalcHalfMain();
            Assert.Equal(750, p.tempActivityPass);
            Assert.Equal(bp, p.tempTotalBP);
        }

        [Fact]
        public void CalcHalfMainScoresOnlyTheFlatTourDaysLeft()
        {
            ActivityProcess p = OneDay();
            p.isTour = true;
            p.TourFirstPT = 1000;
            p.TourDays = 8;
            p.TourCurrentDay = 4;
            p.TourCurrentScore = 500;
            p.TargetScore = 0;
            // Replay points stay at 0, so only the flat first-cycle share of the remaining days
            // adds to the score.
            p.CalcHalfMain();

            // Half the days are played: their 500 is in TourCurrentScore, the other half adds 500.
            Assert.Equal(1000, p.tempSocre);
        }

        [Fact]
        public void TourWithoutStaminaBuysIt()
        {
            ActivityProcess p = OneDay();
            p.StartHour = 21;
            p.StartTicket = 0;
            p.isTour = true;
            p.TourFirstPT = 1000;
            p.TourRepeatPT1_3 = 100;
            p.TourRepeatPT4 = 50;
            p.TourDays = 8;
            // 1,150 is the first cycle's 1,000 plus one replay of TourRepeatPT1_3 + TourRepeatPT4
            // = 100 + 50.
            p.TargetScore = 1150;
            p.BounsBP = 0;
            p.StartBP = 0;
            p.CalcMain();

            // 27 stamina less 8 days of 19 is -125: the first cycle scores 1,000, and one replay
            // of 150 needs 125 + 19 stamina bought. Its 1,000 experience then gives two levels.
            Assert.Equal(1150, p.tempSocre);
            Assert.Equal(1, p.tempNormalLiveTimes);
            Assert.Equal(144, p.tempBuyBP);
            Assert.Equal(3, p.tempEndLevel);
            Assert.Equal(20, p.tempTotalBP);
        }
    }
}
