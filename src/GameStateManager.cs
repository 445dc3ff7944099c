/*
 * Runs the game's top-level flow as a StateKit state machine, which starts in the splash state,
 * knows three more states and is advanced once per frame from Update. LoadFirstLevelState requests
 * the first level, waits for the LoadLevel message, then switches to MainGameState after half a
 * second.
 */
using UnityEngine;
using Prime31.StateKit;

public class GameStateMachine 
{
}

public class GameStateManager : MonoBehaviour
{
	SKStateMachine<GameStateMachine> mGameStateMachine;
	
	void Start()
	{
		// hide splash
        SplashScreen.Hide();

		mGameStateMachine = new SKStateMachine<GameStateMachine>( new GameStateMachine(), new SplashScreenState() );
		mGameStateMachine.addState(new MainGameState());
		mGameStateMachine.addState(new MainMenuState());
		mGameStateMachine.addState(new LoadFirstLevelState());
		
		mGameStateMachine.onStateChanged += () =>
		{
			Debug.Log("state changed: " + mGameStateMachine.currentState);
		};
	}
	
	void OnDestroy()
	{
	}

	void Update()
	{
		// mGameStateMachine stays null until Start builds it.
		if (mGameStateMachine != null)
			mGameStateMachine.update(Time.deltaTime);
	}
	

}

public class LoadFirstLevelState:SKState<GameStateMachine>
{
	bool mGotoMainGameState 	= false;
	bool mLoadingFirstLevel 	= false;
	float mWaitASec 			= 0.0f;
	public override void begin ()
	{
		MessageKit<LevelData>.addObserver(Events.GameEvents.LoadLevel, OnLoadLevel);
	}

	/// <summary>
	/// The first update posts LoadFirstLevel once; the half-second countdown starts only after
	/// OnLoadLevel fires.
	/// </summary>
	public override void update (float deltaTime)
	{
		if (!mLoadingFirstLevel) 
		{
			mLoadingFirstLevel = true;
			MessageKit.post(Events.GameEvents.LoadFirstLevel);
		}
		
		// time between loading and entering game
		if (mGotoMainGameState)
		{
			if (mWaitASec > 0.0f)
			{
				mWaitASec -= Time.deltaTime;
			} else {
				mGotoMainGameState = false;
				_machine.changeState<MainGameState>();
			}
		}
	}

	public override void end ()
	{
		// Unsubscribes so a later LoadLevel does not trigger this state after it has been left.
		MessageKit<LevelData>.removeObserver(Events.GameEvents.LoadLevel, OnLoadLevel);
	}

	void OnLoadLevel(LevelData data)
	{
		// stageIndex is zero-based, so index 0 is logged as level 1.
		AnalyticsHandler.instance.LogEvent("General", "Play Level", "Number", data.stageIndex + 1);
		
		mGotoMainGameState = true;
		mWaitASec = 0.5f;
		
	}
}
