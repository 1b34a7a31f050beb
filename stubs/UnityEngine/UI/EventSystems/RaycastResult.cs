// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity UI): one hit of a UI raycast.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        public GameObject gameObject
        {
            get { return m_GameObject; }
            set { m_GameObject = value; }
        }

        public bool isValid
        {
            get { return module != null && gameObject != null; }
        }

        /// <summary>
        /// Zeroes every field, worldNormal included; Unity's Clear sets worldNormal to Vector3.up
        /// instead.
        /// </summary>
        public void Clear()
        {
            this = default;
        }

        public override string ToString()
        {
            return isValid ? "Name: " + gameObject + "\nmodule: " + module + "\ndistance: " + distance + "\ndepth: " + depth : "";
        }
    }
}
