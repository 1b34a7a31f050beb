/*
 * A Unity UI button that can be locked: while _lock is set, clicks and submits are ignored, and
 * each frame _lockGraphic takes the locked or normal color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Button2 : Button {
	public bool _lock;
	[Space]
	public Graphic _lockGraphic;
	public Color _lockNormalColor;
	public Color _lockLockedColor;

	void Update() {
		if (_lockGraphic) {
			if (_lock) {
				_lockGraphic.color = _lockLockedColor;
			} else {
				_lockGraphic.color = _lockNormalColor;
			}
		}
	}

	public override void OnPointerClick(PointerEventData eventData) {
		if (_lock) {
			return;
		}
		base.OnPointerClick(eventData);
	}
	
	public override void OnSubmit(BaseEventData eventData) {
		if (_lock) {
			return;
		}
		base.OnSubmit(eventData);
	}

	/// <summary>
	/// Hovering selects the button, so keyboard or gamepad selection follows the pointer; this
	/// happens even while locked.
	/// </summary>
	public override void OnPointerEnter(PointerEventData eventData) {
		EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		base.OnPointerEnter(eventData);
	}
}
