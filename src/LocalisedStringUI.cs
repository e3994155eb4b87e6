/*
 * Keeps a text element showing the localised string for _id. It refreshes on every language change
 * and when SetString assigns a new id; the subscription made in Start is removed in OnDestroy.
 */
using UnityEngine;
using TMPro;

public class LocalisedStringUI : MonoBehaviour
{
    [SerializeField]
    private string _id;

    [SerializeField]
    private TMP_Text _text;

    private void Start()
    {
        Game.LangConfig.OnLangChanged += Refresh;
        Refresh();
    }

    private void OnDestroy()
    {
        Game.LangConfig.OnLangChanged -= Refresh;
    }

    private void Refresh()
    {
        if (_text == null)
        {
            _text = GetComponent<TMP_Text>();
        }
        _text.text = Game.LangConfig.GetLocalisedString(_id);
    }

    public void SetString(string id)
    {
        _id = id;
        Refresh();
    }
}
