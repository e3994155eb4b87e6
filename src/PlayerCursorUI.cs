/*
 * Drives an on-screen cursor graphic and the OS cursor, switching between a reticle for gameplay
 * and a pointer for menus. EnterUI and ExitUI flip the mode and are called from the upgrade, pause
 * and ending screen events. Each frame Update first works out whether keyboard and mouse or a
 * joypad was used last, records it in the static CurrentControlMode and raises
 * OnControlModeChanged. It then places the cursor art at the mouse, at the controller menu's
 * selected element or at the player's aim reticle.
 */
using System;
using UnityEngine;

public class PlayerCursorUI : MonoBehaviour
{
    [SerializeField]
    private Transform _cursorArt;

    [SerializeField]
    private Camera _camera;

    [Header("Starting State")]
    [SerializeField]
    private bool _isInUI;

    [Header("Display")]
    public GameObject _reticleObject;

    public GameObject _pointerObject;

    public enum ControlMode
    {
        Unknown = 0,

        MouseControl = 1,

        JoypadControl = 2

    }

    /// <summary>
    /// Static, so every reader shares one mode; Start resets it to Unknown.
    /// </summary>
    public static ControlMode CurrentControlMode;

    public static Action<ControlMode> OnControlModeChanged;

    void Start()
    {
        CurrentControlMode = ControlMode.Unknown;

        // Outside the editor the OS cursor is hidden and kept inside the window during play; in
        // the editor it is left alone.
        if (!Application.isEditor)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Confined;
        }

        UpgradeScreenUI.OnUpgradeScreenPop += EnterUI;
        UpgradeScreenUI.OnUpgradeScreenClose += ExitUI;

        PauseScreenUI.OnGamePaused += EnterUI;
        PauseScreenUI.OnGameUnpaused += ExitUI;

        // The ending screen subscribes only to EnterUI; ExitUI runs again only from the
        // upgrade-close or unpause events.
        EndingScreen.OnEndingScreenOpen += EnterUI;

        if (_isInUI)
        {
            EnterUI();
        }
        else
        {
            ExitUI();
        }
    }

    private void OnDestroy()
    {
        // Gives the player back a visible, unlocked OS cursor when this object goes away.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        UpgradeScreenUI.OnUpgradeScreenPop -= EnterUI;
        UpgradeScreenUI.OnUpgradeScreenClose -= ExitUI;

        PauseScreenUI.OnGamePaused -= EnterUI;
        PauseScreenUI.OnGameUnpaused -= ExitUI;

        EndingScreen.OnEndingScreenOpen -= EnterUI;
    }

    void EnterUI()
    {
        _isInUI = true;
        _reticleObject.SetActiveIfExists(false);
        _pointerObject.SetActiveIfExists(true);

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    void ExitUI()
    {
        _isInUI = false;
        _reticleObject.SetActiveIfExists(true);
        _pointerObject.SetActiveIfExists(false);

        if (!Application.isEditor)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Confined;
        }
    }

    void Update()
    {
        CheckControlChanged();

        if (_isInUI)
        {
            // In UI the art follows the mouse, unless the joypad was used last and a controller
            // menu exists; then it sits at that menu's current element.
            if (CurrentControlMode == ControlMode.MouseControl || ControllerMenuController.Current == null)
            {
                _cursorArt.transform.position = Input.mousePosition;
            }
            else
            {
                _cursorArt.transform.position = ControllerMenuController.Current.CurrentElement.CursorPosition();
            }
        }
        else
        {
            // Outside UI the art tracks the player's aim reticle, and it keeps its last spot while
            // there is no player.
            if (LevelManager.Current.Player != null)
            {
                _cursorArt.transform.position = LevelManager.Current.Player.AimReticlePosition;
            }
        }
    }

    private void CheckControlChanged()
    {
        // Keyboard axes count as mouse control. The mouse check runs first and returns, so from
        // Unknown it wins when both devices are used in one frame. Each branch is entered only
        // from a different mode, so OnControlModeChanged is raised only on a real change.
        if (CurrentControlMode == ControlMode.Unknown || CurrentControlMode == ControlMode.JoypadControl)
        {
            Vector2 keyboardMove = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

            Vector2 mouseMove = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

            if (keyboardMove.magnitude > 0 || mouseMove.magnitude > 0 || Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {
                CurrentControlMode = ControlMode.MouseControl;
                OnControlModeChanged?.Invoke(CurrentControlMode);
                return;
            }
        }
        
        if (CurrentControlMode == ControlMode.Unknown || CurrentControlMode == ControlMode.MouseControl)
        {
            Vector2 analogueMove = new Vector2(Input.GetAxisRaw("HorizontalAnalogue"), Input.GetAxisRaw("VerticalAnalogue"));

            // The aim stick's two axes, like the move stick's.
            Vector2 analogueAim = new Vector2(Input.GetAxisRaw("HorizontalAnalogueAim"), Input.GetAxisRaw("VerticalAnalogueAim"));

            // Any stick movement, the Fire button or a Fire axis below -0.25 counts as joypad use.
            if (analogueMove.magnitude > 0 || analogueAim.magnitude > 0 || Input.GetButton("Fire") || Input.GetAxis("Fire") < -0.25f)
            {
                CurrentControlMode = ControlMode.JoypadControl;

                Debug.Log($"Changed to control mode: {CurrentControlMode}");

                OnControlModeChanged?.Invoke(CurrentControlMode);

            }
        }
    }
}
