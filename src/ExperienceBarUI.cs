/*
 * Slides the experience bar out of the way when the player's height crosses a threshold and back
 * when they return, and fades its canvas group out once after a delay. Each frame Update compares
 * LevelManager's player position with _playerHideHeight and calls HideBar or ShowBar, which tween
 * the local Y and track _isShowing. Upgrade-screen events set _isUpgrading, which freezes that
 * check until the screen closes.
 */
using UnityEngine;
using DG.Tweening;

public class ExperienceBarUI : MonoBehaviour
{
    [SerializeField]
    private float _playerHideHeight = 10f;

    [SerializeField]
    private bool _headingUp;

    [SerializeField]
    private bool _forceShowOnShop;


    [Space]
    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private float _canvasFadeDelay = 60f;

    private bool _isShowing = true;

    private bool _isUpgrading;

    private float _startingY;

    void Start()
    {
        // The Y position at Start counts as shown; HideBar offsets from it and ShowBar returns to
        // it.
        _startingY = transform.localPosition.y;

        UpgradeScreenUI.OnUpgradeScreenPop += ShopOpen;
        UpgradeScreenUI.OnUpgradeScreenClose += ShopClose;

        if (_canvasGroup != null)
        {
            // After _canvasFadeDelay seconds (60 by default) the group fades to zero over one
            // second on unscaled time, and nothing here fades it back in.
            _canvasGroup.DOFade(0, 1f)
                .SetUpdate(true)
                .SetDelay(_canvasFadeDelay);
        }
    }

    private void OnDestroy()
    {
        UpgradeScreenUI.OnUpgradeScreenPop -= ShopOpen;
        UpgradeScreenUI.OnUpgradeScreenClose -= ShopClose;
    }

    void Update()
    {
        if (_isUpgrading)
        {
            return;
        }

        // The 0.5 margin keeps the bar from flickering near the threshold: with _playerHideHeight
        // 10 and _headingUp set, it hides at y >= 10 but shows again only below 9.5; heading down,
        // it hides at y <= 10 and shows only above 10.5.
        if (_headingUp)
        {
            if (_isShowing && LevelManager.Current.PlayerPosition.y >= _playerHideHeight)
            {
                HideBar();
            }
            else if (!_isShowing && LevelManager.Current.PlayerPosition.y < _playerHideHeight - 0.5f)
            {
                ShowBar();
            }
        }
        else
        {
            if (_isShowing && LevelManager.Current.PlayerPosition.y <= _playerHideHeight)
            {
                HideBar();
            }
            else if (!_isShowing && LevelManager.Current.PlayerPosition.y > _playerHideHeight + 0.5f)
            {
                ShowBar();
            }
        }
    }

    private void ShowBar()
    {
        if (_isShowing)
        {
            return;
        }

        // Killing the running move first stops a half-finished show and a new hide from fighting
        // over the Y position.
        transform.DOKill();
        transform.DOLocalMoveY(_startingY, 0.5f).SetUpdate(true);

        _isShowing = true;
    }

    private void HideBar()
    {
        if (!_isShowing)
        {
            return;
        }

        transform.DOKill();

        // Hidden means 88 local units above the start when heading up, and 88 below otherwise.
        float heightOffset = _headingUp ? 88 : -88;

        transform.DOLocalMoveY(_startingY + heightOffset, 0.5f).SetUpdate(true);

        _isShowing = false;
    }

    private void ShopOpen()
    {
        _isUpgrading = true;

        if (_forceShowOnShop)
        {
            ShowBar();
        }
        else
        {
            HideBar();
        }
    }

    private void ShopClose()
    {
        // This only clears the freeze; the next Update applies the height rule again, so a bar
        // shown for the shop hides again if the player is still past the threshold.
        _isUpgrading = false;
    }
}
