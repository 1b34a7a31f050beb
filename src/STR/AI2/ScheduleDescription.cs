/*
 * Describes a named sequence of AI actions with two tag masks. One mask lists the tags cleared
 * when the schedule is adopted, the other the tags that may interrupt it. The extension helpers
 * treat AITags as a bit set.
 */
namespace STR.AI2
{
    [System.Serializable]
    public class ScheduleDescription
    {
        public string           Name;
			
        public AIAction[]       ActionList;
        public AITags           TagsToClear;
        
        public AITags           InterruptionsSources;

        public ScheduleDescription(string name, AIAction[] actions, AITags tagsToClear, AITags interruptionsSource = AITags.None)
        {
            Name                    = name;
            ActionList              = actions;
            TagsToClear             = tagsToClear;
            InterruptionsSources    = interruptionsSource;
        }
    }
    
    
    public static class ScheduleDescriptionExt
    {
        /// <summary>
        /// A schedule with a null or empty name counts as absent, so an instance left without a
        /// name is handled like null.
        /// </summary>
        public static bool IsActuallyNull (this ScheduleDescription desc) =>
            desc == null || string.IsNullOrEmpty(desc.Name);
        
        /// <summary>
        /// True when the two masks share any bit.
        /// </summary>
        public static bool Contains(this AITags tags, AITags tag) =>
            (tags & tag) != 0;
        
        /// <summary>
        /// Takes the mask by ref so the caller's own variable is changed, not a copy.
        /// </summary>
        public static void Add(this ref AITags tags, AITags tag) =>
            tags |= tag;
        public static void Remove(this ref AITags tags, AITags tag) =>
            tags &= ~tag;
    }
}
