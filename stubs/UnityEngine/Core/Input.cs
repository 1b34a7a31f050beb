// Stand-in for the legacy UnityEngine.Input manager and KeyCode (Unity engine): the game reads the Input
// System instead, so every key, button and axis answers "not pressed" / zero.
namespace UnityEngine
{
    public static class Input
    {
        public static bool anyKey { get { return false; } }
        public static string inputString { get { return ""; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
    }
}
