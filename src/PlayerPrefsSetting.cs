/*
 * Binds a slider, a toggle or both to the PlayerPrefs key named in _playerPref. Start loads the
 * stored value, and each change writes it back and raises GameplaySettingsUI.OnSettingsChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPrefsSetting : MonoBehaviour
{
    [SerializeField]
    private Slider _slider;

    [SerializeField]
    private Toggle _toggle;

    [SerializeField]
    private string _playerPref;

    private void Start()
    {
        if (_slider != null)
        {
            // A missing key reads as 0, so a fresh slider starts at zero and a fresh toggle starts
            // off. The listeners are added after loading, so loading writes nothing back.
            _slider.value = PlayerPrefs.GetFloat(_playerPref);
            _slider.onValueChanged.AddListener((x) => SliderChanged());
        }

        if (_toggle != null)
        {
            _toggle.isOn = PlayerPrefs.GetInt(_playerPref) == 1;
            _toggle.onValueChanged.AddListener((x) => ToggleChanged());
        }
    }

    private void SliderChanged()
    {
        // The value is stored clamped to 0..1, so 1.3 is saved as 1.
        PlayerPrefs.SetFloat(_playerPref, Mathf.Clamp01(_slider.value));

        GameplaySettingsUI.OnSettingsChanged?.Invoke();
    }

    private void ToggleChanged()
    {
        PlayerPrefs.SetInt(_playerPref, _toggle.isOn ? 1 : 0);

        GameplaySettingsUI.OnSettingsChanged?.Invoke();
    }
}
