/*
 * Analytics event ids; Invalid is -1, so CustardCollected is 0 and Count equals the number of real
 * events, 12.
 */
using UnityEngine;

public enum GameAnalyticEvent
{
   Invalid = -1,
   CustardCollected,
   TookDamageFromTinky,
   GotTrapped,
   TrappedTinky,
   KilledPo,
   AgroedPo,
   GaveBunnyToLaaLaa,
   AgroedLaaLaa,
   GaveBunnyToDipsy,
   PlayerDied,
   ArcadeTimerOver,
   Cheat,
   Count
}
