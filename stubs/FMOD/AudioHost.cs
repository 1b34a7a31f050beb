// Stand-in only (no FMOD counterpart): how the start program (run/) tells the sounds that play.
using System.Globalization;
using System.Linq;
using System.Text;

namespace FMOD.Studio
{
    public static class AudioHost
    {
        /// <summary>
        /// The playing event instances in the order they were made, one a line: the event's path and its parameters.
        /// </summary>
        public static string Describe()
        {
            var text = new StringBuilder();
            foreach (InstanceState s in StudioState.Instances(null).Where(s => s.state == PLAYBACK_STATE.PLAYING).OrderBy(s => s.handle.ToInt64()))
            {
                text.Append("Sound '").Append(s.description.path).Append('\'');
                foreach (var p in s.parameters.OrderBy(p => p.Key))
                    text.Append(' ').Append(p.Key).Append('=').Append(p.Value.ToString(CultureInfo.InvariantCulture));
                text.Append('\n');
            }
            return text.ToString();
        }
    }
}
