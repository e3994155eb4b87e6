/*
 * Runs the between-levels upgrade screen: it offers shop cards over a hex grid, tracks the one
 * card that has been set down but not yet accepted, and on acceptance locks every still-unlocked
 * installed chip with staggered animations. Start builds the board and a view for each installed
 * chip, wires the accept button, then hides the screen. ShowUpgradeScreen opens it for a number of
 * pending levels. Each accept consumes one level, and TryCloseShop then either reopens a fresh
 * shop or hides the screen and runs the callback. _chipToViewDict links chips to their views and
 * is read by the vibration and lock-in steps.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UpgradeScreenUI : MonoBehaviour
{
    [SerializeField] private UpgradeHexGrid _grid;
    [SerializeField] private GenericButtonUI _acceptButton;
    
    [Space][SerializeField] private UpgradeShopElementUI _elementPrefab;
    [SerializeField] private Transform _elementContainer;

    [SerializeField] private Transform _shadowContainer;
    
    /// <summary>
    /// True while a shop round is open. It turns false as soon as a card is accepted.
    /// </summary>
    public bool IsEditingEnabled { get; private set; }
    
    /// <summary>
    /// Level-ups still to be spent. Decremented once per accepted card in TryCloseShop.
    /// </summary>
    private int remainingLevels;

    private List<CardView> _shopItems = new List<CardView>();
    /// <summary>
    /// Card that has been set down on the grid but not accepted. The accept button is enabled only
    /// while this is set.
    /// </summary>
    private CardView _activeShopItem;

    /// <summary>
    /// Invoked when the screen closes, or at once if a round produces no offers.
    /// </summary>
    private System.Action _callback;
    
    public static System.Action OnUpgradeScreenPop;
    public static System.Action OnUpgradeScreenClose;

    private void Start()
    {
        _grid.GenerateBoard();

        PopulateCardsFromProfile();
        
        GameObjectUtils.SetActiveIfExists(this, false);
        // Clearing listeners first ensures the accept handler is registered exactly once.
        _acceptButton.onClick.RemoveAllListeners();
        _acceptButton.onClick.AddListener(AcceptShopItem);
        _acceptButton.interactable = false;
    }

    /// <summary>
    /// Holds views only for installed chips and for shop cards once they are accepted. Shop cards
    /// that are merely set down are not in it.
    /// </summary>
    private Dictionary<Chip, CardView> _chipToViewDict = new Dictionary<Chip, CardView>();

    private void PopulateCardsFromProfile()
    {
        foreach (var chip in RunProfile.Current.UpgradeProfile.InstalledChips)
        {
            var worldPos = _grid.HexGrid.HexCoordToWorld(chip.Origin);
            var card = GameObject.Instantiate(Game.Config.CardView, worldPos, Quaternion.identity, _grid.transform);
            card.PopulateFromGrid(this, _grid, chip);
            // Chips that are not yet locked are dropped at their cell in an unlocked state.
            if (!chip.IsLocked)
            {
                card.DropUnlockedAtCell(true);
            }

            _chipToViewDict.Add(chip, card);
        }
        
    }


    public void ShowUpgradeScreen(int outstandingLevels, System.Action callback)
    {
        OnUpgradeScreenPop?.Invoke();
        
        remainingLevels = outstandingLevels;
        _callback = callback;

        GameObjectUtils.SetActiveIfExists(this, true);

        // The shop is filled by a coroutine because it waits a frame before spawning cards.
        StartCoroutine(RepopulateShop());

        if (SteamAchievements.Instance != null)
        {
            SteamAchievements.Instance.SaveStats();
        }
        
    }

    private IEnumerator RepopulateShop()
    {
        // Five offers are requested, but the real count is taken from the returned list, which may
        // be shorter.
        var offerCount = 5;
        var templates = CardUtils.GetUpgradeTemplates(offerCount);

        offerCount = templates.Count;
        foreach (Transform child in _elementContainer)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in _shadowContainer)
        {
            Destroy(child.gameObject);
        }
        
        
        // With nothing to offer, the screen closes and the callback runs without editing ever
        // being enabled.
        if (offerCount == 0)
        {
            GameObjectUtils.SetActiveIfExists(this, false);
            _callback?.Invoke();
            yield break;
        }
        
        IsEditingEnabled = true;
        _acceptButton.interactable = false;
        
        var elementList = new List<UpgradeShopElementUI>();
        
        foreach (var chipTemplate in templates)
        {
            var element = Instantiate(_elementPrefab, _elementContainer);
            element.Populate(chipTemplate);
            elementList.Add(element);
        }
        
        

        // Card positions are read only after the new slot elements have existed for a frame.
        yield return new WaitForEndOfFrame();

        for (var i = 0; i < templates.Count; i++)
        {
            var chipTemplate = templates[i];
            var itemElement = elementList[i];

            var chip = new Chip(chipTemplate);
            // Random.Range with ints excludes the upper bound, so the +1 makes MaximumSize
            // reachable. For example, sizes 2 to 4 yield 2, 3 or 4.
            chip.GenerateRandomComponentOffsets(Random.Range(chip.ChipTemplate.MinimumSize, chip.ChipTemplate.MaximumSize+1));

            var itemPosition = itemElement.ItemPosition;
            
            var card = GameObject.Instantiate(Game.Config.CardView, itemPosition, Quaternion.identity, _grid.transform);
            card.PopulateFromShop(this, _grid, chip, itemPosition, _shadowContainer);
            
            _shopItems.Add(card);


        }
    }


    public void DraggedNewShopItem(CardView cardView)
    {
        // Dragging a different card sends the pending one back to the shop. In every case the
        // pending item is cleared and accepting is disabled until a card is set down again.
        if (cardView != _activeShopItem && _activeShopItem != null)
        {
            _activeShopItem.ReturnToShop();
        }
        
        
        _activeShopItem = null;
        _acceptButton.interactable = false;
    }

    public void HighlightApplicableTiles(Chip chip)
    {
        _grid.HighlightApplicableTiles(chip);
    }

    public void DehighlightTiles()
    {
        _grid.DehighlightAllTiles();
    }

    public void SetDownShopItem(CardView view)
    {
        // The error is only logged, and the new view still replaces the old one.
        if (_activeShopItem != null)
        {
            Debug.LogError("Previous pending item should be removed before accepting a new one");
        }

        _activeShopItem = view;
        _acceptButton.interactable = true;
        _acceptButton.clickInteractable = true;
        
        VibrateUpgrades(view.Chip);
    }

    /// <summary>
    /// If the placed chip grants a level bonus, its neighbours pulse first, and those neighbours
    /// that are zero-bonus modifiers become sources for a delayed second wave. Otherwise the chip
    /// itself is the only source. In the second wave, neighbours of each source pulse if
    /// DoChipsProvideBonuses holds for them.
    /// </summary>
    private void VibrateUpgrades(Chip chip)
    {
        var pulseSources = new List<Chip>();
        var delay = 0.0f;
        if (chip.ChipTemplate.LevelBonus > 0)
        {
            // The delay is 0.0625 s, so the second wave starts halfway through the 0.125 s first
            // punch.
            delay = 0.125f / 2;
            foreach (var neighborCoords in chip.Origin.Neighbors())
            {
                var neighbour = _grid.GetContent(neighborCoords);
                // A chip over several tiles is among its own origin's neighbours; it is not in the
                // dictionary yet.
                if (neighbour != null && neighbour != chip)
                {
                    var card = _chipToViewDict[neighbour];
                    
                    // Killing tweens and resetting the scale keeps repeated punches from stacking
                    // on a scale that is still enlarged.
                    card.transform.DOKill();
                    card.transform.localScale = Vector3.one;
                    // SetUpdate(true) makes the tween ignore Time.timeScale.
                    card.transform.DOPunchScale(Vector3.one * 0.125f, 0.125f).SetUpdate(true);

                    if (neighbour.ChipTemplate.ChipType == ChipType.Modifier &&
                        neighbour.ChipTemplate.LevelBonus == 0)
                    {
                        pulseSources.Add(neighbour);
                    }
                }
            }
        }
        else
        {
            pulseSources.Add(chip);
        }
        
        foreach (var chipToVibrate in pulseSources)
        {
            foreach (var neighborCoords in chipToVibrate.Origin.Neighbors())
            {
                var neighbour = _grid.GetContent(neighborCoords);
                // The placed chip and the other sources are skipped so they are not punched again
                // in this wave.
                if (neighbour != null && chip != neighbour &&
                    !pulseSources.Contains(neighbour) && _grid.DoChipsProvideBonuses(neighbour, chipToVibrate))
                {
                    var card = _chipToViewDict[neighbour];
                    
                    card.transform.DOKill();
                    card.transform.localScale = Vector3.one;
                    card.transform.DOPunchScale(Vector3.one * 0.125f, 0.125f)
                        .SetUpdate(true).SetDelay(delay);
                }
            }
        }
    }


    /// <summary>
    /// Relies on _activeShopItem being set, which holds while the accept button is interactable.
    /// </summary>
    public void AcceptShopItem()
    {
        IsEditingEnabled = false;
        ChipTooltipUI.Instance.HideTooltip(false);

        _acceptButton.clickInteractable = false;
        if (_chipToViewDict.ContainsKey(_activeShopItem.Chip))
        {
            Debug.LogWarning("Looks like we're attempting to add the same chip twice?");
        }
        else
        {
            _chipToViewDict.Add(_activeShopItem.Chip, _activeShopItem);

        }

        _grid.CheckIsFull();
        
        var seq = DOTween.Sequence();
        seq.SetUpdate(true);
        // Every unlocked installed chip is locked, and its lock-in animation starts 0.1 s after
        // the previous one. With two unlocked chips, TryCloseShop runs after 0.1 + 0.1 + 1.0 = 1.2
        // s.
        foreach (var chip in RunProfile.Current.UpgradeProfile.InstalledChips)
        {
            if (!chip.IsLocked)
            {
                chip.IsLocked = true;
                var view = _chipToViewDict[chip];
                view.IsShopItem = false;
                seq.AppendCallback(() => { view.LockInCardAndAnimate(0.5f); });
                seq.AppendInterval(0.1f);
            }
        }

        seq.AppendInterval(1.0f);
        seq.OnComplete(TryCloseShop);
        seq.Play();
    }

    private void TryCloseShop()
    {
        // The accepted card is taken out of the list so it survives when the remaining offers are
        // destroyed.
        _shopItems.Remove(_activeShopItem);
        foreach (var item in _shopItems)
        {
            Destroy(item.gameObject);
        }
        _shopItems.Clear();
        
        _activeShopItem = null;
        
        remainingLevels--;
        // The screen also closes early at max level, even if levels remain.
        if (remainingLevels <= 0 || RunProfile.Current.UpgradeProfile.IsMaxLevel)
        {
            GameObjectUtils.SetActiveIfExists(this, false);
            OnUpgradeScreenClose?.Invoke();
            _callback?.Invoke();

            RunProfile.Current.UpgradeProfile.CheckForUpgradeAchievements();
            
        }
        else
        {
            StartCoroutine(RepopulateShop());
        }
    }
}
