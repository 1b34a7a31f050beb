/*
 * A debug harness for a teleport effect. F1 snaps obj1 to destPos and leaves obj2 at the start as
 * a posed copy for visibilityTime seconds. F2 glides obj1 through each destPos2 point in turn.
 * Each run returns obj1 to startPos after five seconds. Presses start independent tasks, so
 * overlapping runs can interleave.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;

public class TestTinkyTeleportEffect : MonoBehaviour
{
    [SerializeField] private float visibilityTime;
    [SerializeField] private float transitionTime;
    [SerializeField] private Transform startPos;
    [SerializeField] private Transform destPos;
    [SerializeField] private Transform[] destPos2;

    [Space]
    [SerializeField] private Transform obj1;
    [SerializeField] private Transform obj2;

    [Space]
    [SerializeField] private Transform[] transforms1;
    [SerializeField] private Transform[] transforms2;

    /// <summary>
    /// Starts with obj1 at the start point and the copy hidden.
    /// </summary>
    private void Start()
    {
        obj1.position = startPos.position;
        obj2.gameObject.SetActive(false);
    }

    void Update()
    {
        if (Keyboard.current.f1Key.wasPressedThisFrame)
        {
            anim().Forget();
        }

        if (Keyboard.current.f2Key.wasPressedThisFrame)
        {
            anim2().Forget();
        }
    }

    private async UniTask anim()
    {
        obj1.position = startPos.position;
        // Copies each pose from transforms1 onto the matching entry of transforms2, so the
        // afterimage matches obj1's current pose. transforms2 must have at least as many entries
        // as transforms1.
        for (int i = 0; i < transforms1.Length; i++)
        {
            transforms2[i].position = transforms1[i].position;
            transforms2[i].rotation = transforms1[i].rotation;
        }

        obj2.gameObject.SetActive(true);
        obj2.position = startPos.position;

        obj1.position = destPos.position;

        await UniTask.Delay(TimeSpan.FromSeconds(visibilityTime));
        obj2.gameObject.SetActive(false);
        
        await UniTask.Delay(TimeSpan.FromSeconds(5));
        obj1.position = startPos.position;
        obj2.gameObject.SetActive(false);
    }

    private async UniTask anim2()
    {
        for (int i = 0; i < destPos2.Length; i++)
        {
            float t = 0.0f;
            var beginPos = obj1.position;
            var endPos = destPos2[i].position;

            // t grows by deltaTime / transitionTime, so each leg takes about transitionTime
            // seconds. For example, 0.5 seconds at 60 fps is about 30 frames. Vector3.Lerp clamps
            // t, so overshooting 1 ends exactly on the point.
            while (t < 1.0f)
            {
                t += Time.deltaTime * (1 / transitionTime);
                obj1.position = Vector3.Lerp(beginPos, endPos, t);
                await UniTask.Yield();
            }

            // Holds for two seconds at each point, and each next leg begins from wherever obj1
            // ended.
            await UniTask.Delay(TimeSpan.FromSeconds(2f));
        }

        await UniTask.Delay(TimeSpan.FromSeconds(5));
        obj1.position = startPos.position;
        obj2.gameObject.SetActive(false);
    }
}
