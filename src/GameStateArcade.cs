/*
 * Serializable arcade progress and chosen options, defaulting to 8 custards, Normal difficulty,
 * and Po and LaaLaa enabled.
 */
using System;

[Serializable]
public class GameStateArcade
{
    public int bestScore;
    public TimePerCustard bestTime;
    public ArcadeAchievement achievements;
    public int custardCount = 8;
    public TinkyDifficulty tinkyDifficulty = TinkyDifficulty.Normal;
    public PoDifficulty poDifficulty = PoDifficulty.Enable;
    public LaaLaaDifficulty laaLaaDifficulty = LaaLaaDifficulty.Enable;
    public TimeOfDay timeOfDay;
}
