/*
 * A marker component that tags a scene position with a point type and a point class.
 */
using UnityEngine;

[System.Serializable]
public class Spawnpoint : MonoBehaviour
{
    public PointType m_PointType;
    public PointClass m_PointClass;
}
