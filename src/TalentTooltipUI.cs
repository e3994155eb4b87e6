/*
 * Shows the localised text for id in the shared tooltip while the pointer is over this element and
 * hides it on exit; TalentItemUI.Populate sets id.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class TalentTooltipUI : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
    public string id;

    public void OnPointerEnter(PointerEventData eventData)
    {
        SimpleTooltipUI.ShowText(Game.LangConfig.GetLocalisedString(id));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SimpleTooltipUI.HideTooltip();
    }
}
