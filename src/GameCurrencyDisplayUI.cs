/*
 * Keeps the gold and book counters current by rereading the CurrencySpawnerManager totals whenever
 * a meta item is collected, starting hidden and fading in on the first collection.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class GameCurrencyDisplayUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private TMP_Text _gold;

    [SerializeField]
    private TMP_Text _books;

    // Start is called before the first frame update
    void Start()
    {
        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = 0;
        }

        CurrencySpawnerManager.CollectedMetaItem += OnCollectItem;

    }

    private void OnDestroy()
    {
        CurrencySpawnerManager.CollectedMetaItem -= OnCollectItem;
    }

    private void OnCollectItem()
    {
        // "n0" gives whole numbers with group separators, for example 12345 as "12,345" in an
        // English culture.
        _gold.text = CurrencySpawnerManager.Current.CollectedGold.ToString("n0");
        _books.text = CurrencySpawnerManager.Current.CollectedBooks.ToString("n0");

        // Once the group is fully visible the fade is not restarted; a collection during the fade
        // kills it and restarts from the current alpha.
        if (_canvasGroup != null && _canvasGroup.alpha < 1)
        {
            _canvasGroup.DOKill();
            _canvasGroup.DOFade(1, 0.5f).SetUpdate(true);
        }
    }
}
