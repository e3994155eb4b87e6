/*
 * Moves a highlight between menu elements with a gamepad's analogue stick and presses the
 * highlighted element on submit. Enabled controllers form a chain through the static Current and
 * each controller's _previous, so a nested menu takes over input and hands it back when disabled.
 * Each frame, a stick push picks the nearest element within 60 degrees of the push and moves the
 * exit and enter notifications to it. Successive moves are at least a quarter second apart.
 * Elements come from the inspector list and from AddElements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControllerMenuController : MonoBehaviour
{
    // ============================================
    // SINGLETON DETAILS
    // ============================================

    public static ControllerMenuController Current;

    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [Header("Applicable Objects")]
    [SerializeField]
    private List<GenericButtonUI> _buttons;

    [SerializeField]
    private GenericButtonUI _startingButton;

    public bool IsActive;

    /// <summary>
    /// Unscaled seconds until the next stick move is accepted.
    /// </summary>
    private float _inputCooldown;
    public IControllerMenu CurrentElement { get; private set; }

    /// <summary>
    /// The controller that was Current when this one was enabled. It is restored on disable only if
    /// it is still active.
    /// </summary>
    private ControllerMenuController _previous;

    private List<IControllerMenu> _elements = new List<IControllerMenu>();

    // ============================================
    // UNITY: OnEnable
    // ============================================

    private void OnEnable()
    {
        // The most recently enabled controller becomes Current; any other active one only logs a
        // warning in Update until this one is disabled and hands Current back.
        _previous = Current;
        Current = this;
        IsActive = true;

        RefreshElements();
    }

    // ============================================
    // METHOD: RefreshElements
    // ============================================

    public void RefreshElements()
    {
        foreach (GenericButtonUI button in _buttons)
        {
            _elements.Add(button);
        }

        // The highlight resets to the starting button. This must not be null before Update runs,
        // because moves and presses call into CurrentElement.
        CurrentElement = _startingButton;
    }

    // ============================================
    // METHOD: AddElements
    // ============================================

    public void AddElements(List<IControllerMenu> newElements)
    {
        // Added elements become navigation candidates alongside the inspector buttons.
        _elements.AddRange(newElements);
    }

    // ============================================
    // UNITY: OnDisable
    // ============================================

    private void OnDisable()
    {
        if(Current == this)
        {
            // Current falls back to the previous controller only if it is still enabled; otherwise
            // nothing is Current.
            Current = _previous != null && _previous.IsActive ? _previous : null;
        }
        IsActive = false;
    }

    // ============================================
    // UNITY: Update
    // ============================================

    private void Update()
    {
        if (_inputCooldown > 0.0f)
        {
            // Counts down in unscaled time, so navigation keeps working when the time scale is
            // zero.
            _inputCooldown -= Time.unscaledDeltaTime;
        }

        // An active controller that is not Current ignores input but still counts down its
        // cooldown above.
        if (IsActive && Current != this)
        {
            Debug.LogWarning("Only one menuController should be activate at a time");
            return;
        }

        if (PlayerCursorUI.CurrentControlMode != PlayerCursorUI.ControlMode.JoypadControl)
        {
            return;
        }

        // Raw axes have no smoothing, so any nonzero push counts as a move.
        Vector2 axis = new Vector2(Input.GetAxisRaw("HorizontalAnalogue"), Input.GetAxisRaw("VerticalAnalogue"));
        if (axis.magnitude > 0.0f && _inputCooldown <= 0.0f)
        {
            // The push is normalised so that the dot product in GetObjectInDirection is the cosine
            // of the angle.
            IControllerMenu nextElement = GetObjectInDirection(axis.normalized, 0.5f);
            if (nextElement != null)
            {
                // A successful move starts a 0.25 s cooldown, so holding the stick steps about
                // four times per second.
                _inputCooldown = 0.25f;
                // The old element gets its exit before the new one gets its enter.
                CurrentElement.IControllerMenuExit(this);
                CurrentElement = nextElement;
                CurrentElement.IControllerMenuEnter(this);
            }
        }

        if (Input.GetButtonDown("JoySubmit"))
        {
            Debug.Log("Prsd");
            CurrentElement.IControllerMenuPress(this);
        }
    }

    // ============================================
    // METHOD: GetObjectInDirection
    // ============================================

    private IControllerMenu GetObjectInDirection(Vector2 direction, float minimumDot = 0.5f)
    {
        // First, remove items that fall outside of allowable 'angle'
        List<IControllerMenu> filteredEntries = new List<IControllerMenu>();

        Vector2 position = CurrentElement.Position();
        for (int i = 0; i < _elements.Count; i++)
        {
            IControllerMenu candidate = _elements[i];
            // A dot product of at least 0.5 keeps candidates within 60 degrees of the push. For
            // example, with a push right (1,0), a candidate up-right at 45 degrees gives 0.71 and
            // passes, while one straight up gives 0 and fails. The current element itself is
            // excluded.
            if (candidate != CurrentElement && Vector2.Dot(direction, (candidate.Position() - position).normalized) >= minimumDot)
            {
                filteredEntries.Add(candidate);
            }
        }

        IControllerMenu nearest = null;
        // Within the cone, the closest element by straight-line distance wins, and on a tie the
        // first one listed stays. When nothing is in the cone, the method returns null and Update
        // leaves the highlight where it is.
        float nearestDistance = float.MaxValue;
        for(int i = 0; i < filteredEntries.Count; i++)
        {
            IControllerMenu candidate = filteredEntries[i];
            float distance = Vector2.Distance(position, candidate.Position());
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = candidate;
            }
        }

        return nearest;
    }
}
