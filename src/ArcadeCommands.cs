/*
 * Console commands for testing arcade runs. "win" passes every Custard in the scene to the active
 * ArcadeQuest as if it had been collected, or to a CollectQuestLine when there is no ArcadeQuest;
 * "atime" sets the analytics recording start.
 */
using SysaNex.Debugging;
using STR;
using UnityEngine;

static class ArcadeCommands
{
    [ConsoleMethod("win", "", isCheat: false)]
    public static void win()
    {
        ArcadeQuest arcadeQuest = GameObject.FindObjectOfType<ArcadeQuest>();
        if (arcadeQuest)
        {
            Custard[] custards = GameObject.FindObjectsOfType<Custard>();
            for (int i = 0; i < custards.Length; ++i)
            {
                arcadeQuest.OnCustardCollected(custards[i]);
            }

            return;
        }

        var collectQuestLine = GameObject.FindObjectOfType<CollectQuestLine>();
        if (collectQuestLine)
        {
            Custard[] custards = GameObject.FindObjectsOfType<Custard>();
            for (int i = 0; i < custards.Length; ++i)
            {
                collectQuestLine.OnCustardCollected(custards[i]);
            }

            return;
        }
    }

    [ConsoleMethod("atime", "", isCheat: false)]
    public static void SetArcadeTime(float time)
    {
        // The start is set to the current time minus time, so a call with 90 makes the recording
        // begin 90 seconds before this moment.
        GameAnalytics.instance.timeStartedRecording = Time.timeAsDouble - time;
    }
}
