/*
 * Closes a dialog by deactivating its object, either from any of its close buttons or
 * automatically when it wakes at game launch. The close buttons are rewired each time the dialog
 * is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class DialogBasicsUI : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    private GenericButtonUI[] _closeButtons;

    // ============================================
    // UNITY: Awake
    // ============================================

    public void Awake()
    {
        // At Game awake all the menu should be closed
        if (Time.time == 0.0f)
        {
            // Time.time is zero only at launch, so dialogs that wake later in play stay open.
            CloseWindow();
        }
    }

    // ============================================
    // UNITY: OnEnable
    // ============================================

    private void OnEnable()
    {
        if (_closeButtons != null)
        {
            foreach (GenericButtonUI closeButton in _closeButtons)
            {
                // Clearing first leaves exactly one close listener per button across repeated
                // enables, but it also drops runtime listeners that other code added to these
                // buttons.
                closeButton.onClick.RemoveAllListeners();
                closeButton.onClick.AddListener(() =>
                {
                    CloseWindow();
                });
            }
        }
    }

    // ============================================
    // METHOD: CloseWindow
    // ============================================

    private void CloseWindow()
    {
        GameObjectUtils.SetActiveIfExists(gameObject, false);
    }
}
