/*
 * A public parameterless method starts a faded load of the configured level and does not wait for
 * it.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using STR;

public class LoadLevelEvt : MonoBehaviour
{
    public GameLevel level;
    public void LoadLevel_evt()
    {
        GameSceneManager.LoadScenesWithFade(level).Forget();
    }
}
