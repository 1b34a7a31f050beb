/*
 * Keeps the last-awakened instance's VideoPlayer where the VHS renderer can read it.
 */
using UnityEngine;
using UnityEngine.Video;

public class VHSEffectVideo : MonoBehaviour {
	public static VHSEffectVideo instance;
	public VideoPlayer _video;

	void Awake() {
		instance = this;
	}
}
