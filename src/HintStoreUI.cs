/*
 * Runs the hint shop panel. It fills product slots from the IAP list, and flies the panel out of
 * the hint button and back with tweens. It offers free hints either through a one-time "rate 5
 * stars" prompt or through a rewarded video. For a video, the button posts ShowRewardedVideo and
 * sets a waiting flag. PreRewardPlayerWithItem grants hints only while that flag is set, and
 * RewardedVideoShown then clears it, closes the store and posts a pop-up. For the rating, the
 * reward is granted when the app resumes from pause with the prompt flag still set.
 */
using UnityEngine;
using Prime31.ZestKit;
using System.Collections.Generic;

public class HintStoreUI : MonoBehaviour
{
    public Transform hintButton;

    public List<StoreProductHint> storeProducts;

    /// <summary>
    /// Set true only when the opening tween finishes and false when closing starts, so a close
    /// request during the opening animation does nothing.
    /// </summary>
    bool mClosable = false;

    public GameObject storeRoot;

    public AnimationCurve easeInCurve;

    public TMPro.TextMeshPro freeHintVideoText;

    public tk2dSprite watchVideoButtonSprite;
    public BoxCollider2D watchVideoButtonCollider;
    public TMPro.TextMeshPro watchVideoText;
    public TMPro.TextMeshPro watchVideoButtonText;
    public tk2dSprite watchVideoOverlay;

    public GameObject freeVideoRoot;
    public GameObject rateStarsRoot;

    bool mWaitingOnRewardedVideo = false;
    bool mShowingRate5StarsPrompt = false;

    /// <summary>
    /// Seconds left before the watch-video collider is turned back on; Update counts it down.
    /// </summary>
    float mReactivateWatchButton = 0f;
    /// <summary>
    /// While true, Update leaves the watch-button label alone, so the countdown text does not
    /// overwrite the rating layout.
    /// </summary>
    bool mRatingIsOn = false;

    void Awake()
    {
        GameUtils.Assert(storeRoot, "assert failed");
        GameUtils.Assert(hintButton, "assert failed");

        GameUtils.Assert(freeHintVideoText, "assert failed");
        GameUtils.Assert(watchVideoButtonSprite, "assert failed");
        GameUtils.Assert(watchVideoButtonCollider, "assert failed");
        GameUtils.Assert(watchVideoText, "assert failed");
        GameUtils.Assert(watchVideoButtonText, "assert failed");
        GameUtils.Assert(watchVideoOverlay, "assert failed");
        GameUtils.Assert(freeVideoRoot, "assert failed");
        GameUtils.Assert(rateStarsRoot, "assert failed");
        
        MessageKit.addObserver(Events.UIEvents.ShowHintStore, OnShowHintStore);
        MessageKit.addObserver((int)Events.ButtonEvents.CloseHintStore, OnCloseHintStore);
        MessageKit.addObserver((int)Events.ButtonEvents.FreeHintWatchVideo, OnFreeHintWatchVideo);

        MessageKit<List<IAPProduct>>.addObserver(Events.UIEvents.UpdateStoresWithIAP, OnUpdateStoreUIWithIAP);

        MessageKit.addObserver(Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);
        MessageKit.addObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
        MessageKit.addObserver(Events.AdEvents.NoRewardVideoAvailable, OnNoRewardVideoAvailable);
        MessageKit.addObserver(Events.AdEvents.RewardVideoReady, OnRewardVideoReady);
        MessageKit.addObserver(Events.AdEvents.RewardVideoNotReady, OnRewardVideoNotReady);
        MessageKit.addObserver(Events.AdEvents.PreRewardPlayerWithItem, OnRewardPlayerWithItem);

        // Slots stay hidden until OnUpdateStoreUIWithIAP gives them a product.
        foreach(StoreProductHint product in storeProducts)
            product.gameObject.SetActive(false);
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (mReactivateWatchButton > 0)
        {
            mReactivateWatchButton -= Time.deltaTime;
            if (mReactivateWatchButton <= 0)
                watchVideoButtonCollider.enabled = true;
        }

        // Refreshed every frame while the store is active: "Free" when a video is available,
        // otherwise the countdown text from AdManager.
        if (gameObject.activeSelf && !mRatingIsOn)
        {
            if (AdManager.instance.FreeVideoAvailable())
                watchVideoButtonText.text = "Free";
            else
                watchVideoButtonText.text = AdManager.instance.CountDownToNextFreeVideo();
        }
    }

