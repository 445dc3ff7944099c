/*
 * A level-select button that shows a level's thumbnail, its filled stars, a cover when unavailable
 * and an optional colouring padlock. The owner calls SetLevelData before SetImage or
 * SetStarsAndImage, because the thumbnail path comes from the stored level data. A click on an
 * available button posts the transition and level-load messages carrying that data. The
 * FakeColoringMode cheat message plays an animation that fades the stars out and, if the config
 * allows, fades the padlock in.
 */
using UnityEngine;
using Prime31.ZestKit;
using System.Collections.Generic;

public class LevelButton : MonoBehaviour 
{
    public Renderer logoRenderer;
    public List<GameObject> stars;
    public List<GameObject> filledStars;
    public tk2dSprite disabledCover;
    public tk2dSprite backgroundSprite;
    public TMPro.TextMeshPro statusText;
    public GameObject colouringPadlock;
    public GameObject starsRoot;

    LevelData mLevelData;
    /// <summary>
    /// Set by SetAvailable; OnClick checks it and IsAvailable returns its inverse.
    /// </summary>
    bool mDisabled = false;

    /// <summary>
    /// Captured in Awake, before anything moves the sprite, so transitions can put the background
    /// back in place.
    /// </summary>
    Vector3 mBackgroundSpriteOriginalLocalPos = Vector3.zero;

    /// <summary>
    /// Track which thumbnail is loaded so SetImage only calls Resources.Load when the wanted kind
    /// changes; setting one clears the other.
    /// </summary>
    bool mCompletedTextureLoaded = false;
    bool mOutlineTextureLoaded = false;

    void Awake()
    {
        GameUtils.Assert(logoRenderer, "assert failed");
        GameUtils.Assert(disabledCover, "assert failed");
        GameUtils.Assert(backgroundSprite, "assert failed");
        GameUtils.Assert(statusText, "assert failed");
        GameUtils.Assert(colouringPadlock, "assert failed");
        GameUtils.Assert(starsRoot, "assert failed");

        // Hidden until SetPadlock or the unlock animation shows it.
        colouringPadlock.SetActive(false);
        mBackgroundSpriteOriginalLocalPos = backgroundSprite.transform.localPosition;
	}

    void Start()
    {
        statusText.gameObject.SetActive(false);

        // Registered in Start, not Awake, so a button only reacts to the cheat once its Start has
        // run.
        MessageKit.addObserver(Events.CheatEvents.FakeColoringMode, UnlockColouringModeAnimation);

    }

    public void UnlockColouringModeAnimation()
    {
        // Star i fades to clear over 0.5s after 1 + 0.5·i seconds. With three stars, the fades
        // start at 1.0, 1.5 and 2.0 seconds.
        float completedDelay = 1f;
        for (int i = 0; i < stars.Count; i++)
        {
            
            // Passing true includes sprites under inactive children, so hidden star parts fade as
            // well.
            tk2dSprite[] starSprites = stars[i].GetComponentsInChildren<tk2dSprite>(true);

            for (int a = 0; a < starSprites.Length; a++)
                PropertyTweens.colorPropertyTo(starSprites[a], "color", Color.clear, 0.5f).setDelay(completedDelay + i * 0.5f).start();
        }

        if(GameConfig.instance.ShowColouringModeIconInMenu())
        {
            tk2dSprite padlockSprite = colouringPadlock.GetComponentInChildren<tk2dSprite>();
            if (padlockSprite != null)
            {
                colouringPadlock.SetActive(true);
                // Made clear first, then faded in from 3 seconds after the call.
                padlockSprite.color = Color.clear;
                PropertyTweens.colorPropertyTo(padlockSprite, "color", ColorUtil.FillAlpha(Color.white), 0.5f).setDelay(completedDelay+2f).start();
            }
        }
    }

    void ChangeImageToBW(ITween<Quaternion> quat)
    {
        
    }

    void OnDestroy()
    {
        MessageKit.removeObserver(Events.CheatEvents.FakeColoringMode, UnlockColouringModeAnimation);

    }

