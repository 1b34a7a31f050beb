/*
 * Generic lazy singleton: it finds an existing T in the scene or creates a hidden, unsaved
 * GameObject with a T added, kept across scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(T)) as T;

                if (!_instance)
                {
                    GameObject g = new GameObject();
                    g.name = typeof(T).Name;
                    g.hideFlags |= HideFlags.DontSave;
                    // Only an instance created here survives scene loads; one found in the scene
                    // keeps its normal lifetime.
                    DontDestroyOnLoad(g);

                    _instance = g.AddComponent<T>();
                }
            }

            return _instance;
        }
    }
}
