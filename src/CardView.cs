/*
 * A draggable card that shows one chip, either placed on the upgrade hex grid or waiting in the
 * shop. One of the two populate methods sets it up: each builds one piece per component offset,
 * adds a bridge piece when there are exactly two, and places the card at the chip's origin cell or
 * at a shop slot. Drag handlers lift the card and move it by the pointer delta. On release they
 * ask the grid whether the chip fits under the pointer, then either install the chip in the run's
 * upgrade profile or send the card back. Every tween uses SetUpdate(true), so it runs
 * independently of Time.timeScale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Settworks.Hexagons;

public class CardView
    : MonoBehaviour
    , IDragHandler
    , IBeginDragHandler
    , IEndDragHandler
    , IPointerEnterHandler
    , IPointerExitHandler
{
    [SerializeField]
    private Image _cardIcon;
    [Space]
    [SerializeField]
    private Transform _rotationTransform;
    [Space]
    [SerializeField]
    private Transform _componentContainer;
    [SerializeField]
    private CardComponent _bridgeContainer;
    [Space]
    [SerializeField]
    private CardComponent _componentPrefab;
    [SerializeField]
    private float _sitLooseHeight = 0.25f;
    [SerializeField]
    private float _dragHeight = 1.25f;
    [SerializeField]
    private float _shopScale = 0.5f;
    [SerializeField]
    private AudioClip _sfxUp;
    [SerializeField]
    private AudioClip _sfxDown;

    private UpgradeHexGrid _grid;
    private List<CardComponent> _components = new List<CardComponent>();
    private UpgradeScreenUI _upgradeScreen;

    /// <summary>
    /// Set only when OnBeginDrag accepts the drag. OnDrag and OnEndDrag check it, so drags that
    /// were refused (wrong button, editing disabled, locked chip) do nothing.
    /// </summary>
    private bool _isDragged;
    /// <summary>
    /// Pointer position minus card position at drag start. Subtracting it at release finds the cell
    /// under the card itself rather than under the pointer.
    /// </summary>
    private Vector3 _dragOffset;
    private Vector3 _dragStartPosition;

    public Chip Chip { get; private set; }
    public bool IsShopItem;
    /// <summary>
    /// The slot position after centering, reused by ReturnToShop.
    /// </summary>
    private Vector3 _shopStartPosition;

    public void PopulateFromGrid(UpgradeScreenUI upgradeScreen, UpgradeHexGrid grid, Chip chip)
    {
        _upgradeScreen = upgradeScreen;
        _grid = grid;
        Chip = chip;

        _cardIcon.sprite = chip.ChipTemplate.Image;
        IsShopItem = false;

        var targetCoord = Chip.Origin;
        var targetPosition = _grid.HexGrid.HexCoordToWorld(targetCoord);
        transform.position = targetPosition;

        GenerateComponents(chip, false);
        transform.localScale = Vector3.one;
    }

    public void PopulateFromShop(
        UpgradeScreenUI upgradeScreen,
        UpgradeHexGrid grid,
        Chip chip,
        Vector3 position,
        Transform shadowParent)
    {
        _upgradeScreen = upgradeScreen;
        _grid = grid;
        Chip = chip;

        _cardIcon.sprite = chip.ChipTemplate.Image;
        IsShopItem = true;

        // The card is moved to zero first so GenerateComponents lays the pieces out around the
        // origin before the card is scaled and moved.
        transform.position = Vector3.zero;
        var components = GenerateComponents(chip, true);

        transform.localScale = Vector3.one * _shopScale;

        // Shifts the card so the centroid of its scaled pieces lands on the slot. The bridge is
        // also a child, but it sits at the midpoint, so it does not move a two-piece average.
        // Example: pieces at (0,0) and (50,0) plus a bridge at (25,0) give an average of (25,0),
        // so for position (200,100) the card goes to (175,100).
        if (chip.ComponentOffsets.Count > 1)
        {
            Vector3 average = Vector3.zero;
            foreach (Transform childTransform in _componentContainer)
            {
                average += childTransform.position;
            }
            average /= _componentContainer.childCount;

            _shopStartPosition = position - average;
            transform.position = _shopStartPosition;
        } else {
            _shopStartPosition = position;
            transform.position = _shopStartPosition;
        }

        if (shadowParent != null)
        {
            foreach (var component in components)
            {
                component.SetShadowParent(shadowParent);
            }
        }
    }

    public List<CardComponent> GenerateComponents(Chip chip, bool showShadow)
    {
        // Only the list is reset, so it holds just the pieces created by this call.
        _components.Clear();

        Color cardColor = Game.Config.GetCardColor(chip.ChipTemplate);

        foreach (var offset in Chip.ComponentOffsets)
        {
            HexCoord coord = chip.Origin + offset;
            // Offsets are taken relative to the card's current position, and the pieces are
            // parented to the container, so they follow the card afterwards.
            Vector2 position = (Vector2)transform.position + _grid.HexGrid.HexCoordToOffsetFromCenter(coord);

            CardComponent component = Instantiate(
                _componentPrefab, position, Quaternion.identity, _componentContainer);
            // The second colour is the card colour moved 25% toward black.
            component.Populate(cardColor, Color.Lerp(cardColor, Color.black, 0.25f));

            if (showShadow)
            {
                component.ShowShadow(true);
            }

            _components.Add(component);
        }

        // Two pieces get a bridge at their midpoint, rotated along the line from the second piece
        // to the first. Example: a=(10,0) and b=(0,0) give mid (5,0) and angle 0; if a sits
        // directly above b, the angle is 90. The bridge joins the list, so the shadow and hide
        // loops reach it too.
        if (_components.Count == 2)
        {
            Vector3 a = _components[0].transform.position;
            Vector3 b = _components[1].transform.position;
            Vector3 mid = (a + b) / 2;
            Vector3 dir = (a - b).normalized;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            CardComponent bridge = Instantiate(
                _bridgeContainer, mid, Quaternion.Euler(0f, 0f, angle), _componentContainer);
            bridge.Populate(cardColor, Color.Lerp(cardColor, Color.black, 0.25f));

            _components.Add(bridge);
        }

        return _components;
    }

    public void BeginMoving()
    {
        // Only tweens on the card transform are killed; the rotation tween replaces any running
        // one on the child. The lift moves z by _dragHeight along negative z from the grid, the
        // same direction Vector3.back uses for _sitLooseHeight.
        transform.DOKill();
        _rotationTransform.DORotate(Vector3.zero, 0.25f, RotateMode.Fast)
            .SetUpdate(true);
        transform.DOScale(1.0f, 0.25f).SetUpdate(true);
        transform.DOMoveZ(_grid.transform.position.z - _dragHeight, 0.25f, false)
            .SetUpdate(true);
        SoundManager.PlaySound(_sfxUp, 1);
    }

    public void MoveToWorldPosition(Vector3 worldPosition)
    {
        Vector3 newPosition = transform.position;
        newPosition.x = worldPosition.x;
        newPosition.y = worldPosition.y;
        transform.position = newPosition;
    }

    /// <summary>
    /// Puts the card back on Chip.Origin with a loose tilt of 3 to 5 degrees. Random.Range(0,100)
    /// excludes 100, so 49 of its 100 values flip the sign. With instant set, the position and
    /// rotation are applied directly, without tweens.
    /// </summary>
    public void DropUnlockedAtCell(bool instant = false)
    {
        HexCoord coord = Chip.Origin;
        Vector3 targetPosition = (Vector3)_grid.HexGrid.HexCoordToWorld(coord) + Vector3.back * _sitLooseHeight;
        float randomRotation = UnityEngine.Random.Range(3f, 5f);

        if (UnityEngine.Random.Range(0, 100) > 50)
        {
            randomRotation *= -1;
        }

        Vector3 rotation = new Vector3(0f, 0f, randomRotation);
        transform.DOKill();

        if (instant)
        {
            transform.position = targetPosition;
            _rotationTransform.rotation = Quaternion.Euler(rotation);
            return;
        }

        transform.DOMove(targetPosition, 0.25f)
            .SetUpdate(true);
        _rotationTransform.DORotate(rotation, 0.25f, RotateMode.Fast)
            .SetUpdate(true);
    }

    /// <summary>
    /// Straightens the card, rises 0.75 cell above its cell, then drops onto it. With duration 1,
    /// the rise takes 0.75s, the drop 0.25s and the straightening 0.25s. The target is a Vector2,
    /// so the card ends at z 0. The callback runs when the sequence completes.
    /// </summary>
    public void LockInCardAndAnimate(float duration, System.Action callback = null)
    {
        IsShopItem = false;

        HexCoord coord = Chip.Origin;
        Vector2 targetPosition = _grid.HexGrid.HexCoordToWorld(coord);
        Vector2 topPosition = targetPosition;
        topPosition.y += _grid.CellSize * 0.75f;

        transform.DOKill();

        _rotationTransform.DORotate(Vector3.zero, duration * 0.25f, RotateMode.Fast)
            .SetUpdate(true);
        transform.localScale = Vector3.one;

        Sequence sequence = DOTween.Sequence();
        sequence.SetUpdate(true);
        sequence.Append(transform.DOMove(topPosition, duration * 0.75f));
        sequence.Append(transform.DOMove(targetPosition, duration * 0.25f));
        sequence.OnComplete(() =>
        {
            callback?.Invoke();
        });
        sequence.Play();
    }

    public void ErrorShake()
    {
        HexCoord coord = Chip.Origin;
        Vector3 targetPosition = _grid.HexGrid.HexCoordToWorld(coord);

        transform.DOKill();
        transform.DOMove(targetPosition, 0.25f)
            .SetUpdate(true);
        transform.position = targetPosition;
        // A horizontal shake of strength 35 with vibrato 100 and randomness 90, fading out over
        // 0.25s.
        transform.DOShakePosition(0.25f, Vector3.right * 35, 100, 90, false, true).SetUpdate(true);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (!_upgradeScreen.IsEditingEnabled)
        {
            return;
        }

        if (Chip.IsLocked)
        {
            ErrorShake();
            return;
        }

        _isDragged = true;
        // Moves the card last among its siblings so it draws above the other cards.
        transform.SetAsLastSibling();

        _dragStartPosition = transform.position;
        // Mixes Input.mousePosition with transform.position, which treats screen and world
        // coordinates as one space.
        _dragOffset = Input.mousePosition - _dragStartPosition;

        ChipTooltipUI.Instance.HideTooltip(false);
        BeginMoving();

        // A shop card stops showing shadows once lifted, and the screen is told which shop item is
        // being dragged.
        if (IsShopItem)
        {
            _upgradeScreen.DraggedNewShopItem(this);

            foreach (var component in _components)
            {
                component.HideShadow();
            }
        }

        _upgradeScreen.HighlightApplicableTiles(Chip);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (!_isDragged)
        {
            return;
        }

        if (!_upgradeScreen.IsEditingEnabled)
        {
            return;
        }

        // Only x and y change, so the lift height set by BeginMoving is kept.
        transform.position = transform.position + (Vector3)eventData.delta;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (!_isDragged)
        {
            return;
        }

        if (!_upgradeScreen.IsEditingEnabled)
        {
            return;
        }

        _isDragged = false;
        _upgradeScreen.DehighlightTiles();
        SoundManager.PlaySound(_sfxDown, 1);

        // The cell is found from the pointer minus the drag offset, that is, where the card's own
        // position lies.
        HexCoord coord = _grid.HexGrid.WorldToHexCoord(Input.mousePosition - _dragOffset);
        if (_grid.CanChipFit(Chip, coord)) {
            Chip.Origin = coord;
            _dragStartPosition = _grid.HexGrid.HexCoordToWorld(coord);

            DropUnlockedAtCell();
            // The Contains check stops a chip that is moved within the board from being listed
            // twice. The refresh then runs after every successful drop.
            if (!RunProfile.Current.UpgradeProfile.InstalledChips.Contains(Chip))
            {
                RunProfile.Current.UpgradeProfile.InstalledChips.Add(Chip);
            }
            RunProfile.Current.UpgradeProfile.RefreshChipData();

            if (IsShopItem)
            {
                _upgradeScreen.SetDownShopItem(this);
            }

            ChipTooltipUI.Instance.ShowTooltip(Chip);
        } else {
            // On a failed drop, a board card goes back to its unchanged Chip.Origin and a shop
            // card goes back to its slot.
            if (IsShopItem)
            {
                ReturnToShop();
            } else {
                DropUnlockedAtCell();
            }

            ChipTooltipUI.Instance.ShowTooltip(Chip);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_upgradeScreen.IsEditingEnabled)
        {
            return;
        }

        // No tooltip appears while this card is being dragged. OnPointerExit hides it in every
        // case.
        if (_isDragged)
        {
            return;
        }

        ChipTooltipUI.Instance.ShowTooltip(Chip);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ChipTooltipUI.Instance.HideTooltip(false);
    }

    public void ReturnToShop()
    {
        // Only logs; the return still runs for board cards.
        if (!IsShopItem)
        {
            Debug.LogError("Only shop items should get returned");
        }

        transform.DOKill();
        transform.DOMove(_shopStartPosition, 0.25f)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                // Shadows come back only after the card has reached its slot.
                foreach (var component in _components)
                {
                    component.ShowShadow(false);
                }
            });
        transform.DOScale(_shopScale, 0.25f).SetUpdate(true);
        _rotationTransform.DORotate(Vector3.zero, 0.25f, RotateMode.Fast)
            .SetUpdate(true);

        // Returning to the shop uninstalls the chip and refreshes the profile, which reverses the
        // install done in OnEndDrag.
        if (RunProfile.Current.UpgradeProfile.InstalledChips.Contains(Chip))
        {
            RunProfile.Current.UpgradeProfile.InstalledChips.Remove(Chip);
        }
        RunProfile.Current.UpgradeProfile.RefreshChipData();
    }
}
