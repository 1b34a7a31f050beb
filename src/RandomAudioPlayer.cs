/*
 * Plays a one-shot FMOD event at random intervals, at a random spot near one of the configured
 * points that lies within the event's maximum distance of the camera. When the scheduled time
 * passes, Update positions a new instance in 3D and starts it. It releases the instance right
 * after starting it, so FMOD frees it once playback ends, and then schedules the next play between
 * minTimeToPlay and maxTimeToPlay seconds later.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomAudioPlayer : MonoBehaviour
{
    public EventReference sound;
    [Space] public Point[] positions;
    public float minTimeToPlay;
    public float maxTimeToPlay;
    
    private float nextTimeToPlay;
    private void Start()
    {
        nextTimeToPlay = Time.time + Random.Range(minTimeToPlay, maxTimeToPlay);
    }

    private void Update()
    {
        if (Time.time > nextTimeToPlay)
        {
            EventDescription description = RuntimeManager.GetEventDescription(sound);
            EventInstance playSound = RuntimeManager.CreateInstance(sound);

            var pos = SelectPositionToPlay(description);
            playSound.set3DAttributes(pos.To3DAttributes());
            
            playSound.start();
            playSound.release();

            nextTimeToPlay = Time.time + Random.Range(minTimeToPlay, maxTimeToPlay);
        }
    }

    private Vector3 SelectPositionToPlay(EventDescription desc)
    {
        if (!Player.Instance)
            return Vector3.zero;
        
        if (positions.Length == 0)
            return Vector3.zero;

        desc.getMinMaxDistance(out var min, out var max);
        
        // Find out which point you can play in
        Vector3 playerPos = Player.Instance.Camera.transform.position;
        var ret = new System.Collections.Generic.List<Point>();
        for (int i = 0; i < positions.Length; i++)
        {
            if (Vector3.Distance(playerPos, positions[i].point.position) < max)
            {
                ret.Add(positions[i]);
            }
        }

        if (ret.Count == 0)
        {
            // When no point is in range, the sound is still played, but at -10,000,000 on every
            // axis.
            return Vector3.one * -10000000;
        }

        int index = ret.Count == 1 ? 0 : Random.Range(0, ret.Count);
        Point selectedPoint = ret[index];

        Vector3 randomPositionAround = selectedPoint.point.position;
        // The spot lies in a vertical cylinder: a disc of the point's radius on X/Z, and a height
        // offset between 0 and height above the point.
        var insideCircle = Random.insideUnitCircle * selectedPoint.radius;
        float y = (Random.Range(0f, 1f) * selectedPoint.height);
        return randomPositionAround + new Vector3(insideCircle.x, y, insideCircle.y);
    }

    [System.Serializable]
    public struct Point
    {
        public Transform point;
        public float radius;
        public float height;
    }
}
