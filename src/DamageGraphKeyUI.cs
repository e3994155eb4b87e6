/*
 * One legend entry on the ending screen's damage graph. It shows a chip's icon and name in the
 * chip's graph colour. While the pointer hovers over it, it asks the ending screen to graph that
 * chip alone and show the chip's tooltip. Populate must run first, because both pointer handlers
 * call the screen it stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageGraphKeyUI : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    Image _icon;

    [SerializeField]
    TMPro.TMP_Text _header;

    // ============================================
    // PRIVATE FIELDS
    // ============================================

    private EndingScreen _screen;
    private Chip _chip;

    // ============================================
    // METHOD: Populate
    // ============================================

    public void Populate(Chip chip, Color color, EndingScreen endingScreen)
    {
        ChipTemplate chipTemplate = chip.ChipTemplate;

        _icon.sprite = chipTemplate.Image;
        // The icon and the header both take the template's GraphColor.
        _icon.color = chipTemplate.GraphColor;

        _header.text = CardUtils.GetFormattedCardName(chipTemplate, true, false);
        _header.color = chipTemplate.GraphColor;

        _screen = endingScreen;
        _chip = chip;
    }

    // ============================================
    // METHOD: OnPointerEnter
    // ============================================

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Passes the chip so the screen can narrow the graph to its template and show its tooltip.
        _screen.MouseEnterKey(_chip);
    }

    // ============================================
    // METHOD: OnPointerExit
    // ============================================

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        _screen.MouseExitKey();
    }
}
