// Stand-in for UnityEngine.UI.GraphicRegistry (Unity UI): the active graphics of each canvas, from the enabled Graphic components.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class GraphicRegistry
    {
        private static GraphicRegistry s_Instance;

        protected GraphicRegistry() { }

        public static GraphicRegistry instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = new GraphicRegistry();
                return s_Instance;
            }
        }

        /// <summary>
        /// Rebuilt from enabled graphics on each call, sorted by depth; Unity returns a stored list
        /// kept by registration.
        /// </summary>
        public static IList<Graphic> GetRaycastableGraphicsForCanvas(Canvas canvas)
        {
            return Collect(canvas, true);
        }

        private static List<Graphic> Collect(Canvas canvas, bool raycastOnly)
        {
            var result = new List<Graphic>();
            if (canvas == null)
                return result;
            foreach (var g in Graphic.s_ActiveGraphics.ToArray())
            {
                if (g == null || !g.isActiveAndEnabled)
                    continue;
                if (raycastOnly && !g.raycastTarget)
                    continue;
                if (g.canvas == canvas)
                    result.Add(g);
            }
            result.Sort((a, b) => a.depth.CompareTo(b.depth));
            return result;
        }
    }
}
