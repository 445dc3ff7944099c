/*
 * Greys a sprite while it is pressed and puts back its earlier colour on release. It uses
 * highlightSprite if one is assigned, else the first tk2dBaseSprite in its children.
 */
using UnityEngine;
using Prime31.ZestKit;

public class HighlightOnDown : MonoBehaviour
{
    public tk2dBaseSprite highlightSprite;
    tk2dBaseSprite mCurrentSprite;
    Color mOriginalColor;
    

    void Start()
    {
        if (highlightSprite == null)
        {
            mCurrentSprite = GetComponentInChildren<tk2dBaseSprite>();
        }
        else
        {
            mCurrentSprite = highlightSprite;
        }

        mOriginalColor = mCurrentSprite.color;
    }


    void OnDown()
    {
        ZestKit.instance.stopAllTweensWithTarget(mCurrentSprite, false);
        // Read again after stopping any running colour tween, so the release restores the colour
        // shown at the moment of pressing.
        mOriginalColor = mCurrentSprite.color;
        PropertyTweens.colorPropertyTo(mCurrentSprite, "color", Color.gray, 0.1f).start();
    }

    void OnRelease()
    {
        ZestKit.instance.stopAllTweensWithTarget(mCurrentSprite, false);

        // Restored at once without a tween, which also cuts short a grey fade still running.
        mCurrentSprite.color = mOriginalColor;
    }

  

}
