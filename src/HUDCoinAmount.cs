/*
 * Displays the player's coin count and animates it toward each new amount posted through
 * RefreshCoinAmount, with Update stepping it every frame. RefreshCoinAmountInstantly jumps
 * straight to the amount.
 */
using UnityEngine;

public class HUDCoinAmount : MonoBehaviour 
{
    public TMPro.TextMeshPro coinText;
    private int mTargetCoins = 0;
    private int mCoinsAmount = 0;
    /// <summary>
    /// SmoothDamp's velocity state, carried between frames so the count eases in and out instead of
    /// moving at a fixed rate.
    /// </summary>
    private float mCoinAnimationVelocity = 0f;

    void Awake()
    {
        MessageKit<int>.addObserver(Events.UIEvents.RefreshCoinAmount, OnRefreshCoinAmount);
        MessageKit<int>.addObserver(Events.UIEvents.RefreshCoinAmountInstantly, OnRefreshCoinAmountInstantly);
    }

	void Start () 
    {

	}
	

	void Update () 
    {
	    if(mCoinsAmount != mTargetCoins)
        {
            // Rounding toward the target means the count always moves at least 1 per frame. Example:
            // at 99 aiming for 100, the damped 99.3 becomes 100; at 101 aiming for 100, 100.7 becomes 100.
            float damped = Mathf.SmoothDamp(mCoinsAmount, mTargetCoins, ref mCoinAnimationVelocity, 1f);
            mCoinsAmount = mTargetCoins > mCoinsAmount ? Mathf.CeilToInt(damped) : Mathf.FloorToInt(damped);
            coinText.text = mCoinsAmount.ToString();
        }
	}

    void OnDestroy()
    {
        MessageKit<int>.removeObserver(Events.UIEvents.RefreshCoinAmount, OnRefreshCoinAmount);
        MessageKit<int>.removeObserver(Events.UIEvents.RefreshCoinAmountInstantly, OnRefreshCoinAmountInstantly);
    }

    void OnRefreshCoinAmount(int amount)
    {
        mTargetCoins = amount;
    }

    void OnRefreshCoinAmountInstantly(int amount)
    {
        mTargetCoins = amount;
        // Setting the shown count equal to the target stops Update from animating until a new
        // target arrives.
        mCoinsAmount = amount;
        coinText.text = mCoinsAmount.ToString();
    }

}
