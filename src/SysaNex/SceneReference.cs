/*
 * Serializable value that identifies a scene by name, path, build index and GUID. The Scene
 * constructor fills the name and path from the given scene, looks up the build index from the path
 * and leaves the GUID empty. Equality, hashing, ordering and the implicit string conversion all go
 * by the path alone, so two references with the same path match even if their other fields differ.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace SysaNex
{
    [Serializable]
    public struct SceneReference : IComparable<SceneReference>
    {
        [SerializeField]
        private int buildIndex;

        [SerializeField]
        private string sceneName;

        [SerializeField]
        private string scenePath;

        [SerializeField]
        private string sceneGUID;

        private static bool isDomainReload;
        
        public SceneReference(Scene scene)
        {
            // Resets every field first, which satisfies the struct rule that all fields are
            // assigned before the constructor finishes.
            this = default;
            sceneName = scene.name;
            scenePath = scene.path;
            // SceneUtility.GetBuildIndexByScenePath returns -1 when the path is not in the build
            // settings.
            buildIndex = SceneUtility.GetBuildIndexByScenePath(scenePath);
            sceneGUID = "";
        }
        
        public string SceneName
        {
            get => sceneName;
            private set => sceneName = value;
        }

        public string ScenePath
        {
            get => scenePath;
            private set => scenePath = value;
        }

        public string Guid => sceneGUID;

        public int BuildIndex => buildIndex;
        
        private bool Equals(SceneReference other)
        {
            return ScenePath == other.ScenePath;
        }

        public override bool Equals(object obj)
        {
            if(!(obj is SceneReference tOther))
                return false;
            
            return obj.GetType() == GetType() && Equals(tOther);
        }

        public override int GetHashCode()
        {
            return ScenePath==null ? 0 : ScenePath.GetHashCode();
        }

        // For the sake of a purely alphabetically sorting order
        public int CompareTo(SceneReference other)
        {
            // Ordinal comparison sorts by character code, so uppercase letters sort before
            // lowercase ones.
            return string.Compare(scenePath, other.scenePath, StringComparison.Ordinal);
        }

        public static implicit operator string(SceneReference sceneReference)
        {
            return sceneReference.ScenePath;
        }
    }
}
