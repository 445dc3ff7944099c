/*
 * Shows how many hints the player has on the hint button and spins the button when a hint is used.
 * Both happen in reaction to MessageKit events registered in Awake and removed in OnDestroy.
 */
using UnityEngine;
using Prime31.ZestKit;

public class HintButton : MonoBehaviour 
{
    public TMPro.TextMeshPro amountText;
    public tk2dSprite emptyAmountGraphic;


    void Awake()
    {
        GameUtils.Assert(amountText, "assert failed");
        GameUtils.Assert(emptyAmountGraphic, "assert failed");

        MessageKit<int>.addObserver(Events.UIEvents.RefreshHintAmount, OnRefreshHintAmount);
        MessageKit.addObserver(Events.GameEvents.UseUpHint, OnHint);
    }

    void OnDestroy()
    {
        MessageKit<int>.removeObserver(Events.UIEvents.RefreshHintAmount, OnRefreshHintAmount);
        MessageKit.removeObserver(Events.GameEvents.UseUpHint, OnHint);

    }

    void OnRefreshHintAmount(int amount)
    {
        // A zero count shows the empty graphic and blanks the number; any other value, negatives
        // included, is written as text.
        if(amount == 0)
        {
            emptyAmountGraphic.gameObject.SetActive(true);
            amountText.text = string.Empty;
        }
        else
        {
            emptyAmountGraphic.gameObject.SetActive(false);
            amountText.text = amount.ToString();
        }
    }

    /// <summary>
    /// Exposes local rotation as Euler angles so PropertyTweens can tween it by the name
    /// "rotation".
    /// </summary>
    public Vector3 rotation
    {
        get
        {
            return gameObject.transform.localRotation.eulerAngles;
        }
        set
        {

            gameObject.transform.localRotation = Quaternion.Euler(value);

        }
    }

    void OnHint()
    {
        // Tweens the Euler vector from its current value to z = 360. The setter applies each step,
        // so the button makes one spin and ends where it started.
        PropertyTweens.vector3PropertyTo(this,"rotation",new Vector3(0,0,360), 0.3f).setEaseType(EaseType.ElasticOut).start();
    }

}
