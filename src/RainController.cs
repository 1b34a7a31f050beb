using UnityEngine;

public class RainController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
    /// <summary>
    /// Height above the camera, and an offset along the rain's own forward axis, where a negative
    /// value places it behind.
    /// </summary>
    public float m_Height = 25;
    public float m_ForwardOffset = -7;

    // Update is called once per frame
    void Update()
    {
        transform.position = Player.Instance.Camera.transform.position;
        transform.Translate(0f, m_Height, m_ForwardOffset);
        transform.rotation = Quaternion.Euler(0, Player.Instance.Camera.transform.eulerAngles.y, 0);
    }
}
