/*
 * Links one slider to one of three saved volume settings, chosen by _volume. It reads the value at
 * start and writes every change back.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSliders : MonoBehaviour
{
    private enum VolumeKind { Master, Sound, Music }

    [SerializeField] private Slider _slider;
    [SerializeField] private VolumeKind _volume;

    private void Start()
    {
        _slider.value = GetVolume();
        // The listener is added after the initial value is set, so that assignment does not write
        // the setting back.
        _slider.onValueChanged.AddListener(SetVolume);
    }

    private float GetVolume() => _volume switch
    {
        VolumeKind.Master => STR.GameState.userSettings.masterVolume,
        VolumeKind.Sound => STR.GameState.userSettings.soundVolume,
        VolumeKind.Music => STR.GameState.userSettings.musicVolume,
        _ => 0
    };

    private void SetVolume(float v)
    {
        switch (_volume)
        {
            case VolumeKind.Master:
                STR.GameState.userSettings.masterVolume = v;
                break;
            case VolumeKind.Sound:
                STR.GameState.userSettings.soundVolume = v;
                break;
            case VolumeKind.Music:
                STR.GameState.userSettings.musicVolume = v;
                break;
        }
    }

    private void Reset()
    {
        _slider = GetComponent<Slider>();
    }
}
