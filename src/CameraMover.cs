using Cysharp.Threading.Tasks;
using PrimeTween;
using UnityEngine;

/// <summary>
/// Blends the view to a cutscene camera target and back, freezing the player while it is in use.
/// </summary>
public class CameraMover : MonoBehaviour
{
    public float m_LerpLength = 0.3f;
    public GameObject m_LerpTarget;

    void Start()
    {
        m_LerpTarget.SetActive(false);
    }

    public void MoveCinemachineCamera(bool InOrOut)
    {
        //set blend lerp length so we can do smooth transitions.
        Player.Instance.Brain.m_DefaultBlend.m_Time = m_LerpLength;
        //disable player so it doesnt block camer movement.
        Player.Instance.FreezePlayer(InOrOut, true, true);
        //change the camera target so that we can move the character in
        //game and animate the cinemachine camera using UMI
        m_LerpTarget.SetActive(InOrOut);
    }
}
