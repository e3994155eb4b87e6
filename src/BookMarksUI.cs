/*
 * Highlights the bookmark image for a weekday index (0 = Sunday, as System.DayOfWeek numbers it).
 * Start uses today's date, and SetBookmarks can be called again later. Each call shrinks the
 * previously highlighted bookmark by 20 in height and grows the new one by 20. Bookmarks before
 * the chosen index are mirrored to negative x. _shownWeekday remembers the last index so its
 * resize can be undone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BookMarksUI : MonoBehaviour
{
    /// <summary>
    /// -1 means nothing is highlighted yet, so the first SetBookmarks call skips the shrink step.
    /// </summary>
    private int _shownWeekday = -1;

    [SerializeField]
    private Image[] _bookmarks;

    private void Start()
    {
        int weekday = (int)DateTime.Now.DayOfWeek;
        SetBookmarks(weekday);
    }

    public void SetBookmarks(int weekday)
    {
        if (_shownWeekday != -1)
        {
            for (int i = 0; i < _bookmarks.Length; i++)
            {
                if (i == _shownWeekday)
                {
                    RectTransform shownRect = (RectTransform)_bookmarks[i].transform;
                    shownRect.sizeDelta = new Vector2(shownRect.sizeDelta.x, shownRect.sizeDelta.y - 20f);
                }
            }
        }
        _shownWeekday = weekday;
        for (int j = 0; j < _bookmarks.Length; j++)
        {
            Vector3 localPosition = _bookmarks[j].transform.localPosition;
            // Every bookmark is reset to positive x first, so repeated calls don't flip positions
            // back and forth; for example, weekday 3 then leaves indices 0, 1 and 2 mirrored.
            localPosition.x = Mathf.Abs(localPosition.x);
            _bookmarks[j].transform.localPosition = localPosition;
        }
        for (int k = 0; k < _bookmarks.Length; k++)
        {
            if (k == _shownWeekday)
            {
                RectTransform newRect = (RectTransform)_bookmarks[k].transform;
                newRect.sizeDelta = new Vector2(newRect.sizeDelta.x, newRect.sizeDelta.y + 20f);
            }
            if (k < _shownWeekday)
            {
                Vector3 mirroredPosition = _bookmarks[k].transform.localPosition;
                mirroredPosition.x *= -1f;
                _bookmarks[k].transform.localPosition = mirroredPosition;
            }
        }
    }
}
