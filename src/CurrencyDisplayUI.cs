/*
 * Shows the profile's gold and book counts with group separators, and punches the text's scale
 * whenever either value changes. Start writes the initial text and subscribes to both change
 * events, and OnDestroy removes both subscriptions. Every access goes through
 * PlayerProfile.Current, which must already exist when Start runs.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class CurrencyDisplayUI : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    private TMP_Text _gold;

    [SerializeField]
    private TMP_Text _books;

    // ============================================
    // UNITY: Start
    // ============================================

    private void Start()
    {
        PlayerProfile.Current.Gold.OnValueChanged += GoldChanged;
        PlayerProfile.Current.Books.OnValueChanged += BooksChanged;

        // The "n0" format adds group separators and drops decimals; for example, 12345 shows as
        // 12,345 in an English culture.
        _gold.text = PlayerProfile.Current.Gold.Value.ToString("n0");
        _books.text = PlayerProfile.Current.Books.Value.ToString("n0");
    }

    // ============================================
    // UNITY: OnDestroy
    // ============================================

    private void OnDestroy()
    {
        PlayerProfile.Current.Gold.OnValueChanged -= GoldChanged;
        PlayerProfile.Current.Books.OnValueChanged -= BooksChanged;
    }

    // ============================================
    // METHOD: GoldChanged
    // ============================================

    private void GoldChanged(int newValue)
    {
        // The text is read back from the profile's value rather than from newValue.
        _gold.text = PlayerProfile.Current.Gold.Value.ToString("n0");

        // Killing the tween and resetting the scale keeps rapid changes from stacking punches and
        // leaving the text enlarged.
        _gold.transform.DOKill();
        _gold.transform.localScale = Vector3.one;
        // The punch swells the scale by up to 0.25 over 0.25 s and settles back to 1.
        _gold.transform.DOPunchScale(Vector3.one * 0.25f, 0.25f);
    }

    // ============================================
    // METHOD: BooksChanged
    // ============================================

    private void BooksChanged(int newValue)
    {
        _books.text = PlayerProfile.Current.Books.Value.ToString("n0");

        _books.transform.DOKill();
        _books.transform.localScale = Vector3.one;
        _books.transform.DOPunchScale(Vector3.one * 0.25f, 0.25f);
    }
}
