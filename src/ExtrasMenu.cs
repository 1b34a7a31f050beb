/*
 * Builds one button for each Extras found under _extrasParent every time the menu is enabled. An
 * unlocked extra gets a button with its localized name that opens its panel. A locked one opens
 * the shared locked panel showing its unlock text. SetActivePanel keeps at most one panel visible
 * at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtrasMenu : MonoBehaviour
{
    private GameObject currentActive;

    public RectTransform _buttonsParent;
    public RectTransform _extrasParent;
    Extras[] allExtras;
    public Button _buttonPrefab;

    public GameObject _lockedPanel;
    public TMPro.TMP_Text _lockedPanelInfo;

    private void Awake()
    {
        // Inactive children are included so hidden extras are found; all of them start hidden.
        allExtras = _extrasParent.GetComponentsInChildren<Extras>(true);

        for (int i = 0; i < allExtras.Length; i++)
        {
            allExtras[i].gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Buttons from the last opening are removed first so they are not duplicated.
        foreach (var c in _buttonsParent.GetComponentsInChildren<Button>())
        {
            Destroy(c.gameObject);
        }

        for (var i = 0; i < allExtras.Length; i++)
        {
            // A copy for each loop pass, so each button's listener refers to its own extra.
            var extra = allExtras[i];
            var button = Instantiate(_buttonPrefab, _buttonsParent);
            if (allExtras[i].IsUnlocked())
            {
                var label = button.GetComponent<LocalizeLabel>();
                label._format = "";
                label.Refresh(Localization.FindElement(extra._nameElement));

                button.onClick.AddListener(() => { SetActivePanel(extra.gameObject); });
            }
            else
            {
                button.onClick.AddListener(() =>
                {
                    _lockedPanelInfo.text = (extra.GetUnlockLabel());
                    SetActivePanel(_lockedPanel);
                });
            }
        }
    }

    private void OnDisable()
    {
        SetActivePanel(null);
    }

    /// <summary>
    /// Hides the panel shown before and shows the given one; passing null, as OnDisable does, just
    /// hides.
    /// </summary>
    void SetActivePanel(GameObject extra)
    {
        if (currentActive)
            currentActive.SetActive(false);
        if (extra)
            extra.SetActive(true);
        currentActive = extra;
    }
}
