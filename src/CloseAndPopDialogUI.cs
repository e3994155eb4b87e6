using UnityEngine;

/// <summary>
/// The button swaps this dialog for _newDialog.
/// </summary>
public class CloseAndPopDialogUI : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    private GenericButtonUI _button;

    [SerializeField]
    private GameObject _newDialog;

    // ============================================
    // UNITY: Start
    // ============================================

    private void Start()
    {
        _button.onClick.AddListener(() =>
        {
            PopCredits();
        });
    }

    // ============================================
    // METHOD: PopCredits
    // ============================================

    private void PopCredits()
    {
        // Hide first, then show. A _newDialog placed under this object would stay inactive in the
        // hierarchy.
        GameObjectUtils.SetActiveIfExists(gameObject, false);
        GameObjectUtils.SetActiveIfExists(_newDialog, true);
    }
}
