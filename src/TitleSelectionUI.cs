/*
 * Drives one selectable title card that shows either a difficulty or a chip template, depending on
 * which Populate overload was called. TitleScreen populates it with a callback, which pointer-down
 * invokes, and then calls Select or Deselect on it. Hovering switches backgrounds only while the
 * card is unselected and unlocked. ShowBG keeps one of the three backgrounds active at a time.
 * From Start until the card is destroyed, it re-runs Populate with its stored template and
 * callback whenever the language changes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UObject = UnityEngine.Object;

public class TitleSelectionUI : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TMP_Text _heading;
    [SerializeField] private TMP_Text _desc;
    [SerializeField] private Image _icon;
    
    [Space]
    [SerializeField] private GameObject _selectedBG;
    [SerializeField] private GameObject _hoverBG;
    [SerializeField] private GameObject _deselectedBG;
    [Space]
    [SerializeField] private Color _selectedColor = Color.yellow;
    [SerializeField] private Color _normalColor = Color.white;
    [SerializeField] private AudioClip _clip;

    [Space] 
    [SerializeField] private GameObject _lockedGO;
    [SerializeField] private GameObject _unlockedGO;
    [SerializeField] private TMP_Text _unlockedText;
    
    private Action _callback;
    private bool _isSelected;
    private DifficultyTemplate _difficultyTemplate;
    private ChipTemplate _chipTemplate;
    /// <summary>
    /// True only for difficulty cards whose unlock level has not been reached; locked cards ignore
    /// all pointer input.
    /// </summary>
    private bool _isLocked;

    private void Start()
    {
        Game.LangConfig.OnLangChanged += Refresh;
    }

    private void OnDestroy()
    {
        // Without unsubscribing, a later language change would still call Refresh on this
        // destroyed card.
        Game.LangConfig.OnLangChanged -= Refresh;
    }

    public void Populate(DifficultyTemplate template, Action callback)
    {
        _callback = callback;
        _heading.text = Game.LangConfig.GetLocalisedString(template.DisplayName);
        _desc.text = Game.LangConfig.GetLocalisedString(template.Desc);

        _difficultyTemplate = template;
        
        GameObjectUtils.SetActiveIfExists(_icon, false);
        GameObjectUtils.SetActiveIfExists(_lockedGO, false);
        GameObjectUtils.SetActiveIfExists(_unlockedGO, true);

        // Reset before the check so a Refresh after an unlock clears the locked state.
        _isLocked = false;
        // A card is locked when its template is lockable and the highest cleared difficulty is
        // below its unlock level, e.g. with unlock level 2, highest cleared 1 is locked and 2 is
        // not.
        if (template.IsLocked && PlayerProfile.Current.HighestClearedDifficulty < template.UnlockLevel)
        {
            _unlockedText.text = Game.LangConfig.GetLocalisedString(template.LockedDesc);
            GameObjectUtils.SetActiveIfExists(_lockedGO, true);
            GameObjectUtils.SetActiveIfExists(_unlockedGO, false);
            
            _isLocked = true;
        }
    }

    public void Populate(ChipTemplate chipTemplate, Action callback)
    {
        _callback = callback;
        _heading.text = CardUtils.GetFormattedCardName(chipTemplate);
        _desc.text = Game.LangConfig.GetLocalisedString(chipTemplate.Desc);

        _chipTemplate = chipTemplate;

        _icon.sprite = chipTemplate.Image;
        _icon.color = CardUtils.GetColor(chipTemplate);
    }

    public void Select()
    {
        _isSelected = true;
        ShowBG(_selectedBG);

        // Only difficulty cards tint their heading.
        if (_difficultyTemplate != null)
        {
            _heading.color = _selectedColor;
        }
    }

    public void Deselect()
    {
        _isSelected = false;
        ShowBG(_deselectedBG);

        if (_difficultyTemplate != null)
        {
            _heading.color = _normalColor;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_isLocked)
        {
            return;
        }
        
        SoundManager.PlaySoundOnce(_clip);
        _callback?.Invoke();
    }

    public void Refresh()
    {
        // Difficulty takes precedence; a chip card is repopulated only when no difficulty is set.
        if (_difficultyTemplate != null)
        {
            Populate(_difficultyTemplate, _callback);
            return;
        }

        if (_chipTemplate != null)
        {
            Populate(_chipTemplate, _callback);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_isLocked)
        {
            return;
        }
        
        if (_isSelected)
        {
            return;
        }
        
        ShowBG(_hoverBG);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_isLocked)
        {
            return;
        }
        
        if (_isSelected)
        {
            return;
        }
        
        ShowBG(_deselectedBG);
    }

    /// <summary>
    /// Callers pass one of the three background fields; that one is shown and the other two are
    /// hidden.
    /// </summary>
    private void ShowBG(GameObject bg)
    {
        GameObjectUtils.SetActiveIfExists(_selectedBG, bg == _selectedBG);
        GameObjectUtils.SetActiveIfExists(_hoverBG, bg == _hoverBG);
        GameObjectUtils.SetActiveIfExists(_deselectedBG, bg == _deselectedBG);
    }
}
