/*
 * Binds an object to timeline tracks by output stream name.
 */
using System;
using UnityEngine.Playables;
using Object = UnityEngine.Object;

public static class TimelineUtility
{
    public static void SetTrackBinding(PlayableDirector director, string track, Object binding)
    { 
        foreach (var playableBinding in director.playableAsset.outputs)
        {
            // The match ignores case, and every matching output is bound. When nothing matches,
            // nothing changes.
            if (playableBinding.streamName.Equals(track, StringComparison.OrdinalIgnoreCase))
            {
                director.SetGenericBinding(playableBinding.sourceObject, binding);
            }
        }
    }
}
