// Stand-in for UnityEngine.UI.Slider (Unity UI, the project's modified uGUI): clamped value with onValueChanged, drags along the axis;
// axis, reverseValue, stepSize, m_Offset, m_HandleRect, m_HandleContainerRect, fallThoughPointerDown, MayDrag and UpdateDrag are
// protected, as HorizontalStealingSlider reaches them.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        /// <summary>
        /// Unlike Unity, this enum has no BottomToTop, so TopToBottom is the only vertical
        /// direction, and every vertical slider here runs reversed (reverseValue is true).
        /// </summary>
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        protected enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] protected RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        [NonSerialized] private Image m_FillImage;
        [NonSerialized] private Transform m_FillTransform;
        [NonSerialized] private RectTransform m_FillContainerRect;
        [NonSerialized] private Transform m_HandleTransform;
        [NonSerialized] protected RectTransform m_HandleContainerRect;
        [NonSerialized] protected Vector2 m_Offset = Vector2.zero;

        // Set by subclasses before a pointer-down passes through to the base handling.
        [NonSerialized] protected bool fallThoughPointerDown;

        protected Slider() { }

        public RectTransform fillRect
        {
            get { return m_FillRect; }
            set
            {
                m_FillRect = value;
                UpdateCachedReferences();
                UpdateVisuals();
            }
        }

        public Direction direction
        {
            get { return m_Direction; }
            set
            {
                m_Direction = value;
                UpdateVisuals();
            }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue == value)
                    return;
                m_MinValue = value;
                Set(m_Value);
                UpdateVisuals();
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue == value)
                    return;
                m_MaxValue = value;
                Set(m_Value);
                UpdateVisuals();
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                if (m_WholeNumbers == value)
                    return;
                m_WholeNumbers = value;
                Set(m_Value);
                UpdateVisuals();
            }
        }

        public virtual float value
        {
            get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(minValue, maxValue))
                    return 0f;
                return Mathf.InverseLerp(minValue, maxValue, value);
            }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // The step of one keyboard/gamepad move: 1 for whole numbers, otherwise a tenth of the range.
        protected float stepSize
        {
            get { return wholeNumbers ? 1f : (maxValue - minValue) * 0.1f; }
        }

        protected Axis axis
        {
            get { return (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? Axis.Horizontal : Axis.Vertical; }
        }

        protected bool reverseValue
        {
            get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateCachedReferences();
            Set(m_Value, false);
            UpdateVisuals();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        /// <summary>
        /// In Unity this override also re-reads the value from the animated fill anchors, fill
        /// amount or handle anchors, and raises onValueChanged when the value moved. In this stub
        /// it only triggers the base Selectable refresh, and m_Value is left as it was.
        /// </summary>
        protected override void OnDidApplyAnimationProperties()
        {
            base.OnDidApplyAnimationProperties();
        }

        private void UpdateCachedReferences()
        {
            if (m_FillRect != null && m_FillRect != transform as RectTransform)
            {
                m_FillTransform = m_FillRect.transform;
                m_FillImage = m_FillRect.GetComponent<Image>();
                m_FillContainerRect = m_FillTransform.parent as RectTransform;
            }
            else
            {
                m_FillRect = null;
                m_FillContainerRect = null;
                m_FillImage = null;
            }
            if (m_HandleRect != null && m_HandleRect != transform as RectTransform)
            {
                m_HandleTransform = m_HandleRect.transform;
                m_HandleContainerRect = m_HandleTransform.parent as RectTransform;
            }
            else
            {
                m_HandleRect = null;
                m_HandleContainerRect = null;
            }
        }

        private float ClampValue(float input)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers)
                newValue = Mathf.Round(newValue);
            return newValue;
        }

        /// <summary>
        /// Unity's public SetValueWithoutNotify is absent here. Outside code can set the value only
        /// through value or normalizedValue, which always notify. Silent updates go through
        /// Set(input, false) from this class or a subclass.
        /// </summary>
        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback)
                m_OnValueChanged.Invoke(newValue);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (!IsActive())
                return;
            UpdateVisuals();
        }

        // Anchors the fill and the handle at the normalized value, as uGUI does.
        private void UpdateVisuals()
        {
            float nv = normalizedValue;
            bool horizontal = axis == Axis.Horizontal;
            if (m_FillContainerRect != null && m_FillRect != null)
            {
                Vector2 anchorMin = Vector2.zero;
                Vector2 anchorMax = Vector2.one;
                if (m_FillImage != null && m_FillImage.type == Image.Type.Filled)
                    m_FillImage.fillAmount = nv;
                else if (reverseValue)
                {
                    if (horizontal) anchorMin.x = 1f - nv; else anchorMin.y = 1f - nv;
                }
                else
                {
                    if (horizontal) anchorMax.x = nv; else anchorMax.y = nv;
                }
                m_FillRect.anchorMin = anchorMin;
                m_FillRect.anchorMax = anchorMax;
            }
            if (m_HandleContainerRect != null && m_HandleRect != null)
            {
                Vector2 anchorMin = Vector2.zero;
                Vector2 anchorMax = Vector2.one;
                float a = reverseValue ? 1f - nv : nv;
                if (horizontal)
                {
                    anchorMin.x = a;
                    anchorMax.x = a;
                }
                else
                {
                    anchorMin.y = a;
                    anchorMax.y = a;
                }
                m_HandleRect.anchorMin = anchorMin;
                m_HandleRect.anchorMax = anchorMax;
            }
        }

        protected void UpdateDrag(PointerEventData eventData, Camera cam)
        {
            RectTransform clickRect = m_HandleContainerRect != null ? m_HandleContainerRect : m_FillContainerRect;
            if (clickRect == null)
                return;
            Rect r = clickRect.rect;
            float size = axis == Axis.Horizontal ? r.width : r.height;
            if (size <= 0f)
                return;
            // Unity first adjusts the pointer position for multiple displays before this
            // conversion. This stub passes eventData.position unchanged.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, cam, out Vector2 localCursor))
                return;
            float along = axis == Axis.Horizontal ? localCursor.x - r.x - m_Offset.x : localCursor.y - r.y - m_Offset.y;
            float val = Mathf.Clamp01(along / size);
            normalizedValue = reverseValue ? 1f - val : val;
        }

        protected bool MayDrag(PointerEventData eventData)
        {
            return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
                return;
            base.OnPointerDown(eventData);
            m_Offset = Vector2.zero;
            if (m_HandleContainerRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.pointerPressRaycast.screenPosition, eventData.enterEventCamera))
            {
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.pointerPressRaycast.screenPosition, eventData.pressEventCamera, out Vector2 localMousePos))
                    m_Offset = localMousePos;
            }
            else
            {
                UpdateDrag(eventData, eventData.pressEventCamera);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
                return;
            UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    if (axis == Axis.Horizontal && FindSelectableOnLeft() == null)
                        Set(reverseValue ? value + stepSize : value - stepSize);
                    else
                        base.OnMove(eventData);
                    break;
                case MoveDirection.Right:
                    if (axis == Axis.Horizontal && FindSelectableOnRight() == null)
                        Set(reverseValue ? value - stepSize : value + stepSize);
                    else
                        base.OnMove(eventData);
                    break;
                case MoveDirection.Up:
                    if (axis == Axis.Vertical && FindSelectableOnUp() == null)
                        Set(reverseValue ? value - stepSize : value + stepSize);
                    else
                        base.OnMove(eventData);
                    break;
                case MoveDirection.Down:
                    if (axis == Axis.Vertical && FindSelectableOnDown() == null)
                        Set(reverseValue ? value + stepSize : value - stepSize);
                    else
                        base.OnMove(eventData);
                    break;
            }
        }

        public override Selectable FindSelectableOnLeft()
        {
            if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal)
                return null;
            return base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal)
                return null;
            return base.FindSelectableOnRight();
        }

        public override Selectable FindSelectableOnUp()
        {
            if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical)
                return null;
            return base.FindSelectableOnUp();
        }

        public override Selectable FindSelectableOnDown()
        {
            if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical)
                return null;
            return base.FindSelectableOnDown();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            eventData.useDragThreshold = false;
        }
    }
}
