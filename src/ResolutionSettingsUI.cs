/*
 * Fills a resolution dropdown from ScreenUtils.GetResolutions and applies the full-screen toggle
 * and dropdown choices to Screen. _setup stays false until Start has loaded the current state, and
 * handler calls that arrive before then are ignored.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResolutionSettingsUI : MonoBehaviour
{
    [SerializeField]
    private Toggle _fullScreenToggle;

    [SerializeField]
    private TMP_Dropdown _resolutionDropdown;

    /// <summary>
    /// Setting isOn and value in Start can raise the controls' change events; if these handlers
    /// listen to them, this flag stops them from reapplying settings.
    /// </summary>
    private bool _setup = false;

    private List<Resolution> _resolutions;

    void Start()
    {
        _fullScreenToggle.isOn = Screen.fullScreen;

        _resolutions = ScreenUtils.GetResolutions(1280, false);

        List<string> resOptions = new List<string>();

        int index = 0;

        int currentIndex = 0;

        // Labels take the form "widthxheight", for example "1920x1080", in list order, so a
        // dropdown index maps straight to _resolutions. If no entry matches the current screen
        // size, the first one is selected.
        foreach (Resolution r in _resolutions)
        {
            resOptions.Add(r.width.ToString() + "x" + r.height.ToString());

            if (r.width == Screen.width && r.height == Screen.height)
            {
                currentIndex = index;
            }

            index++;
        }

        _resolutionDropdown.ClearOptions();
        _resolutionDropdown.AddOptions(resOptions);

        _resolutionDropdown.value = currentIndex;
        // Updates the dropdown caption to show the chosen entry.
        _resolutionDropdown.RefreshShownValue();

        _setup = true;
    }

    public void FullscreenChanged(bool newValue)
    {
        if (!_setup)
        {
            return;
        }

        Debug.Log($"Fullscreen changed to {newValue}");

        Screen.fullScreen = newValue;
    }

    public void ResolutionChanged(int index)
    {
        if (!_setup)
        {
            return;
        }

        Debug.Log($"resolution changed to {index}, {_resolutions[index].width}x{_resolutions[index].height}");

        if (index < 0 || index > _resolutions.Count)
        {
            return;
        }

        // The current full-screen state is kept while the size changes.
        Screen.SetResolution(_resolutions[index].width, _resolutions[index].height, Screen.fullScreen);
    }
}
