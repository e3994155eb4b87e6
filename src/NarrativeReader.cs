/*
 * Shows a cutscene as a series of localised lines, revealing each one by tweening the text's
 * visible character count, and loads SceneName when the entries run out or the player skips.
 * Advance moves a two-level cursor: _entryIndex walks the template's entries and _stringIndex
 * walks each entry's string IDs. The cursor moves to the next position as soon as a line starts,
 * not when its reveal finishes. Click or Space either finishes the current reveal or advances,
 * while right click or Escape skips, but only when CanSkip allows it. Once AllDialogueFinished
 * sets _sequenceOver, input and Advance do nothing.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NarrativeReader : MonoBehaviour
{
    [SerializeField] private Image _artwork;
    [SerializeField] private TMP_Text _dialogueText;
    [SerializeField] private GameObject _skipControls;
    
    [Space]
    [SerializeField] private float _displayCharactersPerSecond;

    [Space] 
    [SerializeField] private NarrativeTemplate _narrativeTemplate;
    [SerializeField] private string SceneName;

    private bool _isReadyToAdvance;
    private bool _sequenceOver;
    
    private int _entryIndex;
    private int _stringIndex;
    
    private Sequence _textSequence;

    private void Start()
    {
        // The skip controls are set once, from CanSkip at start, and are not refreshed later.
        _skipControls.SetActiveIfExists(CanSkip());

        Advance();
    }

    private void Update()
    {
        if (_sequenceOver)
            return;
        
        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
        {
            if (_isReadyToAdvance)
            {
                Advance();
                return;
            }
        }

        // Reached only while the reveal is still running. Killing the tween does not fire its
        // OnComplete, so the ready flag is set by hand and every character is shown. The next
        // click then advances.
        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
        {
            if (!_isReadyToAdvance)
            {
                _textSequence.Kill();
                _isReadyToAdvance = true;
                _dialogueText.maxVisibleCharacters = _dialogueText.text.Length;
                return;
            }
        }
        
        if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape))
        {
            if (CanSkip())
            {
                AllDialogueFinished();
            }
        }
    }

    private void Advance()
    {
        if (_sequenceOver)
            return;
        
        _isReadyToAdvance = false;

        // The cursor has passed the last entry, so the narrative ends.
        if (_entryIndex >= _narrativeTemplate.NarrativeEntries.Count)
        {
            AllDialogueFinished();
            return;
        }
        
        var narrativeEntry = _narrativeTemplate.NarrativeEntries[_entryIndex];
        
        // A lunatic-only entry below difficulty index 3 ends the whole narrative, so no later
        // entries are shown either.
        if (narrativeEntry.LunaticModeOnly && RunProfile.Current.Difficulty.BulletPatternIndex < 3)
        {
            AllDialogueFinished();
            return;
        }

        var stringId = narrativeEntry.stringIds[_stringIndex];
        string localisedString = Game.LangConfig.GetLocalisedString(stringId);
        
        _dialogueText.text = localisedString;
        
        // Artwork changes only on an entry's first string, so the later strings in that entry keep
        // the same image.
        if (_stringIndex == 0)
        {
            if (narrativeEntry.Artwork == null)
            {
                _artwork.SetActiveIfExists(false);
            }
            else
            {
                _artwork.sprite = narrativeEntry.Artwork;
                _artwork.SetActiveIfExists(true);
            }
        }
        
        int textLength = localisedString.Length;
        
        // A 60-character line at 30 characters per second reveals over 2 seconds.
        var duration = textLength / _displayCharactersPerSecond;
        
        _dialogueText.maxVisibleCharacters = 0;
        // Falls back to the last colour when there are fewer colours than strings. With 2 colours,
        // string index 4 uses colour index 1.
        _dialogueText.color = narrativeEntry.colorIds[Mathf.Min(_stringIndex, narrativeEntry.colorIds.Count - 1)];
        
        // Kills any earlier reveal so two tweens never write maxVisibleCharacters at once.
        _textSequence?.Kill();
        _textSequence = DOTween.Sequence();
        _textSequence.Append(DOTween.To(() => 
                                                _dialogueText.maxVisibleCharacters,
                                            x => _dialogueText.maxVisibleCharacters = x,
                                            textLength,
                                            duration)
            .SetEase(Ease.Linear)
            .OnComplete(TextFinished));
        
        _textSequence.Play();

        // For an entry with two strings, showing the second one resets _stringIndex to 0 and moves
        // on to the next entry.
        _stringIndex++;
        
        if (_stringIndex >= narrativeEntry.stringIds.Count)
        {
            _stringIndex = 0;
            _entryIndex++;
        }
    }

    private void TextFinished()
    {
        _isReadyToAdvance = true;
    }

    private void AllDialogueFinished()
    {
        _sequenceOver = true;

        // A seen cutscene is recorded only when the template has a skip key, and the profile is
        // saved only when the key is new.
        if (!string.IsNullOrEmpty(_narrativeTemplate.SkipKey))
        {
            string skipKey = GetSkipKey();
            
            if (!PlayerProfile.Current.SeenCutscenes.Contains(skipKey))
            {
                PlayerProfile.Current.SeenCutscenes.Add(skipKey);
                PlayerProfile.SaveProfile();
            }
        }
        
        Debug.Log("Loading Scene: " + SceneName);

        LoadingScreen.Instance.LoadScene(SceneName);
    }

    /// <summary>
    /// Skipping is allowed when the template has no skip key, or when the profile already records
    /// the derived key.
    /// </summary>
    private bool CanSkip()
    {
        if (string.IsNullOrEmpty(_narrativeTemplate.SkipKey))
            return true;

        string skipKey = GetSkipKey();
        
        if (PlayerProfile.Current.SeenCutscenes.Contains(skipKey))
            return true;

        return false;
    }

    private string GetSkipKey()
    {
        string skipKey = _narrativeTemplate.SkipKey;
        // At difficulty index 3 the key gets "Lunatic" appended. A cutscene seen on another
        // difficulty therefore does not unlock skipping on that one.
        if (_narrativeTemplate.SeperateSkipKeyForLunatic && RunProfile.Current != null && RunProfile.Current.Difficulty.BulletPatternIndex == 3)
        {
            skipKey += "Lunatic";
        } 
        return skipKey;
    }
}
