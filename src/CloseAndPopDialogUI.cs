/*
 * Swaps one dialog for another: a click on the button hides this object and shows the configured
 * dialog.
 */
using UnityEngine;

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
            PopDialog();
        });
    }

    // ============================================
    // METHOD: PopDialog
    // ============================================

    private void PopDialog()
    {
        // If _newDialog were a child of this object, it would stay invisible, because its parent
        // is now inactive.
        GameObjectUtils.SetActiveIfExists(gameObject, false);
        GameObjectUtils.SetActiveIfExists(_newDialog, true);
    }
}
