/*
 * Picks a starting weapon in order of priority: a forced template, then a grabbed daily one, then
 * a random spell card of the character. In debug builds it also checks keys each frame for time
 * scale, pause and screenshot shortcuts.
 */
using UnityEngine;
using System.Linq;

/*
 * Starts a run directly from the current scene (bypassing the title screen) when no run profile exists,
 * using the values defined here.
 */
public class SetupDebugRunProfile : MonoBehaviour
{
    [SerializeField] private DifficultyTemplate _difficultyTemplate;
    [SerializeField] private ChipTemplate _forceStartingWeapon;
    [SerializeField] private bool GrabAbilityFromWeek;
    [SerializeField] private CharacterTemplate _characterTemplate;
    [SerializeField] private StageTemplate _stageTemplate;

    private void Awake() 
    {
        if (RunProfile.Current == null)
        {
            Debug.LogWarning("No Profile Found!");

            if (GrabAbilityFromWeek)
            {
                // Replaces the serialized weapon with a random template from
                // Game.Config.GetTodaysTemplates. The index runs from 0 to 5 because the int
                // version of Random.Range excludes its maximum.
                _forceStartingWeapon = Game.Config.GetTodaysTemplates(UnityEngine.Random.Range(0, 6)).RandomElement();
            }

            // Only the character's spell card chips are candidates, and they are used only when no
            // weapon was forced or grabbed above.
            var cards = _characterTemplate.UsedChipTemplates.ToList();
            cards = cards.Where(x => x.ChipType == ChipType.SpellCard).ToList();

            ChipTemplate startingWeapon = _forceStartingWeapon != null ? _forceStartingWeapon : cards.RandomElement();

            RunProfile.StartRun(_difficultyTemplate, _characterTemplate, _stageTemplate, startingWeapon, true);
        }
    }

    public void Update()
    {
        // Debug.isDebugBuild is also true in the editor, so the shortcuts work there and in
        // development builds.
        if (!Debug.isDebugBuild)
        {
            return;
        }

        // Time scale shortcuts
        if (Input.GetKeyDown(KeyCode.F))
        {
            // Holding F speeds time up, tenfold with Left Shift or double otherwise, and releasing
            // F restores 1. G works the same way for slow motion at 0.1 or 0.5.
            Time.timeScale = Input.GetKey(KeyCode.LeftShift) ? 10 : 2f;
        }
        else if (Input.GetKeyUp(KeyCode.F))
        {
            Time.timeScale = 1f;
        }

        if (Input.GetKeyDown(KeyCode.G))
        {
            Time.timeScale = Input.GetKey(KeyCode.LeftShift) ? 0.1f : 0.5f;
        }
        else if (Input.GetKeyUp(KeyCode.G))
        {
            Time.timeScale = 1f;
        }

        // H pauses on press, while unpausing waits for J to be released.
        if (Input.GetKeyDown(KeyCode.H))
        {
            TimeManager.Pause();
        }
        else if (Input.GetKeyUp(KeyCode.J))
        {
            TimeManager.Unpause(true);
        }

        if (Input.GetKeyDown(KeyCode.F5))
        {
            string folder = string.Format("{0}/Screenshots", Application.persistentDataPath);
            System.IO.Directory.CreateDirectory(folder);
            // HH is the 24-hour clock, so a morning and an evening capture get different names.
            ScreenCapture.CaptureScreenshot(string.Format("{0}/s_{1:yyyy_MM_dd HH_mm_ss}.png", folder, System.DateTime.Now));
        }
    }
}
