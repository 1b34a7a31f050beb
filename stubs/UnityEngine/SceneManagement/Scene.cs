// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a handle to a scene of the stand-in SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public int handle;
        public string name;
        public string path;
        public int buildIndex = -1;
        public bool isLoaded;
        public bool unloading;
        public bool placeholder;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        [SerializeField] int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        internal SceneData Data { get { return SceneManager.DataOf(m_Handle); } }

        public int handle { get { return m_Handle; } }
        public string name { get { return Data?.name; } set { if (Data != null) Data.name = value; } }
        public string path { get { return Data?.path; } }
        public int buildIndex { get { return Data != null ? Data.buildIndex : -1; } }
        /// <summary>
        /// This is always false in this stub, while Unity reports whether the scene has unsaved
        /// changes in the editor.
        /// </summary>
        public bool isDirty { get { return false; } }

        public bool IsValid()
        {
            var d = Data;
            return d != null && (d.isLoaded || SceneManager.IsLoading(d));
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
        public override string ToString() { return name ?? "(invalid scene)"; }
    }
}
