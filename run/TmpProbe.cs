using UnityEngine;
public class TmpProbe : MonoBehaviour
{
    int last, n;
    void Start() { AudioActions.PlayerMadeNoise += v => Debug.Log("PROBE noise " + v); }
    void Update()
    {
        var f = Player.Instance ? Player.Instance.GetComponent<FootstepSystem>() : null;
        if (f && f.lastFrameDidStep != last) { last = f.lastFrameDidStep; n++;
            Physics.Raycast(f.transform.position, Vector3.down, out RaycastHit hit, 3f, -1);
            Debug.Log($"PROBE step {n} at {f.transform.position} hit={(hit.collider ? hit.collider.name : "none")}"); }
    }
}
