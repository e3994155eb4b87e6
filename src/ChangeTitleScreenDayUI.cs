/*
 * Wires a button so each click shifts the title screen's weekday by the serialized adjustment,
 * which defaults to +1.
 */
using UnityEngine;

public class ChangeTitleScreenDayUI : MonoBehaviour
{
    [SerializeField]
    private GenericButtonUI _button;

    [SerializeField]
    private int adjustment = 1;

    [SerializeField]
    private TitleScreen _titleScreenScript;

    private void Start()
    {
        // Clearing existing listeners first leaves ChangeDay as the button's only click handler.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(ChangeDay);
    }

    private void ChangeDay()
    {
        _titleScreenScript.ChangeWeekDay(adjustment);
    }
}
