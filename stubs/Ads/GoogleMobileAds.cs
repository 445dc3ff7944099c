// Stand-in for the Google Mobile Ads (AdMob) SDK (not the real network): a request loads, or fails by a setting; events arrive at the end of the next frame.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class InterstitialAd
	{
		/// <summary>Setting: every LoadAd fails (AdFailedToLoad with a message).</summary>
		public static bool requestsFail = false;
		string mAdUnitId;
		bool mLoaded;

		public event EventHandler<EventArgs> AdLoaded, AdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public InterstitialAd(string adUnitId)
		{
			mAdUnitId = adUnitId;
		}

		public bool IsLoaded() { return mLoaded; }

		public void LoadAd(AdRequest request)
		{
			AdDispatch.Later(() =>
			{
				if (requestsFail)
				{
					AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill for " + mAdUnitId });
					return;
				}
				mLoaded = true;
				AdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public void Show()
		{
			if (!mLoaded) return;
			mLoaded = false;
			AdDispatch.Later(() => AdClosed?.Invoke(this, EventArgs.Empty));
		}
	}
}
