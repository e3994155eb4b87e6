/*
 * Builds the title screen loadout and launches a run from it. It makes one card per difficulty
 * from the game config and one card per ability for a chosen weekday, keeping one card of each
 * kind selected. Start records today's weekday, picks the browsed weekday, builds both card lists
 * and wires the start button. The button's start-click locks selection before its click calls
 * StartGame. The browsed weekday lives in a static field, and ChangeWeekDay steps it with
 * wraparound and rebuilds the ability cards. StartGame stores the chosen indices in the player
 * profile, saves it, starts the run and loads the difficulty's intro or game scene.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreen : MonoBehaviour
{
    #region Fields
    
    [Header("Starting Cards")]
    [SerializeField] private RectTransform _difficultyContainer;
    [SerializeField] private TitleSelectionUI _difficultySelectionPrefab;
    
    [Space]
    [SerializeField] private RectTransform _dailyAbilityContainer;
    [SerializeField] private TitleSelectionUI _dailyAbilitySelectionPrefab;
    [SerializeField] private LocalisedStringUI _dailyText;
    [SerializeField] private BookMarksUI _bookMarks;
    [SerializeField] private GameObject _bonusText;

    [Space]
    [SerializeField] private GenericButtonUI _startGameButton;
    
    [Header("Talents")]
    [SerializeField] private GameObject _talentTreeScreen;
    
    /// <summary>
    /// Maps each template to its card, so a selection change can select one card and deselect all
    /// the others.
    /// </summary>
    private Dictionary<DifficultyTemplate, TitleSelectionUI> _difficultySelection = new Dictionary<DifficultyTemplate, TitleSelectionUI>();
    private Dictionary<ChipTemplate, TitleSelectionUI> _abilitySelection = new Dictionary<ChipTemplate, TitleSelectionUI>();
    private DifficultyTemplate _difficultyTemplate;
    private ChipTemplate _abilityTemplate;
    /// <summary>
    /// Set once the start button begins its start click; from then on ChangeDifficulty and
    /// ChangeAbility ignore input.
    /// </summary>
    private bool _gameStarting = false;

    /// <summary>
    /// Weekday (0 = Sunday to 6 = Saturday) whose abilities are shown, where -1 means not yet set;
    /// being static, it keeps the browsed day when the title scene loads again.
    /// </summary>
    private static int _spellWeekDay = -1;
    
    /// <summary>
    /// Real weekday captured at Start, compared with the browsed day to decide whether the bonus
    /// applies.
    /// </summary>
    private int _today;
    #endregion

    private void Start()
    {
        _today = (int)DateTime.Now.DayOfWeek;
        
        GameObjectUtils.SetActiveIfExists(_bonusText, true);
        
        // Only the first Start sets the browsed day to today; later loads keep whichever day was
        // last browsed.
        if (_spellWeekDay < 0)
        {
            _spellWeekDay = (int) DateTime.Now.DayOfWeek;
        }
        
        // The bonus text is shown only when the browsed day is today.
        GameObjectUtils.SetActiveIfExists(_bonusText, _today ==_spellWeekDay);
        
        SetupLoadout();
        
        // Listeners added at runtime are cleared first so each handler is attached only once.
        _startGameButton.onStartClick.RemoveAllListeners();
        _startGameButton.onStartClick.AddListener(() =>
        {
            _gameStarting = true;
            MusicPlayer.Instance?.Fade(0.1f);
        });
        
        _startGameButton.onClick.RemoveAllListeners();
        _startGameButton.onClick.AddListener(StartGame);
        
        
        GameObjectUtils.SetActiveIfExists(_talentTreeScreen, false);
    }

    private void SetupLoadout()
    {
        SetupDifficulty();
        SetupCards(_spellWeekDay);
    }

    private void SetupDifficulty()
    {
        // Unity defers Destroy until the end of the frame, so the old cards linger briefly
        // alongside the new ones.
        foreach (Transform child in _difficultyContainer)
        {
            Destroy(child.gameObject);
        }

        var difficultyTemplates = Game.Config.DifficultyTemplates;
        foreach (var difficultyTemplate in difficultyTemplates)
        {
            var selectionCardUI = Instantiate(_difficultySelectionPrefab, _difficultyContainer);
            selectionCardUI.Populate(difficultyTemplate, () =>
            {
                ChangeDifficulty(difficultyTemplate);
            });
            _difficultySelection.Add(difficultyTemplate, selectionCardUI);
        }
        
        // The saved index is clamped into the list's range, e.g. a saved 4 with three templates
        // gives index 2.
        var difficultyIndex = Mathf.Clamp(PlayerProfile.Current.DifficultySelect, 0, difficultyTemplates.Count - 1);
        ChangeDifficulty(difficultyTemplates[difficultyIndex]);
    }

    private void SetupCards(int weekday)
    {
        // The weekday number's DayOfWeek name forms the localisation key, e.g. 1 gives
        // titleMondayAbilities.
        var day = (DayOfWeek) weekday;
        var dayString = day.ToString();
        _dailyText.SetString("title" + dayString + "Abilities"); 
        
        foreach (Transform child in _dailyAbilityContainer)
        {
            Destroy(child.gameObject);
        }

        var todaysTemplates = Game.Config.GetTodaysTemplates(weekday);

        // Cleared before refilling so Add does not throw on templates keyed by an earlier rebuild.
        _abilitySelection.Clear();
        foreach (var chipTemplate in todaysTemplates)
        {
            var selectionCardUI = Instantiate(_dailyAbilitySelectionPrefab, _dailyAbilityContainer);
            selectionCardUI.Populate(chipTemplate,() =>
            {
                ChangeAbility(chipTemplate);
            });
            _abilitySelection.Add(chipTemplate, selectionCardUI);
        }

        // The day's first template is selected by default, so the list must not be empty.
        ChangeAbility(todaysTemplates[0]);
    }

    public void ChangeDifficulty(DifficultyTemplate template)
    {
        if (_gameStarting)
        {
            return;
        }
        
        // Input is also ignored while GenericButtonUI reports a button firing.
        if (GenericButtonUI.IsAnyButtonFiring)
        {
            return;
        }

        foreach (var selection in _difficultySelection)
        {
            if (selection.Key == template)
            {
                selection.Value.Select();
            }
            else
            {
                selection.Value.Deselect();
            }
        }
        
        _difficultyTemplate = template;
    }

    public void ChangeAbility(ChipTemplate abilityTemplate)
    {
        if (_gameStarting)
        {
            return;
        }
        
        foreach (var selection in _abilitySelection)
        {
            if (selection.Key == abilityTemplate)
            {
                selection.Value.Select();
            }
            else
            {
                selection.Value.Deselect();
            }
        }
        
        _abilityTemplate = abilityTemplate;
    }

    public void ChangeWeekDay(int adjust)
    {
        // Wraps around the week: stepping back from Sunday gives -1, which becomes Saturday, and
        // stepping forward past Saturday gives 7, which becomes Sunday.
        _spellWeekDay += adjust;

        if (_spellWeekDay < 0)
        {
            _spellWeekDay = (int)DayOfWeek.Saturday;
        }

        if (_spellWeekDay > (int)DayOfWeek.Saturday)
        {
            _spellWeekDay = (int)DayOfWeek.Sunday;
        }
        
        _bookMarks.SetBookmarks(_spellWeekDay);
        SetupCards(_spellWeekDay);

        if (_spellWeekDay == _today)
        {
            GameObjectUtils.SetActiveIfExists(_bonusText, true);
            // Killing running tweens and resetting the scale first keeps repeated clicks from
            // stacking punches and drifting the scale.
            _bonusText.transform.DOKill();
            _bonusText.transform.localScale = Vector3.one;
            _bonusText.transform.DOPunchScale(Vector3.one * 0.25f, 0.25f, 10);
        }
        else
        {
            GameObjectUtils.SetActiveIfExists(_bonusText, false);
        }
    }

    public void StartGame()
    {
        // Stores the position of the chosen difficulty; if none matches, DifficultySelect keeps
        // its old value.
        var difficultyTemplates = Game.Config.DifficultyTemplates;
        for (var i = 0; i < difficultyTemplates.Count; i++)
        {
            if (difficultyTemplates[i] == _difficultyTemplate)
            {
                PlayerProfile.Current.DifficultySelect = i;
                break;
            }
        }

        // The ability index is looked up in the real current weekday's list, not the browsed one;
        // with no match, SpellCardSelect is left as it was.
        var weekDay = (int) DateTime.Now.DayOfWeek;
        var templates = Game.Config.GetTodaysTemplates(weekDay);
        for (var i = 0; i < templates.Count; i++)
        {
            if (templates[i] == _abilityTemplate)
            {
                PlayerProfile.Current.SpellCardSelect = i;
                break;
            }
        }
        
        PlayerProfile.SaveProfile();
        
        // The last argument is true only when the browsed weekday is today, the same rule that
        // shows the bonus text.
        RunProfile.StartRun(_difficultyTemplate, Game.Config.PatchouliCharacterTemplate, 
            _difficultyTemplate.StageTemplate, 
            _abilityTemplate, _spellWeekDay == _today);

        var scene = "";
        // An intro scene, when one is set, is loaded in place of the game scene.
        if (!string.IsNullOrEmpty(_difficultyTemplate.IntroScene))
        {
            scene = _difficultyTemplate.IntroScene;
        }
        else
        {
            scene = _difficultyTemplate.GameScene;
        }

        Debug.Log("Loading Scene: " + scene);
        LoadingScreen.Instance.LoadScene(scene);
    }
}
