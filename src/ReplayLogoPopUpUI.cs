using UnityEngine;
using Prime31.ZestKit;

/// <summary>
/// A pop-up offering a rewarded video to replay. It is inactive from Start until
/// SHOW_REPLAY_LOGO_POP_UP.
/// </summary>
public class ReplayLogoPopUpUI : MonoBehaviour
{
    public GameObject root;
    public tk2dSprite buttonSprite;
    public BoxCollider2D buttonCollider;

    private Vector3 mOriginalPos;

    void Awake()
    {
        GameUtils.Assert(root, "assert failed");
        GameUtils.Assert(buttonSprite, "assert failed");
        GameUtils.Assert(buttonCollider, "assert failed");

        // These observers stay registered while the object is inactive, which is how the show
        // message can reactivate it.
        MessageKit.addObserver(MyMessage.SHOW_REPLAY_LOGO_POP_UP, OnShowReplayLogoPopUp);
        MessageKit.addObserver(MyMessage.CLOSE_REPLAY_LOGO_POPUP, OnCloseReplayLogoPopUp);
        MessageKit.addObserver(MyMessage.WATCH_VIDEO_AD_REQUESTED, OnWatchVideoAd);

		MessageKit.addObserver(MyMessage.NO_REWARD_VIDEO_AVAILABLE, OnNoRewardVideoAvailable);
        MessageKit.addObserver(MyMessage.REWARD_VIDEO_SHOWN, OnRewardedVideoShown);

        mOriginalPos = root.transform.localPosition;
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        MessageKit.removeObserver(MyMessage.SHOW_REPLAY_LOGO_POP_UP, OnShowReplayLogoPopUp);
        MessageKit.removeObserver(MyMessage.CLOSE_REPLAY_LOGO_POPUP, OnCloseReplayLogoPopUp);
        MessageKit.removeObserver(MyMessage.WATCH_VIDEO_AD_REQUESTED, OnWatchVideoAd);

		MessageKit.removeObserver(MyMessage.NO_REWARD_VIDEO_AVAILABLE, OnNoRewardVideoAvailable);
		MessageKit.removeObserver(MyMessage.REWARD_VIDEO_SHOWN, OnRewardedVideoShown);
    }

    private void OnShowReplayLogoPopUp()
    {
        gameObject.SetActive(true);

        root.transform.localPosition = mOriginalPos;
        // The root is squashed to 0.2 width, then springs back with an elastic ease over 0.5 s.
        root.transform.localScale = new Vector3(0.2f, 1.0f, 1.0f);
        root.transform.ZKlocalScaleTo(Vector3.one, 0.5f).setEaseType(EaseType.ElasticOut).start();
    }

    private void OnCloseReplayLogoPopUp()
    {
        gameObject.SetActive(false);
    }

    private void OnWatchVideoAd()
    {
        // The button is greyed and its collider disabled until NO_REWARD_VIDEO_AVAILABLE or
        // REWARD_VIDEO_SHOWN turns it back on.
        buttonSprite.color = Color.grey;
        buttonCollider.enabled = false;

        MessageKit<string>.post(MyMessage.SHOW_REWARD_VIDEO_AD, "Replay");

        // The pop-up closes right after the request, whatever the video outcome.
        OnCloseReplayLogoPopUp();
    }

    private void OnNoRewardVideoAvailable()
    {
        buttonSprite.color = Color.white;
        buttonCollider.enabled = true;
    }

    private void OnRewardedVideoShown()
    {
        buttonSprite.color = Color.white;
		buttonCollider.enabled = true;
    }
}
