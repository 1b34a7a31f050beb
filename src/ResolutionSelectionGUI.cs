/*
 * Settings panel for choosing display, resolution, refresh rate and window mode. Refresh rebuilds
 * every list from Screen and preselects the current values. Changing the display moves the window
 * and refreshes, and changing the resolution rebuilds only the refresh rates for that size.
 * Nothing is applied to the screen until UI_ApplyScreenResolution reads the three selectors and
 * calls Screen.SetResolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ResolutionSelectionGUI : MonoBehaviour
{
    private DisplayInfo displayWhenOpened;
    private List<DisplayInfo> displayInfos;
    private RefreshRate selectedRefreshRate;
    [SerializeField] private HorizontalSelectorPanel _resolutionSelector;
    [SerializeField] private HorizontalSelectorPanel _refreshSelector;
    [SerializeField] private HorizontalSelectorPanel _windowModeSelector;
    [SerializeField] private HorizontalSelectorPanel _displaySelector;
    private List<Vector2Int> resolutions = new List<Vector2Int>();
    private List<RefreshRate> refreshRates = new List<RefreshRate>();

    private void OnEnable()
    {
        _displaySelector.OnSelectionChanged += OnDisplayChanged;
        _resolutionSelector.OnSelectionChanged += OnResolutionSelected;
        _refreshSelector.OnSelectionChanged += OnRefreshSelected;
        // Handlers are subscribed before Refresh, so a selection made during Refresh may reach
        // them.
        Refresh();
    }

    private void OnDisable()
    {
        _displaySelector.OnSelectionChanged -= OnDisplayChanged;
        _resolutionSelector.OnSelectionChanged -= OnResolutionSelected;
        _refreshSelector.OnSelectionChanged -= OnRefreshSelected;
    }

    private void OnRefreshSelected(int iRefresh)
    {
        // This remembered rate is used later to pick the closest match when another resolution's
        // rate list is built.
        selectedRefreshRate = refreshRates[iRefresh];
    }

    private void OnResolutionSelected(int iResolution)
    {
        UpdateRefreshRates(resolutions[iResolution].x, resolutions[iResolution].y, Screen.resolutions);
    }

    private void OnDisplayChanged(int iDisplay)
    {
        var display = displayInfos[iDisplay];
        // The window keeps its current position while moving to the chosen display, then every
        // list is rebuilt for that display.
        Screen.MoveMainWindowTo(ref display, Screen.mainWindowPosition);
        Refresh();
    }

    private void Refresh()
    {
        // The current refresh rate becomes the preferred one, so the first rate list preselects
        // the nearest available value.
        selectedRefreshRate = Screen.currentResolution.refreshRateRatio;
        displayInfos = new List<DisplayInfo>();
        Screen.GetDisplayLayout(displayInfos);
        _displaySelector.SetOptions(displayInfos.Select(i => i.name).ToArray());
        _displaySelector.SelectOption(displayInfos.IndexOf(Screen.mainWindowDisplayInfo), true);
        // SelectOption receives the ZeroFullScreenMode value cast to int, so this option order
        // must match that enum's order.
        _windowModeSelector.SetOptions(new[] { Localization.FindText("UI_SCREEN_FULL"), Localization.FindText("UI_SCREEN_BORD"), Localization.FindText("UI_SCREEN_WIND"), });
        _windowModeSelector.SelectOption((int)UnityToZeroFullscreen(Screen.fullScreenMode), true);
        RefreshResolutionList();
        // The display is recorded last; LateUpdate compares against it by name to notice when the
        // window ends up on another display.
        displayWhenOpened = Screen.mainWindowDisplayInfo;
    }

    private void LateUpdate()
    {
        // While Windowed is selected, the display selector is locked.
        _displaySelector._lock = _windowModeSelector.SelectedOption == (int)ZeroFullScreenMode.Windowed;
        if (Screen.mainWindowDisplayInfo.name != displayWhenOpened.name)
            Refresh();
    }

    private void RefreshResolutionList()
    {
        var resAll = Screen.resolutions;
        var res = Screen.currentResolution;
        resolutions.Clear();
        for (int i = 0; i < resAll.Length; i++)
        {
            var resFull = resAll[i];
            var resXY = new Vector2Int(resFull.width, resFull.height);
            // Duplicate sizes are dropped, so 1920x1080 at 60 Hz and at 144 Hz become a single
            // entry, and sizes under 600 pixels tall are skipped.
            if (resFull.height < 600 || resolutions.Contains(resXY))
                continue;
            resolutions.Add(resXY);
        }

        _resolutionSelector.SetOptions(resolutions.Select(r => $"{r.x}x{r.y}").ToArray());
        _resolutionSelector.SelectOption(resolutions.IndexOf(new Vector2Int(res.width, res.height)), true);
        // The rates shown are for the current screen size, not for whichever list entry happened
        // to be selected.
        UpdateRefreshRates(res.width, res.height, resAll);
    }

    private void UpdateRefreshRates(int resW, int resH, Resolution[] resolutionsAll)
    {
        refreshRates.Clear();
        for (int i = 0; i < resolutionsAll.Length; i++)
        {
            ref var res = ref resolutionsAll[i];
            // Only modes with exactly this width and height are kept, with each refresh rate
            // listed once.
            if (res.width != resW || res.height != resH || refreshRates.Contains(res.refreshRateRatio))
                continue;
            refreshRates.Add(res.refreshRateRatio);
        }

        // The label uses invariant culture with two decimals: 59.94 gives "59.94 Hz" and 144 gives
        // "144.00 Hz".
        _refreshSelector.SetOptions(refreshRates.Select(r => r.value.ToString("00.00", System.Globalization.CultureInfo.InvariantCulture) + " Hz").ToArray());
        _refreshSelector.SelectOption(IndexOfClosest(refreshRates, selectedRefreshRate), true);
    }

    private static int IndexOfClosest(List<RefreshRate> refreshRates, RefreshRate rate)
    {
        int closest = 0;
        double val = rate.value;
        double minDif = 100000.0;
        for (int i = 0; i < refreshRates.Count; i++)
        {
            var rf = refreshRates[i];
            double rfVal = rf.value;
            double dif = Math.Abs(val - rfVal);
            // The strict comparison keeps the earlier index on ties. Example: rates 59.94, 60 and
            // 144 with a target of 75 give differences 15.06, 15 and 69, so index 1 is returned.
            // An empty list returns 0.
            if (!(dif < minDif))
                continue;
            closest = i;
            minDif = dif;
        }

        return closest;
    }

    public void UI_ApplyScreenResolution()
    {
        Vector2Int res = resolutions[_resolutionSelector.SelectedOption];
        RefreshRate refresh = refreshRates[_refreshSelector.SelectedOption];
        // The selector index is cast back to ZeroFullScreenMode and then mapped to Unity's mode.
        FullScreenMode fsm = ZeroScreenToUnity((ZeroFullScreenMode)_windowModeSelector.SelectedOption);
        Screen.SetResolution(res.x, res.y, fsm, refresh);
    }

    private static ZeroFullScreenMode UnityToZeroFullscreen(FullScreenMode mode)
    {
        switch (mode)
        {
            case FullScreenMode.ExclusiveFullScreen:
                return ZeroFullScreenMode.Exclusive;
            case FullScreenMode.FullScreenWindow:
                return ZeroFullScreenMode.Borderless;
            // Both borderless Unity modes show as Borderless, which is applied as MaximizedWindow,
            // so FullScreenWindow does not round-trip.
            case FullScreenMode.MaximizedWindow:
                return ZeroFullScreenMode.Borderless;
            case FullScreenMode.Windowed:
                return ZeroFullScreenMode.Windowed;
            // Any other Unity mode throws, and Refresh stops at that point.
            default: throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
    }

    private static FullScreenMode ZeroScreenToUnity(ZeroFullScreenMode mode)
    {
        switch (mode)
        {
            case ZeroFullScreenMode.Exclusive:
                return FullScreenMode.ExclusiveFullScreen;
            case ZeroFullScreenMode.Borderless:
                return FullScreenMode.MaximizedWindow;
            case ZeroFullScreenMode.Windowed:
                return FullScreenMode.Windowed;
            default: throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
    }
}
