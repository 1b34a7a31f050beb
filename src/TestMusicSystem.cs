/*
 * A debug component that, every frame, requests a base music track chosen by trackToPlay and,
 * while enemyMusicEnabled is set, the enemy combat track. Changing these fields in the inspector
 * therefore takes effect right away.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using FMODUnity;

public class TestMusicSystem : MonoBehaviour
{
    public EventReference music0;
    public EventReference music1;
    public EventReference tinkyMusic;

    public int trackToPlay;
    public bool enemyMusicEnabled;

    void Update()
    {
        if (trackToPlay == 0)
        {
            AudioSystem.PlayMusic(MusicChannel.Base, music0, 0f);
        }
        else if (trackToPlay == 1)
        {
            AudioSystem.PlayMusic(MusicChannel.Base, music1, float.PositiveInfinity);
        }
        else
        {
            // Any trackToPlay other than 0 or 1 requests an empty event reference on the base
            // channel.
            AudioSystem.PlayMusic(MusicChannel.Base, new EventReference(), 0f);
        }

        if (enemyMusicEnabled)
        {
            var track = AudioSystem.PlayMusic(MusicChannel.Combat, tinkyMusic, 1f);
            // The combat track's FMOD event gets its EnemyIsAngry parameter set to 1.
            track.evt.setParameterByName("EnemyIsAngry", 1f);

        }
    }
}