    public void OnClick()
    {
        // Disabled buttons post nothing. The four posts go out in this order, with the level data
        // on both CacheCurrentLevelData and LoadLevel.
        if(!mDisabled)
        {
            MessageKit<Vector3>.post(Events.UIEvents.TransitionStoreFromPos, gameObject.transform.position);
            MessageKit<LevelButton>.post(Events.UIEvents.TransitionStoreFromButton, this);
            MessageKit<LevelData>.post(Events.GameEvents.CacheCurrentLevelData, mLevelData);
            MessageKit<LevelData>.post(Events.GameEvents.LoadLevel, mLevelData);


        }
    }

    /// <summary>
    /// Posts the same as OnClick, but without the disabled check and without TransitionStoreFromButton.
    /// </summary>
    public void LoadLevelForFirstTimeUser()
    {
        MessageKit<Vector3>.post(Events.UIEvents.TransitionStoreFromPos, gameObject.transform.position);
        MessageKit<LevelData>.post(Events.GameEvents.CacheCurrentLevelData, mLevelData);
        MessageKit<LevelData>.post(Events.GameEvents.LoadLevel, mLevelData);
    }

    public Vector3 GetBackgroundSpriteOriginalLocalPos()
    {
        return mBackgroundSpriteOriginalLocalPos;
    }

    public tk2dSprite GetBackgroundSprite()
    {
        return backgroundSprite;
    }

    public void DisableButton()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called before OnClick, SetImage or SetStarsAndImage; all of them use this data.
    /// </summary>
    public void SetLevelData(LevelData data) { mLevelData = data; }

    public void SetUnlocked(bool unlocked)
    {
    }

    public void SetStarsAndImage(int starcount, string filenameRoot, bool colouringMode)
    {
        //set stars using starcount
        for (int i = 0; i < filledStars.Count; i++)
        {
            //filled
            if (starcount >= (i + 1))
            {
                filledStars[i].SetActive(true);
            }
            else
            {
                filledStars[i].SetActive(false);
            }
        }

        // Three or more stars shows the completed thumbnail; fewer shows the outline.
        bool perfect = starcount >= 3;

        //set image
        if (GameConfig.instance.ColouringModeEnabled() && colouringMode) //if there is a colouring level, set the image to bw (or outline)
            perfect = false;

        SetImage(perfect);
    }

    public void SetImage(bool showColouredTexture)
    {
        if (showColouredTexture)
        {
            if (mCompletedTextureLoaded == false)
            {
                mCompletedTextureLoaded = true;
                mOutlineTextureLoaded = false;

                // Loads from Resources by the level's file name root. The `as` cast leaves the
                // texture null if nothing of that type is found.
                logoRenderer.material.mainTexture = Resources.Load("Logos/Thumbnail_Completed/" + mLevelData.filenameRoot) as Texture2D;
            }
           
        }
        else
        {
            if (mOutlineTextureLoaded == false)
            {
                mOutlineTextureLoaded = true;
                mCompletedTextureLoaded = false;
                
                // Same path pattern as above, under the outline folder.
                logoRenderer.material.mainTexture = Resources.Load("Logos/Thumbnail_Outline/" + mLevelData.filenameRoot) as Texture2D;
            }

        }
    }

    public void SetPadlock(bool padlock)
    {
        colouringPadlock.SetActive(padlock);

        // Showing the padlock hides the stars. Hiding it does not bring them back; starsRoot stays
        // as it was.
        if (padlock)
        {
            starsRoot.SetActive(false);
        }
    }

    public void RemoveStars()
    {
        starsRoot.SetActive(false);
    }

    public void SetAvailable(bool available)
    {
        // The cover and the stars switch together: available shows the stars and hides the cover,
        // unavailable does the opposite.
        mDisabled = !available;

        if (available)
        {
            disabledCover.gameObject.SetActive(false);
            for (int i = 0; i < stars.Count; i++)
                stars[i].SetActive(true);
        }
        else
        {
            disabledCover.gameObject.SetActive(true);
            for (int i = 0; i < stars.Count; i++)
                stars[i].SetActive(false);
        }
    }

    public bool IsAvailable() { return !mDisabled; }

    public void SetCollider(bool enable)
    {
        // Takes the first BoxCollider2D on this object or its children; with none, nothing
        // changes.
        BoxCollider2D col = GetComponentInChildren<BoxCollider2D>();
        if (col) { col.enabled = enable; }
    }
}