    void OnDestroy()
    {
        MessageKit.removeObserver(Events.UIEvents.ShowHintStore, OnShowHintStore);
        MessageKit.removeObserver((int)Events.ButtonEvents.CloseHintStore, OnCloseHintStore);
        MessageKit.removeObserver((int)Events.ButtonEvents.FreeHintWatchVideo, OnFreeHintWatchVideo);

        MessageKit<List<IAPProduct>>.removeObserver(Events.UIEvents.UpdateStoresWithIAP, OnUpdateStoreUIWithIAP);

        MessageKit.removeObserver(Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);
        MessageKit.removeObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
        MessageKit.removeObserver(Events.AdEvents.NoRewardVideoAvailable, OnNoRewardVideoAvailable);
        MessageKit.removeObserver(Events.AdEvents.RewardVideoReady, OnRewardVideoReady);
        MessageKit.removeObserver(Events.AdEvents.RewardVideoNotReady, OnRewardVideoNotReady);
        MessageKit.removeObserver(Events.AdEvents.PreRewardPlayerWithItem, OnRewardPlayerWithItem);
    }

    void OnUpdateStoreUIWithIAP(List<IAPProduct> products)
    {

        // Only Hints products use a slot, filled in list order. Example: with two slots and three
        // hint products, the first two are shown and the third is skipped.
        int displayIndex = 0;

        for (int a = 0; a < products.Count; a++)
        {
            if (products[a].iapType == IAPType.Hints)
            {
                if (storeProducts.Count > displayIndex)
                {
                    storeProducts[displayIndex].gameObject.SetActive(true);
                    storeProducts[displayIndex].SetProduct(products[a].itemAmount, products[a].localizedPrice, products[a].productId, products[a].iapType);
                }

                displayIndex++;
            }
        }
    }



    void OnShowHintStore()
    {
        AnalyticsHandler.instance.LogScreen("Hint Shop");

        mWaitingOnRewardedVideo = false;

        gameObject.SetActive(true);
        // Starts the panel at the hint button's world x and y, keeping the store's own z, then
        // tweens it to local zero so it appears to come out of the button.
        storeRoot.transform.position = new Vector3(hintButton.transform.position.x, hintButton.transform.position.y, gameObject.transform.position.z);
        storeRoot.transform.ZKlocalPositionTo(Vector3.zero, 0.6f).setAnimationCurve(easeInCurve).start();
        storeRoot.transform.localScale = Vector3.zero;
        storeRoot.transform.ZKlocalScaleTo(Vector3.one, 0.3f).start();


        // Begins turned 179 degrees and unwinds to zero alongside the 0.3s grow.
        storeRoot.transform.localRotation = Quaternion.Euler(0, 0, 179f);
        storeRoot.transform.ZKlocalEulersTo(Vector3.zero, 0.6f).setAnimationCurve(easeInCurve).start();
        // The completion of this 0.6s spin of the hint button is what marks the store closable.
        hintButton.ZKlocalEulersTo(new Vector3(0, 0, 180f), 0.6f).setEaseType(EaseType.ElasticOut).setCompletionHandler(OnFinishOpening).start();

        bool showFreeVideoButton = true;
        // Rating is offered only when the config gives a positive hint count for rating, the build
        // is not a clean build, and the app has been installed more than one day. It is also
        // offered only if the player has not seen it before.
        bool appOldEnoughForRating = GameConfig.instance.GetRateForHintsReplays() > 0 && !GameConfig.instance.IsCleanBuild() && Player.instance.DaysInstalled() > 1;
        if (appOldEnoughForRating && Player.instance.SeenRateForHint() == false)
        {
            rateStarsRoot.SetActive(true);
            mRatingIsOn = true;
            showFreeVideoButton = false;
            mShowingRate5StarsPrompt = true;
            watchVideoButtonText.gameObject.SetActive(false);

            string hintText = "+1 Hint";
            if (GameConfig.instance.GetRateForHintsReplays() > 1)
            {
                // Pluralised when the reward is above one, e.g. 3 gives "+3 Hints".
                hintText = "+" + GameConfig.instance.GetRateForHintsReplays() + " Hints";
            }

            watchVideoOverlay.gameObject.SetActive(false);
            watchVideoText.text = hintText + " <#bebebe>| <#77CA15>Rate 5 Stars";
            
        }


        // Rating and video share the same button and label; this branch switches them to the video
        // wording.
        if (showFreeVideoButton)
        {
            rateStarsRoot.SetActive(false);
            mShowingRate5StarsPrompt = false;
            watchVideoButtonText.gameObject.SetActive(true);
            watchVideoButtonText.text = "Free";
            watchVideoText.text = "+" + GameConfig.instance.GetHintsGivenForRewardVideo() + " Hint <#bebebe>| <#77CA15>Watch a video";
        }

        // A video cap of zero hides the whole free-video area, whichever offer was chosen.
        if (GameConfig.instance.VideoCapPerHour() == 0)
        {
            freeVideoRoot.SetActive(false);
        }
    }

    void OnFinishOpening(ITween<Vector3> tween)
    {
        mClosable = true;
    }

