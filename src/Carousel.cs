/*
 * Shows one panel at a time by name: OnEnable opens _defaultPanel, and SetPanel activates each
 * panel whose key matches case-insensitively and deactivates the rest.
 */
using UnityEngine;

public class Carousel : MonoBehaviour {
	public string _defaultPanel;

	[System.Serializable]
	public struct Panel {
		public string name;
		public GameObject go;
	}

	public Panel[] _panels;

	void OnEnable() {
		if (!string.IsNullOrEmpty(_defaultPanel)) {
			SetPanel(_defaultPanel);
		}
	}

	public void SetPanel(string name) {
		bool foundPanel = false;
		for (int i = 0; i < _panels.Length; ++i) {
			// A blank entry name falls back to the GameObject's name.
			string key = string.IsNullOrWhiteSpace(_panels[i].name) ? _panels[i].go.name : _panels[i].name;
			bool show = name.Equals(key, System.StringComparison.InvariantCultureIgnoreCase);
			_panels[i].go.SetActive(show);
			foundPanel |= show;
		}
		// "!NONE" hides every panel without logging an error.
		if (!foundPanel && name != "!NONE") {
			Debug.LogError("Could not find panel with name '" + name + "'");
		}
	}
}
