using UnityEngine;

/// <summary>
/// Rewarded video caps and ad flows (skeleton: no video is ever offered yet).
/// </summary>
public class AdManager : MonoBehaviour
{
	public static AdManager instance { get; private set; }

	void Awake()
	{
		instance = this;
		MessageKit<string>.addObserver(Events.AdEvents.ShowRewardedVideo, ShowRewardedVideo);
	}

	void OnDestroy()
	{
		MessageKit<string>.removeObserver(Events.AdEvents.ShowRewardedVideo, ShowRewardedVideo);
	}

	public bool FreeVideoAvailable()
	{
		return false;
	}

	public bool ReachedVideoCapPerDay()
	{
		return false;
	}

	public double GetMillisecondsUntilHrVideoWatchExpiry()
	{
		return 0;
	}

	/// <summary>
	/// Time until the next free video as "mm:ss".
	/// </summary>
	public string CountDownToNextFreeVideo()
	{
		return "00:00";
	}

	public void ShowRewardedVideo(string placement)
	{
		MessageKit.post(Events.AdEvents.NoRewardVideoAvailable);
	}
}
