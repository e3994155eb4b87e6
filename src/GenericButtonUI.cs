/*
 * Wraps a Unity Button so that a click, from the pointer or a controller menu press, plays a sound
 * and a short squash punch and only then raises onClick. The static IsAnyButtonFiring flag is
 * shared by every instance, so while one button's punch runs, clicks on all buttons are ignored.
 * The flag is cleared when the punch completes or when the firing button is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;

public class GenericButtonUI : MonoBehaviour, IPointerEnterHandler, IControllerMenu
{
    #region EDITOR VARIABLES
    [SerializeField]
    private Button _myButton;

    /// SFX ////////////////////////////////////////////////////////////////

    [Header("Feedback")]
    [SerializeField]
    private AudioClip _sfxOnRollover;

    [SerializeField]
    private AudioClip _sfxOnClick;

    ////////////////////////////////////////////////////////////////////////

    [SerializeField]
    private RectTransform _punchTransform;

    /// Events /////////////////////////////////////////////////////////////

    public UnityEvent onStartClick;

    public UnityEvent onClick;

    ////////////////////////////////////////////////////////////////////////

    #endregion


    public static bool IsAnyButtonFiring { get; private set; }

    /// <summary>
    /// Checked on both click paths; unlike interactable, it also blocks IControllerMenuPress, which
    /// calls OnButtonClicked without going through the Button.
    /// </summary>
    public bool clickInteractable = true;

    private bool _isFiring;

    [HideInInspector]
    public bool interactable
    {
        get
        {
            return _myButton.interactable;
        }
        set
        {
            _myButton.interactable = value;
        }
    }

    void Start()
    {
        if (_punchTransform == null)
        {
            _punchTransform = transform as RectTransform;
        }

        if (_myButton == null)
        {
            Debug.LogWarning("Set button in the inspector to avoid awful order of operations bugs");
            _myButton = GetComponent<Button>();
        }

        // Clears listeners added at runtime, so this handler is the only one registered from code.
        _myButton.onClick.RemoveAllListeners();
        _myButton.onClick.AddListener(() => OnButtonClicked());
    }

    void OnButtonClicked()
    {
        if (!clickInteractable)
        {
            return;
        }

        // The flag clears in the tween's OnComplete, or in OnDestroy when the button dies with its
        // tween.
        if (IsAnyButtonFiring)
        {
            // don't allow rapid successsion of clicks
            return;
        }

        IsAnyButtonFiring = true;
        _isFiring = true;

        // onStartClick fires at once, while onClick waits about 0.125 seconds for the punch to
        // finish.
        onStartClick?.Invoke();

        SoundManager.PlaySound(_sfxOnClick, 1f);

        // Stopping any earlier punch and resetting the scale makes each punch start from rest, so
        // quick repeated punches cannot leave the button shrunk.
        _punchTransform.DOKill();
        _punchTransform.localScale = Vector3.one;
        // Scales down by up to 15 percent and vibrates 10 times, on unscaled time so it still
        // plays while time is paused.
        _punchTransform.DOPunchScale(Vector3.one * -0.15f, 0.125f, 10, 1f)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                // Cleared first, so a handler that throws does not keep every button locked.
                IsAnyButtonFiring = false;
                _isFiring = false;

                onClick?.Invoke();
            });
    }

    private void OnDestroy()
    {
        // Only the button that set the flag clears it, so destroying an idle button cannot unlock
        // another button that is in the middle of its punch.
        if (_isFiring)
        {
            IsAnyButtonFiring = false;
        }
    }

    public Vector2 Position()
    {
        return transform.position;
    }

    public Vector2 CursorPosition()
    {
        // PlayerCursorUI places the cursor art here, offset by (10, -50) from the button, while in
        // UI under joypad control.
        return transform.position + new Vector3(10, -50, 0);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SoundManager.PlaySound(_sfxOnRollover, 1f);
    }

    public void IControllerMenuEnter(ControllerMenuController system)
    {
        SoundManager.PlaySound(_sfxOnRollover, 1f);
    }

    public void IControllerMenuExit(ControllerMenuController system)
    {
    }

    public void IControllerMenuPress(ControllerMenuController system)
    {
        OnButtonClicked();
    }
}
