/*
 * AI action ids. Invalid is 0, so a default-initialised value reads as Invalid, and the rest count
 * up from Empty 1 to FakeAttack 23.
 */
namespace SysaNex.CoreAI
{
    public enum AIAction
    {
        Invalid = 0,
        Empty,
        Teleport,
        PlaySpawnGrunt,
        AFK_Wait,
        Stalker_AfkWait,
        Stalker_StandStill,
        Wait,
        RechargeStamina,
        TeleportEffect_Video,
        TeleportEffect_KillSky,
        TeleportEffect_Ripple,
        RunningAttack_Chase,
        AttackSelect,
        Attack,
        MaybeDoSpookyTeleport,
        WalkAndTeleportToPlayer,
        WalkToPlayer,
        IncreaseActionScore,
        DecreaseAnger,
        GetTrapped,
        ForceSlowdownPlayer,
        BeginRage,
        FakeAttack
    }
}
