/*
 * When its button is clicked, flips the target's active state, then keeps this object active or
 * deactivates it depending on _deactivateSelf.
 */
using UnityEngine;

public class PopDialogUI : MonoBehaviour
{
    [SerializeField]
    private GenericButtonUI _button;

    [SerializeField]
    private GameObject _target;

    [SerializeField]
    private bool _deactivateSelf;

    public void Awake()
    {
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(() => OnClick());
    }

    void OnClick()
    {
        // This reads activeInHierarchy, so a target under an inactive parent reads as off and is
        // switched on.
        _target.SetActiveIfExists(!_target.activeInHierarchy);

        this.gameObject.SetActiveIfExists(!_deactivateSelf);
    }
}
