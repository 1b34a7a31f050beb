/*
 * Combinable bit-flag arcade achievements, one bit each so several fit in one value
 * (DemonDifficulty is 64), plus a one-member collect-quest enum.
 */
using System;

[Flags]
public enum ArcadeAchievement
{
    Highscore = 1 << 0,
    HighDifficulty = 1 << 1,
    NegativeScore = 1 << 2,
    NegativeScore2 = 1 << 3,
    DemonDifficulty = 1 << 6
}

public enum CollectQuest
{
    CollectCustards
}
