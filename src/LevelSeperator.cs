/*
 * Runs the banner between level sections: it shows lock state, star progress and a colouring-mode
 * hint, and animates the unlock. SetLocked sets the static look, while Unlock starts delayed
 * tweens whose completion calls OnFinishUnlocking to hide the lock and post IAP messages.
 * OnFinishUnlocking reads mIsColouringLocked from the last SetLocked call, so SetLocked must run
 * first for the hint to match.
 */
using UnityEngine;
using Prime31.ZestKit;

public class LevelSeperator : MonoBehaviour
{
	public GameObject lockedRoot;
	public TMPro.TextMeshPro levelText;
	public TMPro.TextMeshPro subHeaderText;
	public TMPro.TextMeshPro subSubHeaderText;
	
	public GameObject redLineOne;
	public GameObject redLineTwo;
	public GameObject starsRoot;
	public GameObject starsLeftTextRoot;
	public GameObject starsRequiredText;

	public TMPro.TextMeshPro subHeaderColouringUnlockText;

	private bool mIsLocked;
	private bool mIsColouringLocked;
	private int mLevelSectionIndex = -1;

	void Awake()
	{
		GameUtils.Assert( lockedRoot, "assert failed" );
		GameUtils.Assert( levelText, "assert failed" );
		GameUtils.Assert( subHeaderText, "assert failed" );
		GameUtils.Assert( subSubHeaderText, "assert failed" );

		GameUtils.Assert( redLineOne, "assert failed" );
		GameUtils.Assert( redLineTwo, "assert failed" );
		GameUtils.Assert( starsRoot, "assert failed" );
		GameUtils.Assert( starsLeftTextRoot, "assert failed" );
		GameUtils.Assert( starsRequiredText, "assert failed" );
		GameUtils.Assert( subHeaderColouringUnlockText, "assert failed" );
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	void OnDestroy()
	{

	}

	public void SetText(int levelPack, int playerStars, int starsRequired)
	{
		levelText.text = "Level " + levelPack;
		subHeaderText.text = playerStars.ToString() + " / " + starsRequired.ToString();

		// For example, levelPack 2 with 7 of 12 stars gives "Level 2", "7 / 12" and "5 STARS LEFT
		// TO UNLOCK LEVEL 2".
		subSubHeaderText.text = (starsRequired - playerStars).ToString()+ " STARS LEFT TO UNLOCK LEVEL " + levelPack;
	}

	public void SetLocked(bool locked, bool colourModeLocked)
	{
		mIsLocked = locked;
		mIsColouringLocked = colourModeLocked;

		lockedRoot.SetActive(locked);

		// The hint shows only when the section is unlocked, colouring mode is enabled and
		// colouring is still locked; every other case hides it.
		if( !locked )
		{
			if( GameConfig.instance.ColouringModeEnabled() )
			{
				subHeaderColouringUnlockText.text = Player.instance.IsPlayerInUSA() ?
								"Win all stars to unlock coloring in mode" :
								"Win all stars to unlock colouring in mode";

				subHeaderColouringUnlockText.gameObject.SetActive(colourModeLocked);
			}
			else
			{				
				subHeaderColouringUnlockText.gameObject.SetActive(false);
			}
		}
		else
		{
			subHeaderColouringUnlockText.gameObject.SetActive(false);
		}
	}

	public void Unlock(int levelSectionIndex)
	{
		mIsLocked = false; // optimistically set this to false, because this catches the shortcut unlock

		// Only this tween has the completion handler, so OnFinishUnlocking runs once, about two
		// seconds after the call (1s delay plus 1s tween). The lines slide apart to x = -20 and x
		// = 20 and keep their y.
		redLineOne.transform.ZKlocalPositionTo( new Vector3(-20, redLineOne.transform.localPosition.y, 0), 1f).setDelay(1).setCompletionHandler( OnFinishUnlocking ).start();
		redLineTwo.transform.ZKlocalPositionTo( new Vector3(20, redLineTwo.transform.localPosition.y, 0), 1f).setDelay(1).start();
		starsRoot.transform.ZKlocalScaleTo(new Vector3(0,0,0), 1f ).setDelay(1f).start();
		starsLeftTextRoot.transform.ZKlocalScaleTo(new Vector3(0,0,0), 1f ).setDelay(1f).start();
		starsRequiredText.transform.ZKlocalScaleTo(Vector3.zero , 1f ).setDelay(1f).start();
		// setIsRelative adds 360 degrees to the current rotation, so the text spins once while it
		// shrinks.
		starsRequiredText.transform.ZKlocalEulersTo(new Vector3(0,0,360), 1f ).setIsRelative().setDelay(1f).start();

		// This is set after the tweens start, but the handler reads it only after the delay, so it
		// is already set.
		mLevelSectionIndex = levelSectionIndex;		
	}

	public void ColourModeUnlock()
	{
		// This only fades the text to transparent after one second; the object stays active.
		PropertyTweens.colorPropertyTo( subHeaderColouringUnlockText, "color", Color.clear, 0.5f ).setDelay(1f).start();
	}

	void OnFinishUnlocking( ITween<Vector3> tween )
	{
		lockedRoot.SetActive(false);

		if( GameConfig.instance.ColouringModeEnabled() && mIsColouringLocked )
		{
			subHeaderColouringUnlockText.text = Player.instance.IsPlayerInUSA() ?
								"Win all stars to unlock coloring in mode" :
								"Win all stars to unlock colouring in mode";
			
			subHeaderColouringUnlockText.gameObject.SetActive(true);
		}

		MessageKit.post(Events.IAPEvent.ShowNextLevelCheckIAP);

		// ColourModePackAvailable is posted only for section index 1 and only outside the Amazon
		// build.
		if( mLevelSectionIndex == 1 && !GameConfig.instance.AMAZON_BUILD )
		{
			MessageKit.post(Events.IAPEvent.ColourModePackAvailable);
		}
	}
}
