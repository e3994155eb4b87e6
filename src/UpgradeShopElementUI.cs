/*
 * Shows one shop slot: the chip's formatted, recoloured name over a randomly tinted background,
 * plus the world position where its card is spawned.
 */
using Settworks.Hexagons;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UpgradeShopElementUI : MonoBehaviour
{
    [SerializeField] private Image _background;
    [SerializeField] private TMP_Text _itemTitle;

    [SerializeField] private Transform _itemPositionTransform;
    public Vector3 ItemPosition => _itemPositionTransform.position;
    public void Populate(ChipTemplate chipTemplate)
    {
        if (_background != null)
        {
            _background.color = RandomUtils.RandomColor();
        }
        _itemTitle.text = CardUtils.GetFormattedCardName(chipTemplate, true, true);
        
    }
}