    void OnCloseHintStore()
    {
        // Ignored while the store is still opening, so the rating offer stays in force.
        if (mClosable)
        {
            // Clearing the prompt flag here means a later app resume no longer grants the rating
            // reward.
            mShowingRate5StarsPrompt = false;
            mClosable = false;

            storeRoot.transform.ZKlocalPositionTo(new Vector3(hintButton.transform.position.x, hintButton.transform.position.y, gameObject.transform.position.z), 0.3f).start();
            storeRoot.transform.ZKlocalScaleTo(Vector3.zero, 0.3f).start();

            // Closing shrinks the panel, turns it back to 179 degrees and moves it toward the
            // button over 0.3s; the rotation tween's completion hides the object.
            storeRoot.transform.ZKlocalRotationTo(Quaternion.Euler(0, 0, 179f), 0.3f).setCompletionHandler(OnFinishClosing).start();
            hintButton.ZKlocalEulersTo(new Vector3(0, 0, 0), 0.6f).setEaseType(EaseType.ElasticOut).start();
        }
    }

    void OnFinishClosing(ITween<Quaternion> tween)
    {
        gameObject.SetActive(false);
    }

    void OnFreeHintWatchVideo()
    {
        // For the rating offer this only opens the store page. The hints come from
        // OnApplicationPause when the app resumes.
        if (mShowingRate5StarsPrompt)
        {
            Application.OpenURL("market://details?id=com.example.logopainter");
        }
        else
        {
            // Blocks repeat taps for 10 seconds. Update turns the collider back on, or it comes
            // back sooner when the video is shown or none is available.
            watchVideoButtonCollider.enabled = false;
            mReactivateWatchButton = 10;
            
            mWaitingOnRewardedVideo = true;

            // The "Hint" placement name is passed with the request; the flag set above is what
            // makes this store react to the answers.
            MessageKit<string>.post(Events.AdEvents.ShowRewardedVideo, "Hint");
        }
    }

    void OnRewardedVideoShown()
    {
        // Ignores video results this store did not ask for.
        if (mWaitingOnRewardedVideo)
        {
            watchVideoButtonCollider.enabled = true;
            // Only closes if the opening tween has finished, because OnCloseHintStore checks
            // mClosable.
            OnCloseHintStore();
            mWaitingOnRewardedVideo = false;
            GenericPopUp.GenericPopUpSettings settings = new GenericPopUp.GenericPopUpSettings();
            settings.title = "Free Hints";

            string hint = GameConfig.instance.GetHintsGivenForRewardVideo() == 1 ? " Hint!" : " Hints!";

            settings.message = "Received " + GameConfig.instance.GetHintsGivenForRewardVideo() + hint;
            // Pressing OK on the pop-up posts the Hint button event through OnClickOk.
            settings.buttonClick = OnClickOk;
            MessageKit<GenericPopUp.GenericPopUpSettings>.post(Events.UIEvents.ShowGenericPopUp, settings);
        }
    }

    void OnNoRewardVideoAvailable()
    {
        if (mWaitingOnRewardedVideo)
        {
            watchVideoButtonCollider.enabled = true;
            mWaitingOnRewardedVideo = false;
        }
    }

    void OnRewardVideoReady()
    {
        watchVideoOverlay.gameObject.SetActive(false);
    }

    void OnRewardVideoNotReady()
    {
        watchVideoOverlay.gameObject.SetActive(true);
    }

    void OnReceivedGameConfig()
    {
        freeHintVideoText.text = "+" + GameConfig.instance.GetHintsGivenForRewardVideo() + " Hint <#bebebe>| <#77CA15>Watch a video";
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Fires on resume. The flag is set as soon as the store opens with the prompt, so any
        // resume while it is still set grants the reward, whether or not the button was pressed.
        if (pauseStatus == false && mShowingRate5StarsPrompt)
        {
            mRatingIsOn = false;
            mShowingRate5StarsPrompt = false;
            // Marked seen so OnShowHintStore never offers the rating again.
            Player.instance.SetRateForHintSeen();
            OnCloseHintStore();

            // Grants the configured rating reward; the pop-up below only reports it.
            Player.instance.GiveHints(GameConfig.instance.GetRateForHintsReplays());
            GenericPopUp.GenericPopUpSettings settings = new GenericPopUp.GenericPopUpSettings();
            settings.title = "Free Hints";

            string hint = GameConfig.instance.GetRateForHintsReplays() == 1 ? " Hint!" : " Hints!";

            settings.message = "Received " + GameConfig.instance.GetRateForHintsReplays() + hint;
            settings.buttonClick = OnClickOk;
            MessageKit<GenericPopUp.GenericPopUpSettings>.post(Events.UIEvents.ShowGenericPopUp, settings);
        }
    }

    void OnRewardPlayerWithItem()
    {
        // PreRewardPlayerWithItem must arrive before RewardedVideoShown. OnRewardedVideoShown clears this flag, and after
        // that no hints would be given.
        if (mWaitingOnRewardedVideo)
        {
            Player.instance.GiveHints(GameConfig.instance.GetHintsGivenForRewardVideo());
        }
    }

    void OnClickOk()
    {
        // Posts the Hint button event, the same one button presses send.
        MessageKit.post((int)Events.ButtonEvents.Hint);
    }
}
