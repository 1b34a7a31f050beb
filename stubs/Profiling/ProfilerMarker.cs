// Stand-in for Unity.Profiling.ProfilerMarker and ProfilerCategory (Unity engine): plain, nothing is recorded.
namespace Unity.Profiling
{
    public readonly struct ProfilerCategory
    {
        public ProfilerCategory(string categoryName)
        {
            Name = categoryName;
        }

        public string Name { get; }

        public static ProfilerCategory Internal => new ProfilerCategory("Internal");

        public static ProfilerCategory Ai => new ProfilerCategory("Ai");

        public override string ToString() => Name;
    }

    public readonly struct ProfilerMarker
    {
        private readonly string m_Name;

        /// <summary>
        /// Ignores the category; Unity's marker also offers Begin, End and Auto.
        /// </summary>
        public ProfilerMarker(ProfilerCategory category, string name)
        {
            m_Name = name;
        }
    }
}
