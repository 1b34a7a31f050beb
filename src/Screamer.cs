/// <summary>
/// Screamer kinds numbered in declared order from Default 0 to Never 12.
/// </summary>
public enum Screamer
{
    Default,
    TinkyFlash,
    TinkyTeleport,
    LaaLaaFlash,
    LaaLaaThanks,
    DipsyFlash,
    BasementDeath,
    CollectMiniGameDeath,
    PoAgro,
    VersusSlides,
    ShadowtubbyDeath,
    SuperSecretEnding,
    Never
}
