using UnityEngine;

/// <summary>
/// Keeps the level last posted with GameEvents.CacheCurrentLevelData, the one being played or
/// about to be.
/// </summary>
public class CurrentLevelDataHolder : MonoBehaviour
{
	public static CurrentLevelDataHolder instance { get; private set; }

	LevelData mCurrentLevelData;

	void Awake()
	{
		instance = this;
		MessageKit<LevelData>.addObserver(Events.GameEvents.CacheCurrentLevelData, OnCacheCurrentLevelData);
	}

	void OnDestroy()
	{
		MessageKit<LevelData>.removeObserver(Events.GameEvents.CacheCurrentLevelData, OnCacheCurrentLevelData);
	}

	void OnCacheCurrentLevelData(LevelData data)
	{
		mCurrentLevelData = data;
	}

	/// <summary>
	/// Null until a level has been cached.
	/// </summary>
	public LevelData GetCurrentLevelData()
	{
		return mCurrentLevelData;
	}
}
