/*
 * Toggles a pause screen with Escape or the JoyStart button and closes it with JoyCancel, and does
 * nothing while the upgrade screen is up. Pause and Unpause show or hide the screen, raise the
 * static OnGamePaused and OnGameUnpaused events that PlayerCursorUI uses to switch cursors, and
 * pause or resume TimeManager. Start wires the resume, confirm-dialog and quit buttons; quitting
 * saves the profile, resets TimeManager and loads the title scene.
 */
using UnityEngine;

public class PauseScreenUI : MonoBehaviour
{
    [SerializeField]
    private GameObject _pauseScreenGO;

    [SerializeField]
    private GameObject _confirmDialogGO;

    [SerializeField]
    private GenericButtonUI _resumeButton;

    /// <summary>
    /// Show quit confirmation dialog
    /// </summary>
    [SerializeField]
    private GenericButtonUI _popDialogButton;

    /// <summary>
    /// Quit game
    /// </summary>
    [SerializeField]
    private GenericButtonUI _dialogQuitButton;

    /// <summary>
    /// Return to game
    /// </summary>
    [SerializeField]
    private GenericButtonUI _dialogCloseButton;

    /// <summary>
    /// True while the pause screen is shown; it decides whether the toggle keys pause or unpause.
    /// </summary>
    private bool _isVisible;

    /// <summary>
    /// Set between the upgrade screen's pop and close events, so the pause keys cannot open or
    /// close anything over it.
    /// </summary>
    private bool _cannotPauseOrUnpause;

    public static System.Action OnGamePaused;

    public static System.Action OnGameUnpaused;

    void Start()
    {
        _pauseScreenGO.SetActiveIfExists(false);
        _confirmDialogGO.SetActiveIfExists(false);

        _isVisible = false;
        _cannotPauseOrUnpause = false;

        UpgradeScreenUI.OnUpgradeScreenPop += UpgradeScreenPop;
        UpgradeScreenUI.OnUpgradeScreenClose += UpgradeScreenClose;

        // remove all listeners just in case

        _resumeButton.onClick.RemoveAllListeners();
        _dialogQuitButton.onClick.RemoveAllListeners();
        _popDialogButton.onClick.RemoveAllListeners();
        _dialogCloseButton.onClick.RemoveAllListeners();

        // These are GenericButtonUI events, raised after the button's punch finishes, so each
        // action runs a moment after the press.
        _resumeButton.onClick.AddListener(() =>
        {
            Unpause();
        });

        _popDialogButton.onClick.AddListener(() =>
        {
            _confirmDialogGO.SetActiveIfExists(true);
        });

        _dialogCloseButton.onClick.AddListener(() =>
        {
            _confirmDialogGO.SetActiveIfExists(false);
        });

        _dialogQuitButton.onClick.AddListener(() =>
        {
            PlayerProfile.SaveProfile();
            // TimeManager is reset before the title scene loads because this path leaves without
            // calling Unpause.
            TimeManager.Reset();

            LoadingScreen.Instance.LoadScene("Title");
        });
    }

    private void OnDestroy()
    {
        UpgradeScreenUI.OnUpgradeScreenPop -= UpgradeScreenPop;
        UpgradeScreenUI.OnUpgradeScreenClose -= UpgradeScreenClose;
    }

    private void UpgradeScreenPop()
    {
        _cannotPauseOrUnpause = true;
    }

    private void UpgradeScreenClose()
    {
        _cannotPauseOrUnpause = false;
    }

    private void Update()
    {
        if (_cannotPauseOrUnpause)
        {
            return;
        }

        // Escape and JoyStart toggle either way, while JoyCancel below can only close the screen.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("JoyStart"))
        {
            if (!_isVisible)
            {
                Pause();
            }
            else
            {
                Unpause();
            }
        }

        if (Input.GetButtonDown("JoyCancel") && _isVisible)
        {
            Unpause();
        }
    }

    private void Pause()
    {
        _pauseScreenGO.SetActiveIfExists(true);
        // The confirm dialog is closed too, so pausing again after backing out of a quit does not
        // reopen it.
        _confirmDialogGO.SetActiveIfExists(false);

        OnGamePaused?.Invoke();
        TimeManager.Pause();

        _isVisible = true;
    }

    public void Unpause()
    {
        // Public and guarded, so other code can call it when the game is not paused without
        // raising OnGameUnpaused.
        if (!_isVisible)
        {
            return;
        }

        _pauseScreenGO.SetActiveIfExists(false);
        _confirmDialogGO.SetActiveIfExists(false);

        OnGameUnpaused?.Invoke();
        TimeManager.Unpause(true);

        _isVisible = false;
    }
}
