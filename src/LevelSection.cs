using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the buttons and paths of one level pack and relays lock and unlock state to its banner;
/// unlock animations are deferred until the main menu UI is enabled.
/// </summary>
public class LevelSection : MonoBehaviour 
{
	public List<LevelButton> levelButtons;
	public List<LevelPath> levelPaths;
	private LevelSeperator mLevelSeperator;
	private int mLevelSectionNum = -1;
	private bool mJustUnlocked;
	private bool mJustUnlockedColouring;
	private bool mIsLocked;
	private bool mIsColouringLocked;

	// Shortcut bool to deal with unlock of colour mode 
	private bool mShortcutUnlockColour = false;
	// Use this for initialization
	void Awake() 
	{
		// Subscribed in Awake and removed in OnDestroy so a destroyed section never receives the
		// message.
		MessageKit<bool>.addObserver(Events.UIEvents.EnableMainMenuUI, OnEnableMainMenuUI);
	}
		
	void Start ()
	{
	}

	
	void OnDestroy()
	{
		MessageKit<bool>.removeObserver(Events.UIEvents.EnableMainMenuUI, OnEnableMainMenuUI);
	}

	/// <summary>
	/// Only runs the deferred animations when the menu is being shown; a disable message leaves the
	/// pending flags set for the next enable.
	/// </summary>
	void OnEnableMainMenuUI(bool enable)
	{
		if( enable )
		{
			if( mJustUnlocked )
			{
				// Cleared before animating so a second enable message does not replay the unlock.
				mJustUnlocked = false;
				
				// offset the clouds a bit so they aren't on teh banner
				Vector3 offset = new Vector3( 0, -transform.localPosition.y + 8, 0 );
				
				MessageKit<Vector3>.post(Events.UIEvents.ShiftClouds, offset);
				
				if( mLevelSeperator != null ) 
				{
					mLevelSeperator.Unlock(mLevelSectionNum);
				}
			}

			// Checked after the level unlock, so if both flags are set one enable plays both
			// animations and the later cloud shift is the one posted.
			if( mJustUnlockedColouring )
			{
				mJustUnlockedColouring = false;
				
				// offset the clouds a bit so they aren't on teh banner
				Vector3 offset = new Vector3( 0, -transform.localPosition.y + 4, 0 );
				
				MessageKit<Vector3>.post(Events.UIEvents.ShiftClouds, offset);
				
				if( mLevelSeperator != null ) 
				{
					mLevelSeperator.ColourModeUnlock();
				}

				UnlockButtons();
			}
		}
	}

	/// <summary>
	/// The banner is optional; state is kept here even when no separator has been assigned.
	/// </summary>
	public void SetLocked(bool locked, bool colourModeLocked)
	{
		mIsLocked = locked;
		mIsColouringLocked = colourModeLocked;

		if( mLevelSeperator != null ) 
		{
			mLevelSeperator.SetLocked(locked, colourModeLocked);
		}
	}

	/// <summary>
	/// Records the section number that the banner's unlock animation will receive later.
	/// </summary>
	public void SetJustUnlocked(int levelSection)
	{
		mJustUnlocked = true;
		mIsLocked = false; // optimistically set this to false, because this catches the shortcut unlock
		mLevelSectionNum = levelSection;
	}

	public void SetJustUnlockedColouring()
	{
		mIsColouringLocked = false; // optimistically set this to false, because this catches the shortcut unlock
		mJustUnlockedColouring = true;
	}

	public bool IsLocked()
	{
		return mIsLocked;
	}

	public bool IsColouringModeLocked()
	{
		return mIsColouringLocked;
	}

	public void SetSeperator(LevelSeperator sep )
	{
		mLevelSeperator = sep;
	}

	/// <summary>
	/// Fetches the child colliders on every call, so colliders added later are included.
	/// </summary>
	public void EnableColliders(bool enable)
	{
		BoxCollider2D[] collider = GetComponentsInChildren<BoxCollider2D>(true);
		
		for( int i = 0; i < collider.Length; ++i )
		{
			collider[i].enabled = enable;
		}
	}
	
	/// <summary>
	/// No bounds check; an index outside the inspector list throws.
	/// </summary>
	public LevelButton GetLevelButton( int index )
	{
		return levelButtons[index];
	}

	public LevelPath GetLevelPath( int index )
	{
		return levelPaths[index];
	}

	public void DisableLevels()
	{
		for( int i = 0; i < levelButtons.Count; ++i )
		{
			levelButtons[i].SetAvailable(false);
		}
	}

	/// <summary>
	/// Inactive buttons are skipped so only shown levels play the colouring animation.
	/// </summary>
	void UnlockButtons()
	{
		for( int i = 0; i < levelButtons.Count; ++i )
		{			
			if( levelButtons[i].gameObject.activeSelf )
			{
				levelButtons[i].UnlockColouringModeAnimation();
			}
		}
	}

	/// <summary>
	/// Same animation as a real unlock but changes none of the lock flags.
	/// </summary>
	public void FakeUnlock()
	{
		// offset the clouds a bit so they aren't on teh banner
		Vector3 offset = new Vector3( 0, -transform.localPosition.y + 8, 0 );
		
		MessageKit<Vector3>.post(Events.UIEvents.ShiftClouds, offset);
		
		if( mLevelSeperator != null ) 
		{
			mLevelSeperator.Unlock(1); // fake unlock the second one, since theres only one real level pack
		}
	}

	public void FakeColorUnlock()
	{
		// offset the clouds a bit so they aren't on teh banner
		Vector3 offset = new Vector3( 0, -transform.localPosition.y + 4, 0 );
		
		MessageKit<Vector3>.post(Events.UIEvents.ShiftClouds, offset);
		
		if( mLevelSeperator != null ) 
		{
			mLevelSeperator.ColourModeUnlock();
		}
		
		UnlockButtons();
	}
}
