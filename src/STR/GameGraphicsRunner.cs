/*
 * Reapplies the graphics settings on every frame, after all Update calls have run.
 */
using UnityEngine;

namespace STR
{
    public class GameGraphicsRunner : MonoBehaviour
    {
        private void LateUpdate()
        {
            GameGraphics.RefreshGraphics();
        }
    }
}
