/*
 * When its scene starts, finds the HideoutManager and begins the hideout for the configured
 * chapter.
 */
using UnityEngine;

namespace STR
{
    public class HideoutStarter : MonoBehaviour
    {
        public GameStoryChapter _level;

        private void Start()
        {
            FindObjectOfType<HideoutManager>().BeginHideout(_level);
        }
    }
}
