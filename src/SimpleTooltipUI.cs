using TMPro;
using UnityEngine;

/// <summary>
/// The scene's one text tooltip panel, driven through static calls. Without one in the scene the
/// calls do nothing.
/// </summary>
public class SimpleTooltipUI : MonoBehaviour
{
    private static SimpleTooltipUI s_instance;

    [SerializeField] private GameObject _panel;
    [SerializeField] private TMP_Text _text;

    private void Awake()
    {
        s_instance = this;
        _panel.SetActiveIfExists(false);
    }

    public static void ShowText(string text)
    {
        if (s_instance == null)
        {
            return;
        }
        s_instance._text.text = text;
        s_instance._panel.SetActiveIfExists(true);
    }

    public static void HideTooltip()
    {
        if (s_instance == null)
        {
            return;
        }
        s_instance._panel.SetActiveIfExists(false);
    }
}
