/*
 * Observers are registered in Awake and removed only in OnDestroy, so ShowReplayLogoPopUp still
 * reaches the pop-up after Start deactivates it. Showing resets the root and pops its scale open;
 * the watch button greys itself, requests a rewarded video tagged "Replay" and closes the pop-up.
 * Either ad outcome event turns the button back on.
 */
using UnityEngine;
using Prime31.ZestKit;

/// <summary>
/// A pop-up offering a rewarded video to replay. It is inactive from Start until
/// ShowReplayLogoPopUp.
/// </summary>
public class ReplayLogoPopUpUI : MonoBehaviour
{
    public GameObject root;
    public tk2dSprite buttonSprite;
    public BoxCollider2D buttonCollider;

    /// <summary>
    /// Root local position from Awake; every show snaps the root back here before animating.
    /// </summary>
    private Vector3 mOriginalPos;

    void Awake()
    {
        GameUtils.Assert(root, "assert failed");
        GameUtils.Assert(buttonSprite, "assert failed");
        GameUtils.Assert(buttonCollider, "assert failed");

        MessageKit.addObserver(Events.UIEvents.ShowReplayLogoPopUp, OnShowReplayLogoPopUp);
        MessageKit.addObserver((int)Events.ButtonEvents.CloseReplayLogoPopUp, OnCloseReplayLogoPopUp);
        MessageKit.addObserver((int)Events.ButtonEvents.WatchVideoAd, OnWatchVideoAd);

		MessageKit.addObserver(Events.AdEvents.NoRewardVideoAvailable, OnNoRewardVideoAvailable);
        MessageKit.addObserver(Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);

        mOriginalPos = root.transform.localPosition;
    }

    void Start()
    {
        // The object is deactivated, but its observers stay registered, so a later
        // ShowReplayLogoPopUp can bring it back.
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        MessageKit.removeObserver(Events.UIEvents.ShowReplayLogoPopUp, OnShowReplayLogoPopUp);
        MessageKit.removeObserver((int)Events.ButtonEvents.CloseReplayLogoPopUp, OnCloseReplayLogoPopUp);
        MessageKit.removeObserver((int)Events.ButtonEvents.WatchVideoAd, OnWatchVideoAd);

		MessageKit.removeObserver(Events.AdEvents.NoRewardVideoAvailable, OnNoRewardVideoAvailable);
		MessageKit.removeObserver(Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);
    }

    private void OnShowReplayLogoPopUp()
    {
        gameObject.SetActive(true);

        root.transform.localPosition = mOriginalPos;
        // Starts squashed to 20% width and springs back to full width over 0.5 s with elastic
        // overshoot.
        root.transform.localScale = new Vector3(0.2f, 1.0f, 1.0f);
        root.transform.ZKlocalScaleTo(Vector3.one, 0.5f).setEaseType(EaseType.ElasticOut).start();
    }

    private void OnCloseReplayLogoPopUp()
    {
        gameObject.SetActive(false);
    }

    private void OnWatchVideoAd()
    {
        // The button is greyed and its collider disabled until NoRewardVideoAvailable or
        // RewardedVideoShown turns it back on.
        buttonSprite.color = Color.grey;
        buttonCollider.enabled = false;

        MessageKit<string>.post(Events.AdEvents.ShowRewardedVideo, "Replay");

        // The pop-up hides right after the request, and the button stays disabled until an ad
        // outcome event arrives.
        OnCloseReplayLogoPopUp();
    }

    private void OnNoRewardVideoAvailable()
    {
        buttonSprite.color = Color.white;
        buttonCollider.enabled = true;
    }

    /// <summary>
    /// Restores the same state as OnNoRewardVideoAvailable, so the button is usable on the next
    /// show.
    /// </summary>
    private void OnRewardedVideoShown()
    {
        buttonSprite.color = Color.white;
		buttonCollider.enabled = true;
    }
}
