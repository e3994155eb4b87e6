/*
 * Builds the talent tree panel from Game.Config.PatchyTalentTree: one TalentTreeTierUI per tier,
 * given its index and the profile's UnlockedTiers. Every enable plays a small punch-scale and
 * rebuilds, and a TalentTierChanged event also rebuilds. The refund button passes the request to
 * the talent profile.
 */
using DG.Tweening;
using UnityEngine;

public class TalentTreeUI : MonoBehaviour
{
    [SerializeField]
    private Transform _talentTreeTransform;

    [Space]
    [SerializeField]
    private Transform _talentTierContainer;

    [SerializeField]
    private TalentTreeTierUI _talentTierPrefab;

    [Space]
    [SerializeField]
    private GenericButtonUI _refundButton;

    private void Start()
    {
        TalentProfile.TalentTierChanged += RecreateTiers;
        _refundButton.onClick.RemoveAllListeners();
        _refundButton.onClick.AddListener(RefundTalents);
    }

    private void OnDestroy()
    {
        TalentProfile.TalentTierChanged -= RecreateTiers;
    }

    private void OnEnable()
    {
        // Killing the tween and resetting scale first keeps repeated enables from stacking punches
        // on an already-scaled transform.
        _talentTreeTransform.DOKill();
        _talentTreeTransform.localScale = Vector3.one;
        _talentTreeTransform.DOPunchScale(Vector3.one * 0.025f, 0.25f, 10);
        RecreateTiers();
    }

    private void RecreateTiers()
    {
        foreach (Transform item in _talentTierContainer)
        {
            // Destroy takes effect at the end of the frame, so old tiers are still children while
            // the new ones are added.
            Object.Destroy(item.gameObject);
        }
        TalentTreeTemplate patchyTalentTree = Game.Config.PatchyTalentTree;
        TalentProfile talentProfile = PlayerProfile.Current.TalentProfile;
        int tierIndex = 0;
        foreach (TalentTreeTier tier in patchyTalentTree.Tiers)
        {
            Object.Instantiate(_talentTierPrefab, _talentTierContainer).Populate(tier, tierIndex, talentProfile.UnlockedTiers);
            tierIndex++;
        }
    }

    private void RefundTalents()
    {
        PlayerProfile.Current.TalentProfile.RefundTalents();
    }
}
