/*
 * Extension that reports whether an FMOD Studio event instance is playing, counting the starting
 * state as playing.
 */
using FMOD.Studio;

namespace SysaNex
{
    public static class FMODExtensions
    {
        public static bool IsPlaying(this EventInstance instance)
        {
            instance.getPlaybackState(out PLAYBACK_STATE state);
            return state == PLAYBACK_STATE.STARTING || state == PLAYBACK_STATE.PLAYING;
        }

    }
}
