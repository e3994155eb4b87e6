/*
 * Builds the end-of-run results screen. Populate takes the outcome and spawns a statistics graph
 * whose render texture is shown here. It fills the axis labels, adds one legend entry per chip
 * that was both used and installed, and fills the result, difficulty, stage time and KO count.
 * Then it shows the screen and raises OnEndingScreenOpen. Legend entries call MouseEnterKey and
 * MouseExitKey to redraw the graph for one chip or with no filter. The exit button saves the
 * profile and loads the next scene after a victory, or the title otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class EndingScreen : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    CanvasGroup _canvasGroup;

    [SerializeField]
    StatisticsGraph _statisticsGraphPrefab;

    [SerializeField]
    DamageGraphKeyUI _damageGraphKeyPrefab;

    [SerializeField]
    GridLayoutGroup _gridLayoutGroup;

    [SerializeField]
    [Space]
    RawImage _graphImage;

    [SerializeField]
    TMP_Text _maximumTime;

    [SerializeField]
    TMP_Text _maximumDamage;

    [SerializeField]
    [Space]
    TMP_Text _exitText;

    [SerializeField]
    GenericButtonUI _exitButton;

    [SerializeField]
    [Space]
    string _nextScene = "OutroStory";

    [SerializeField]
    [Space]
    TMP_Text _resultText;

    [SerializeField]
    TMP_Text _difficultyText;

    [SerializeField]
    TMP_Text _timeText;

    [SerializeField]
    TMP_Text _koText;

    // ============================================
    // PRIVATE FIELDS
    // ============================================

    StatisticsGraph _statsGraph;

    /// <summary>
    /// Static event raised at the end of Populate, once the screen is active.
    /// </summary>
    public static Action OnEndingScreenOpen;

    private bool _isVictory;

    // ============================================
    // UNITY: Start
    // ============================================

    private void Start()
    {
        // When game is launched then this object should not be visible
        if (Time.time == 0.0f)
        {
            // The screen is hidden at launch; Populate is what shows it.
            GameObjectUtils.SetActiveIfExists(this, false);
        }
    }

    // ============================================
    // METHOD: Populate
    // ============================================

    public void Populate(bool victory)
    {
        var statisticsProfile = RunProfile.Current.StatisticsProfile;

        _isVictory = victory;

        _canvasGroup.DOFade(0.0f, 0.25f);

        // The graph is spawned 1000 units above the origin; only its render texture appears on
        // this screen.
        _statsGraph = Instantiate(_statisticsGraphPrefab, new Vector3(0, 1000.0f), Quaternion.identity);
        _graphImage.texture = _statsGraph.RenderTexture;

        // Maximum damage is divided by the step interval and rounded; for example, 500 over a 0.5
        // s interval shows as 1,000.
        _maximumDamage.text = Mathf.RoundToInt(statisticsProfile.MaximumDamage / StatisticsProfile.StepInterval).ToString("N0");

        // The time axis covers one step fewer than the step count, clamped at zero; for example,
        // 121 steps of 0.5 s give 60 s, shown as 01:00.
        System.TimeSpan span = System.TimeSpan.FromSeconds(Mathf.Max((statisticsProfile.MaximumTimeSteps - 1) * StatisticsProfile.StepInterval, 0));
        string formattedTime = "";
        formattedTime += string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
        _maximumTime.text = formattedTime;

        int colorIndex = 0;
        // Maps each used template to the first installed chip that carries it. Later chips with
        // the same template, and installed chips that were never used, are skipped.
        Dictionary<ChipTemplate, Chip> actuallyInstalled = new Dictionary<ChipTemplate, Chip>();
        foreach (Chip chip in RunProfile.Current.UpgradeProfile.InstalledChips)
        {
            if (statisticsProfile.UsedChipTemplates.Contains(chip.ChipTemplate) && !actuallyInstalled.ContainsKey(chip.ChipTemplate))
            {
                actuallyInstalled.Add(chip.ChipTemplate, chip);
            }
        }

        // Legend order follows UsedChipTemplates. colorIndex advances only for shown entries, and past the
        // last palette colour it reuses that one; with 5 colours the 7th entry gets colour 4.
        foreach (ChipTemplate chipUsed in statisticsProfile.UsedChipTemplates)
        {
            if (actuallyInstalled.ContainsKey(chipUsed))
            {
                DamageGraphKeyUI graphKeyUi = Instantiate(_damageGraphKeyPrefab, _gridLayoutGroup.transform);
                Color keyColor = _statsGraph.Colors[Mathf.Min(_statsGraph.Colors.Count - 1, colorIndex)];
                graphKeyUi.Populate(actuallyInstalled[chipUsed], keyColor, this);
                ++colorIndex;
            }
        }

        _exitText.text = Game.LangConfig.GetLocalisedString(victory ? "endingScreenContinue" : "endingScreenReturn");
        // Clearing the listeners keeps repeated Populate calls to a single Exit handler.
        _exitButton.onClick.RemoveAllListeners();
        _exitButton.onClick.AddListener(Exit);

        _resultText.text = Game.LangConfig.GetLocalisedString(victory ? "endingVictory" : "endingDefeat");

        _difficultyText.text = Game.LangConfig.GetLocalisedString(RunProfile.Current.Difficulty.DisplayName);

        // The shown run time is the wave manager's stage time, which is separate from the graph's
        // time axis.
        span = System.TimeSpan.FromSeconds(WaveManager.Instance.StageTime);
        formattedTime = "";
        formattedTime += string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
        _timeText.text = formattedTime;

        _koText.text = statisticsProfile.DefeatedEnemies.ToString("N0");

        GameObjectUtils.SetActiveIfExists(this, true);

        OnEndingScreenOpen?.Invoke();
    }

    // ============================================
    // METHOD: MouseEnterKey
    // ============================================

    public void MouseEnterKey(Chip chip)
    {
        // Redraws the graph with only this chip's template and shows the chip's tooltip.
        _statsGraph.GenerateGraph(new List<ChipTemplate>() { chip.ChipTemplate });
        ChipTooltipUI.Instance.ShowTooltip(chip);
    }

    // ============================================
    // METHOD: MouseExitKey
    // ============================================

    public void MouseExitKey()
    {
        // Redraws the graph with no template list and hides the tooltip.
        _statsGraph.GenerateGraph();
        ChipTooltipUI.Instance.HideTooltip(false);
    }

    // ============================================
    // METHOD: Exit
    // ============================================

    public void Exit()
    {
        // The profile is saved before the scene load begins.
        PlayerProfile.SaveProfile();

        // A defeat, or an empty next-scene name, goes to the title scene.
        if (_isVictory && !string.IsNullOrEmpty(_nextScene))
        {
            LoadingScreen.Instance.LoadScene(_nextScene);
        }
        else
        {
            LoadingScreen.Instance.LoadScene("Title");
        }
    }
}
