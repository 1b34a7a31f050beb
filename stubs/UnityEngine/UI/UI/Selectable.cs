// Stand-in for UnityEngine.UI.Selectable (Unity UI): interactable state, CanvasGroup checks, pointer/selection state and navigation.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Selectable, this stub has no public targetGraphic, spriteState or
    /// animationTriggers properties, so the target graphic can only come from the image setter or
    /// from the Graphic that Awake finds on the same object.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        protected static Selectable[] s_Selectables = new Selectable[10];
        protected static int s_SelectableCount = 0;

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        [NonSerialized] private bool m_SelectableEnabled;
        [NonSerialized] private int m_CurrentIndex = -1;

        protected Selectable() { }

        /// <summary>
        /// These setters store the value and refresh the visual state even when it equals the old
        /// one, whereas Unity's setters return early when the value is unchanged.
        /// </summary>
        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; OnSetProperty(); } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        public Image image
        {
            get { return m_TargetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        private bool isPointerInside { get; set; }
        private bool isPointerDown { get; set; }
        private bool hasSelection { get; set; }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                    return SelectionState.Disabled;
                if (isPointerDown)
                    return SelectionState.Pressed;
                if (hasSelection)
                    return SelectionState.Selected;
                if (isPointerInside)
                    return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        // CanvasGroups above (up to one that ignores its parents) may forbid interaction.
        private bool GroupsAllowInteraction()
        {
            foreach (var g in CanvasGroup.GroupsAbove(transform))
                if (!g.interactable)
                    return false;
            return true;
        }

        /// <summary>
        /// Unity caches the CanvasGroup verdict and recomputes it only when canvas groups or the
        /// parent change. Here GroupsAllowInteraction walks the groups on every call, so a group
        /// change shows up at once, even before OnCanvasGroupChanged runs.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return GroupsAllowInteraction() && m_Interactable;
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null)
                m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnCanvasGroupChanged()
        {
            OnSetProperty();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            OnSetProperty();
        }

        protected override void OnEnable()
        {
            if (m_SelectableEnabled)
                return;
            base.OnEnable();
            if (s_SelectableCount == s_Selectables.Length)
                Array.Resize(ref s_Selectables, s_Selectables.Length * 2);
            m_CurrentIndex = s_SelectableCount;
            s_Selectables[m_CurrentIndex] = this;
            s_SelectableCount++;
            isPointerDown = false;
            bool selected = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
            hasSelection = selected;
            DoStateTransition(currentSelectionState, true);
            m_SelectableEnabled = true;
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            OnCanvasGroupChanged();
        }

        /// <summary>
        /// Unity applies this refresh with a fade during play and instantly only in the editor
        /// outside play mode. This stub always passes instant, so property, canvas-group and
        /// animation-driven refreshes never fade.
        /// </summary>
        private void OnSetProperty()
        {
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            if (!m_SelectableEnabled)
                return;
            s_SelectableCount--;
            if (m_CurrentIndex >= 0 && m_CurrentIndex <= s_SelectableCount)
            {
                s_Selectables[s_SelectableCount].m_CurrentIndex = m_CurrentIndex;
                s_Selectables[m_CurrentIndex] = s_Selectables[s_SelectableCount];
            }
            s_Selectables[s_SelectableCount] = null;
            m_CurrentIndex = -1;
            InstantClearState();
            base.OnDisable();
            m_SelectableEnabled = false;
        }

        /// <summary>
        /// Unity also fires the normal animation trigger here when the transition is Animation.
        /// This stub only resets the tint to white or clears the override sprite.
        /// </summary>
        protected virtual void InstantClearState()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
                m_TargetGraphic.CrossFadeColor(Color.white, 0f, true, true);
            else if (m_Transition == Transition.SpriteSwap && image != null)
                image.overrideSprite = null;
        }

        // Colour tints and sprite swaps apply at once; the animation transition is not played.
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy)
                return;
            Color tintColor;
            Sprite transitionSprite;
            switch (state)
            {
                case SelectionState.Highlighted:
                    tintColor = m_Colors.highlightedColor;
                    transitionSprite = m_SpriteState.highlightedSprite;
                    break;
                case SelectionState.Pressed:
                    tintColor = m_Colors.pressedColor;
                    transitionSprite = m_SpriteState.pressedSprite;
                    break;
                case SelectionState.Selected:
                    tintColor = m_Colors.selectedColor;
                    transitionSprite = m_SpriteState.selectedSprite;
                    break;
                case SelectionState.Disabled:
                    tintColor = m_Colors.disabledColor;
                    transitionSprite = m_SpriteState.disabledSprite;
                    break;
                default:
                    tintColor = m_Colors.normalColor;
                    transitionSprite = null;
                    break;
            }
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
                m_TargetGraphic.CrossFadeColor(tintColor * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
            else if (m_Transition == Transition.SpriteSwap && image != null)
                image.overrideSprite = transitionSprite;
        }

        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
            float maxScore = float.NegativeInfinity;
            float maxFurthestScore = float.NegativeInfinity;
            bool wantsWrapAround = navigation.wrapAround && (m_Navigation.mode == Navigation.Mode.Vertical || m_Navigation.mode == Navigation.Mode.Horizontal);
            Selectable bestPick = null;
            Selectable bestFurthestPick = null;
            for (int i = 0; i < s_SelectableCount; ++i)
            {
                Selectable sel = s_Selectables[i];
                if (sel == this || sel == null)
                    continue;
                if (!sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
                    continue;
                var selRect = sel.transform as RectTransform;
                Vector3 selCenter = Vector3.zero;
                if (selRect != null)
                {
                    Rect r = selRect.rect;
                    selCenter = new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f);
                }
                Vector3 myVector = sel.transform.TransformPoint(selCenter) - pos;
                float dot = Vector3.Dot(dir, myVector);
                float score;
                if (wantsWrapAround && dot < 0f)
                {
                    score = -dot * myVector.sqrMagnitude;
                    if (score > maxFurthestScore)
                    {
                        maxFurthestScore = score;
                        bestFurthestPick = sel;
                    }
                    continue;
                }
                if (dot <= 0f)
                    continue;
                score = dot / myVector.sqrMagnitude;
                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = sel;
                }
            }
            if (wantsWrapAround && bestPick == null)
                return bestFurthestPick;
            return bestPick;
        }

        private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null)
                return Vector3.zero;
            if (dir != Vector2.zero)
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            Rect r = rect.rect;
            return new Vector3(r.x + r.width * 0.5f + r.width * dir.x * 0.5f, r.y + r.height * 0.5f + r.height * dir.y * 0.5f, 0f);
        }

        private void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive())
                eventData.selectedObject = sel.gameObject;
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return m_Navigation.selectOnLeft;
            if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
                return FindSelectable(transform.rotation * Vector3.left);
            return null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return m_Navigation.selectOnRight;
            if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
                return FindSelectable(transform.rotation * Vector3.right);
            return null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return m_Navigation.selectOnUp;
            if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
                return FindSelectable(transform.rotation * Vector3.up);
            return null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return m_Navigation.selectOnDown;
            if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
                return FindSelectable(transform.rotation * Vector3.down);
            return null;
        }

        public virtual void OnMove(AxisEventData eventData)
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

        protected bool IsPressed()
        {
            if (!IsActive() || !IsInteractable())
                return false;
            return isPointerDown;
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive() || !IsInteractable())
                return;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
