/*
 * Keeps the assist dialog's visibility in step with a toggle: once at start, then again on every
 * change of the toggle's value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class AssistButtonToggle : MonoBehaviour
{
    [SerializeField]
    private GameObject _assistDialog;

    [SerializeField]
    private Toggle _toggle;

    private void Start()
    {
        // Applies the toggle's current state before any change happens.
        RefreshChanged();

        if(_toggle != null)
        {
            _toggle.onValueChanged.AddListener((isOn) =>
            {
                RefreshChanged();
            });
        }
    }

    private void RefreshChanged()
    {
        GameObjectUtils.SetActiveIfExists(_assistDialog, _toggle.isOn);
    }
}
