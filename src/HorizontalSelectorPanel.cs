/*
 * A selectable that cycles through string options on left and right input. It shows the chosen
 * option's text and fades one indicator per option toward a normal, selected or locked colour.
 * SetOptions resets the selection and marks the indicators dirty. LateUpdate then rebuilds them,
 * applies _lock to the extra graphics and buttons, and refreshes the label. Bind ties the
 * selection to an outside value: the value is read silently on binding and on enable, and user
 * changes raise OnSelectionChanged and then the setter.
 */
using System;
using System.Linq;
using SysaNex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HorizontalSelectorPanel : Selectable
{
	[SerializeField]
	private Color _optionColorNormal = Color.white;

	[SerializeField]
	private Color _optionColorSelected = Color.white;

	[SerializeField]
	private Color _optionColorLocked = Color.white;

	[SerializeField]
	private Graphic[] _lockableGraphics = Array.Empty<Graphic>();

	[SerializeField]
	private Button[] _buttons = Array.Empty<Button>();

	[SerializeField]
	private int _selectedOption;

	[SerializeField]
	private string[] _options;

	[SerializeField]
	private TMPro.TMP_Text _selectedOptionText;

	[SerializeField]
	private RectTransform _optionIndicatorRoot;

	[SerializeField]
	private Graphic _optionIndicator;

	[Space]
	[Min(0f)]
	[SerializeField]
	private float _optionColorFadeTime;

	[Space]
	[SerializeField]
	public bool _lock;

	[SerializeField]
	private Color _normalColor = Color.white;

	[SerializeField]
	private Color _lockedColor = Color.white;

	private Color[] allOptionsColors = Array.Empty<Color>();

	private Graphic[] allOptionsIndicators = Array.Empty<Graphic>();

	private bool isBound;

	private ExcelElement[] bindingLabels;

	private Func<int> getValueFunc;

	private Action<int> setValueFunc;

	private bool initialized;

	private bool optionsDirty;

	public Action<int> OnSelectionChanged;

	public int SelectedOption => _selectedOption;

	public string SelectedOptionValue => _options[_selectedOption];

	protected override void OnEnable()
	{
		base.OnEnable();
		if (isBound)
		{
			// Re-reads the bound value without raising callbacks, since it may have changed while
			// the panel was disabled.
			SelectOption(getValueFunc(), silent: true);
			if (bindingLabels != null)
			{
				// Removing first keeps a single subscription, because Bind has already subscribed
				// before the first enable.
				Localization.OnLanguageChanged -= RefreshOnLanguageChange;
				Localization.OnLanguageChanged += RefreshOnLanguageChange;
				RefreshOnLanguageChange();
			}
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (isBound && bindingLabels != null)
		{
			Localization.OnLanguageChanged -= RefreshOnLanguageChange;
		}
	}

	private void RefreshOnLanguageChange()
	{
		// Overwrites labels in place by index, so _options must line up with bindingLabels as Bind
		// sets them.
		for (int i = 0; i < _options.Length; i++)
		{
			_options[i] = bindingLabels[i].ReadLocalized(0, "MIS//EL");
		}
	}

	private void LateUpdate()
	{
		for (int i = 0; i < _lockableGraphics.Length; i++)
		{
			if ((bool)_lockableGraphics[i])
			{
				_lockableGraphics[i].color = (_lock ? _lockedColor : _normalColor);
			}
		}
		for (int j = 0; j < _buttons.Length; j++)
		{
			if ((bool)_buttons[j])
			{
				_buttons[j].interactable = !_lock;
			}
		}
		if (Application.isPlaying)
		{
			if (optionsDirty && Application.isPlaying)
			{
				optionsDirty = false;
				// Runs on the frame after SetOptions. Old indicators are destroyed, and one copy
				// of _optionIndicator per option is parented under _optionIndicatorRoot and
				// activated.
				DestroySelectors();
				allOptionsIndicators = new Graphic[_options.Length];
				allOptionsColors = new Color[_options.Length];
				for (int k = 0; k < _options.Length; k++)
				{
					allOptionsColors[k] = _optionColorNormal;
					Graphic indicator = UnityEngine.Object.Instantiate(_optionIndicator, _optionIndicatorRoot, true);
					indicator.gameObject.SetActive(value: true);
					allOptionsIndicators[k] = indicator;
				}
			}
			// Colours move toward their target by unscaledDeltaTime divided by
			// _optionColorFadeTime. A 0.2 s fade at 0.02 s per frame closes 10% of the gap each
			// frame.
			float num = 1f / _optionColorFadeTime;
			for (int l = 0; l < allOptionsColors.Length; l++)
			{
				ref Color reference = ref allOptionsColors[l];
				bool num2 = l == _selectedOption;
				Color color = (num2 ? _optionColorSelected : _optionColorNormal);
				if (_lock && num2)
				{
					color = _optionColorLocked;
				}
				reference = Color.Lerp(reference, color, Time.unscaledDeltaTime * num);
				if ((bool)allOptionsIndicators[l])
				{
					allOptionsIndicators[l].color = reference;
				}
			}
		}
		// The range check covers an empty option list, where the wrapped index stays -1.
		if (_selectedOption >= 0 && _selectedOption < _options.Length)
		{
			_selectedOptionText.text = _options[_selectedOption];
		}
	}

	public void NextOption()
	{
		SelectOption(_selectedOption + 1);
	}

	public void PreviousOption()
	{
		SelectOption(_selectedOption - 1);
	}

	/// <summary>
	/// Callbacks fire only when silent is false and the wrapped index really changed. With one
	/// option, NextOption wraps back to 0 and raises nothing.
	/// </summary>
	public void SelectOption(int index, bool silent = false)
	{
		int selectedOption = _selectedOption;
		_selectedOption = index;
		ClampOption();
		if (!silent && selectedOption != _selectedOption)
		{
			OnSelectionChanged?.Invoke(_selectedOption);
			if (isBound)
			{
				setValueFunc(_selectedOption);
			}
		}
	}

	/// <summary>
	/// Wraps rather than clamps: with three options, -1 becomes 2 and 3 becomes 0.
	/// </summary>
	private void ClampOption()
	{
		if (_selectedOption < 0)
		{
			_selectedOption = _options.Length - 1;
		}
		if (_selectedOption >= _options.Length)
		{
			_selectedOption = 0;
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		Debug.Log("Pointer down! ");
		base.OnPointerDown(eventData);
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
			if (!_lock)
			{
				PreviousOption();
			}
			break;
		case MoveDirection.Right:
			if (!_lock)
			{
				NextOption();
			}
			break;
		default:
			base.OnMove(eventData);
			break;
		}
	}

	public void SetOptions(params string[] options)
	{
		_selectedOption = 0;
		_options = options;
		optionsDirty = true;
	}

	/// <summary>
	/// Replaces the option texts only, keeping the selection and the existing indicators.
	/// </summary>
	public void UpdateOptions(params string[] options)
	{
		_options = options;
	}

	private void DestroySelectors()
	{
		for (int i = 0; i < allOptionsIndicators.Length; i++)
		{
			if ((bool)allOptionsIndicators[i])
			{
				UnityEngine.Object.Destroy(allOptionsIndicators[i].gameObject);
			}
		}
	}

	public void Bind(Func<int> getValue, Action<int> onChanged, params ExcelElement[] options)
	{
		isBound = true;
		// Labels are read in the current language now and kept in bindingLabels for later language
		// refreshes.
		SetOptions(options.Select((ExcelElement el) => el.ReadLocalized(0, "MIS//EL")).ToArray());
		getValueFunc = getValue;
		setValueFunc = onChanged;
		bindingLabels = options;
		SelectOption(getValue(), silent: true);
		Localization.OnLanguageChanged += RefreshOnLanguageChange;
	}

	/// <summary>
	/// Uses each object's ToString as its label, and the labels do not follow language changes.
	/// </summary>
	public void Bind(Func<int> getValue, Action<int> onChanged, params object[] options)
	{
		isBound = true;
		SetOptions(options.Select((object el) => el.ToString()).ToArray());
		getValueFunc = getValue;
		setValueFunc = onChanged;
		SelectOption(getValue(), silent: true);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		// Hovering with the pointer selects this control, so mouse and navigation focus stay
		// together.
		EventSystem.current.SetSelectedGameObject(base.gameObject, eventData);
		base.OnPointerEnter(eventData);
	}
}
