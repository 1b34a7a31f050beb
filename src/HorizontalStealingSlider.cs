/*
 * A slider whose arrow input steps the value along its own axis and passes other directions on to
 * UI navigation. Pointer input counts only inside _usableRect. Presses and drags end in SnapValue,
 * which rounds the normalized value to multiples of _stepSize.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HorizontalStealingSlider : Slider
{
	public bool _useCustomStepSize;

	[Min(0f)]
	public float _stepSize;

	public RectTransform _usableRect;

	/// <summary>
	/// The arrow-input step in value units: _stepSize when _useCustomStepSize is set, otherwise the
	/// base step.
	/// </summary>
	private float StepSize
	{
		get
		{
			if (!_useCustomStepSize)
			{
				return base.stepSize;
			}
			return _stepSize;
		}
	}

	public override void OnMove(AxisEventData eventData)
	{
		if (!this.IsActive() || !this.IsInteractable())
		{
			base.OnMove(eventData);
			return;
		}
		// Directions along the slider's axis change the value, flipped by reverseValue; Right on a
		// horizontal slider adds StepSize. Cross-axis directions go to BaseMove.
		switch (eventData.moveDir)
		{
		case MoveDirection.Left:
			if (base.axis == Axis.Horizontal)
			{
				Set(base.reverseValue ? (value + StepSize) : (value - StepSize));
			}
			else
			{
				BaseMove(eventData);
			}
			break;
		case MoveDirection.Right:
			if (base.axis == Axis.Horizontal)
			{
				Set(base.reverseValue ? (value - StepSize) : (value + StepSize));
			}
			else
			{
				BaseMove(eventData);
			}
			break;
		case MoveDirection.Up:
			if (base.axis == Axis.Vertical)
			{
				Set(base.reverseValue ? (value - StepSize) : (value + StepSize));
			}
			else
			{
				BaseMove(eventData);
			}
			break;
		case MoveDirection.Down:
			if (base.axis == Axis.Vertical)
			{
				Set(base.reverseValue ? (value + StepSize) : (value - StepSize));
			}
			else
			{
				BaseMove(eventData);
			}
			break;
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		fallThoughPointerDown = true;
		if (!MayDrag(eventData))
		{
			return;
		}
		base.OnPointerDown(eventData);
		m_Offset = Vector2.zero;
		// A press on the handle records the grab point inside it, so dragging keeps the handle
		// under the pointer.
		if (m_HandleContainerRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.pointerPressRaycast.screenPosition, eventData.enterEventCamera))
		{
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.pointerPressRaycast.screenPosition, eventData.pressEventCamera, out var localPoint))
			{
				m_Offset = localPoint;
			}
		}
		else if (RectTransformUtility.RectangleContainsScreenPoint(_usableRect, eventData.pointerPressRaycast.screenPosition, eventData.enterEventCamera))
		{
			// A press elsewhere in _usableRect jumps the value to the pointer; presses outside
			// both rects leave it unchanged.
			UpdateDrag(eventData, eventData.pressEventCamera);
		}
		SnapValue();
	}

	public override void OnDrag(PointerEventData eventData)
	{
		// Tests the original press position, so a drag that began outside _usableRect never moves
		// the slider.
		if (RectTransformUtility.RectangleContainsScreenPoint(_usableRect, eventData.pointerPressRaycast.screenPosition, eventData.enterEventCamera))
		{
			base.OnDrag(eventData);
			SnapValue();
		}
	}

	private void SnapValue()
	{
		// Works in normalized units: a _stepSize of 0.25 turns 0.6 into round(2.4)/4 = 0.5. A zero
		// step turns snapping off.
		if (_stepSize <= 0f)
		{
			return;
		}
		float num = 1f / _stepSize;
		base.normalizedValue = Mathf.Round(base.normalizedValue * num) / num;
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		EventSystem.current.SetSelectedGameObject(base.gameObject, eventData);
		base.OnPointerEnter(eventData);
	}

	private void BaseMove(AxisEventData eventData)
	{
		switch (eventData.moveDir)
		{
		case MoveDirection.Right:
			Navigate(eventData, FindSelectableOnRight());
			break;
		case MoveDirection.Up:
			Navigate(eventData, FindSelectableOnUp());
			break;
		case MoveDirection.Left:
			Navigate(eventData, FindSelectableOnLeft());
			break;
		case MoveDirection.Down:
			Navigate(eventData, FindSelectableOnDown());
			break;
		}
	}

	private void Navigate(AxisEventData eventData, Selectable sel)
	{
		// With no active neighbour, the selection stays on the slider.
		if ((bool)sel && sel.IsActive())
		{
			eventData.selectedObject = sel.gameObject;
		}
	}
}
