/*
 * Displays one tier of the talent tree. Populate sets the lock and the unlock button by comparing
 * the tier's index with the highest unlocked index. It also shows the unlock cost and spawns a
 * TalentItemUI for each talent in the tier. A click spends books, not gold, and asks the profile
 * to unlock the next tier.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TalentTreeTierUI : MonoBehaviour
{
    [SerializeField]
    private GameObject _lockedGameObject;

    [SerializeField]
    private GameObject _unlockButton;

    [SerializeField]
    private TMP_Text _unlockCost;

    [Space]
    [SerializeField]
    private Transform _talentContainer;

    [SerializeField]
    private TalentItemUI _talentItemPrefab;

    [Space]
    [SerializeField]
    private GenericButtonUI _button;

    [SerializeField]
    private AudioClip _purchaseSFX;

    private int _cost;

    public void Populate(TalentTreeTier tier, int index, int unlockedIndex)
    {
        // With unlockedIndex 2, tiers 0 to 2 are open, tier 3 shows the unlock button, and tiers 3
        // and above show the lock.
        _lockedGameObject.SetActiveIfExists(index > unlockedIndex);
        _unlockButton.SetActiveIfExists(index == unlockedIndex + 1);
        // "n0" formats the cost with group separators and no decimals.
        _unlockCost.text = tier.Cost.ToString("n0");
        _cost = tier.Cost;
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OnClick);
        foreach (TalentTemplate talent in tier.Talents)
        {
            Object.Instantiate(_talentItemPrefab, _talentContainer).Populate(talent);
        }
    }

    private void OnClick()
    {
        TalentProfile talentProfile = PlayerProfile.Current.TalentProfile;
        if (PlayerProfile.Current.Books.TrySpend(_cost))
        {
            talentProfile.UnlockNextTalentTier();
            SoundManager.PlaySound(_purchaseSFX);
        }
    }
}
