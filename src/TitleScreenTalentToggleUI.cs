/*
 * Syncs a toggle with the profile's UsingTalents flag: Start shows the stored value, and each
 * change is written back and saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenTalentToggleUI : MonoBehaviour
{
    [SerializeField]
    private Toggle _talentToggle;

    private void Start()
    {
        _talentToggle.onValueChanged.RemoveAllListeners();
        _talentToggle.onValueChanged.AddListener(OnToggle);
        // The listener is already attached, so if the stored value differs from the toggle's
        // current state, this fires OnToggle and saves the same value.
        _talentToggle.isOn = PlayerProfile.Current.UsingTalents;
    }

    private void OnToggle(bool isOn)
    {
        PlayerProfile.Current.UsingTalents = isOn;
        PlayerProfile.SaveProfile();
    }
}
