/*
 * Shows the difficulty name once, then the current stage number as wave time advances. UpdateTime
 * counts how many thresholds in _stages the time has reached. The last threshold counts only when
 * the difficulty's BulletPatternIndex is 3.
 */
using UnityEngine;
using TMPro;

public class StageTimeUI : MonoBehaviour
{
    [SerializeField]
    private float[] _stages = new float[6] { 0f, 240f, 420f, 600f, 780f, 960f };

    [SerializeField]
    private TMP_Text _timeString;

    [SerializeField]
    private Color _hourColour;

    [SerializeField]
    private TMP_Text _difficultyText;

    private string _hourHex;

    private void Start()
    {
        _difficultyText.text = Game.LangConfig.GetLocalisedString(RunProfile.Current.Difficulty.DisplayName);
        _hourHex = ColorUtility.ToHtmlStringRGB(_hourColour);
        WaveManager.OnStageTimeAdvanced += UpdateTime;
        UpdateTime(0f);
    }

    private void OnDestroy()
    {
        WaveManager.OnStageTimeAdvanced -= UpdateTime;
    }

    public void UpdateTime(float time)
    {
        bool allStages = RunProfile.Current.Difficulty.BulletPatternIndex == 3;
        int stageCount = _stages.Length + (allStages ? 0 : (-1));
        int stage = 0;
        // With the defaults, time 500 passes 0, 240 and 420 and stops at 600, giving Stage 3; time
        // 0 gives Stage 1, and time 1000 gives Stage 5, or Stage 6 when all stages count.
        for (int i = 0; i < stageCount && !(time < _stages[stage]); i++)
        {
            stage++;
        }
        _timeString.text = $"Stage {stage}";
    }
}
