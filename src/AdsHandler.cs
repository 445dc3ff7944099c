using UnityEngine;

/// <summary>
/// An ad network front that AdManager polls for a ready rewarded video.
/// </summary>
public abstract class AdsHandler : MonoBehaviour
{
	public abstract bool IsVideoReady();
}
