// Own managed score state (copy of GameScore_Internal.GameScore) that GameScoreClass hands to the scenes and the result panel.
namespace GameScoreSpace
{
    public class GameScore
    {
        public float[] statusRuleArr;
        public int statusRuleArrLength;
        public float[] continueRuleArr;
        public int continueRuleArrLength;
        public int[] statusCountArr;
        public int[] continueCountArr;
        public int involveCount;
        public int[] statusExclusiveCountArr;
        public float curStatus;
        public int statusIndex;
        public float curScore;
        public float curTotalScore;
        public int priority;
    }

    // judgement codes of AudioProcess.getNewStatus, used as indexes of statusExclusiveCountArr
    public enum ScoreStatus
    {
        Miss = 0,
        Good = 1,
        Nice = 4,
        Exactly = 5,
    }
}
