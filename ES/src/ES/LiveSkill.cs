namespace ES
{
    /// <summary>
    /// Live skill scales read by Music, one value per card level: index = UserLevel - 1. S is a
    /// score skill, LL/LO a long-note skill on long notes and on other notes, SS/SO a slide-note
    /// skill on slide notes and on other notes; 5, 8 and 12 are the window lengths. The game's own
    /// table is not part of the files, so these values only keep the order the skills imply:
    /// shorter windows and higher levels give more.
    /// </summary>
    public class LiveSkill
    {
        public double[] scale5S = { 0.60, 0.65, 0.70, 0.75, 0.80 };
        public double[] scale5LL = { 1.20, 1.30, 1.40, 1.50, 1.60 };
        public double[] scale5LO = { 0.30, 0.33, 0.36, 0.39, 0.42 };
        public double[] scale5SS = { 1.20, 1.30, 1.40, 1.50, 1.60 };
        public double[] scale5SO = { 0.30, 0.33, 0.36, 0.39, 0.42 };
        public double[] scale8S = { 0.40, 0.44, 0.48, 0.52, 0.56 };
        public double[] scale8LL = { 0.80, 0.88, 0.96, 1.04, 1.12 };
        public double[] scale8LO = { 0.20, 0.22, 0.24, 0.26, 0.28 };
        public double[] scale8SS = { 0.80, 0.88, 0.96, 1.04, 1.12 };
        public double[] scale8SO = { 0.20, 0.22, 0.24, 0.26, 0.28 };
        public double[] scale12S = { 0.30, 0.33, 0.36, 0.39, 0.42 };
        public double[] scale12LL = { 0.60, 0.66, 0.72, 0.78, 0.84 };
        public double[] scale12LO = { 0.15, 0.165, 0.18, 0.195, 0.21 };
        public double[] scale12SS = { 0.60, 0.66, 0.72, 0.78, 0.84 };
        public double[] scale12SO = { 0.15, 0.165, 0.18, 0.195, 0.21 };
        public double[] scale5S3Star = { 0.30, 0.33, 0.36, 0.39, 0.42 };
        public double[] scale8S3Star = { 0.20, 0.22, 0.24, 0.26, 0.28 };
        public double[] scale12S3Star = { 0.15, 0.165, 0.18, 0.195, 0.21 };
    }
}
