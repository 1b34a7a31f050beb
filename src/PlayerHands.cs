/*
 * Caches the Animator on its own object and exposes an arm pivot and offset.
 */
using UnityEngine;

public class PlayerHands : MonoBehaviour
{
    public Transform m_ArmsPivot;
    public Vector3 m_ArmsOffset;

    public Animator Animator { get; private set; }
    void Awake()
    {
        Animator = GetComponent<Animator>();
    }
}
