/*
 * Schedules local Android reminder notifications when the app is paused and cancels them when it
 * resumes. On pause it clears notification ids 0 to 3 and then schedules up to four new ones: a
 * level reminder, a weekend follow-up, a free video alert and a free replay alert. Which ones it
 * schedules depends on the current level, the game config, the ad manager and the player's replay
 * count. The two timing helpers return millisecond delays from now, and these become the
 * notification delays. Start subscribes to three MessageKit events and OnDestroy removes the same
 * three.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Area730.Notifications;
using Area730;

public class PushNotificationHandler : MonoBehaviour
{
	private string mUserID = string.Empty;

	void Start()
	{
		MessageKit.addObserver(Events.GameEvents.NewGame,OnNewGame);
		MessageKit.addObserver(Events.OnlineEvent.RegisterForPush,OnRegisterForPush);
		MessageKit.addObserver(Events.OnlineEvent.GetDeviceToken,OnGetDeviceToken);
	}

	void OnDestroy()
	{
		MessageKit.removeObserver(Events.GameEvents.NewGame,OnNewGame);

		MessageKit.removeObserver(Events.OnlineEvent.RegisterForPush,OnRegisterForPush);
		MessageKit.removeObserver(Events.OnlineEvent.GetDeviceToken,OnGetDeviceToken);
	}

	private static void  HandleNotification(string message, Dictionary<string,object> additionalData, bool isActive){

	}

	void IdsAvailable(string userID, string pushToken) {
		print("UserID:" + userID);
		print("pushToken:" + pushToken);
		// A null or empty token is never posted, so UpdateDeviceToken only ever carries a real
		// token.
		if(pushToken != null && pushToken != String.Empty) {
			MessageKit<string>.post(Events.OnlineEvent.UpdateDeviceToken, pushToken);
		}
	}

	void OnGetDeviceToken(){
	}

	void OnApplicationPause(bool pauseStatus){
		if(pauseStatus){
			Debug.Log("application paused");
			// The builders below use these same ids: 0 for the level reminder, 1 for the weekend
			// one, 2 for free video and 3 for free replay. Clearing them first means a
			// notification whose condition no longer holds is not left pending from an earlier
			// pause.
			AndroidNotifications.cancelNotification(0);
			AndroidNotifications.cancelNotification(1);
			AndroidNotifications.cancelNotification(2);
			AndroidNotifications.cancelNotification(3);
			// With no current level, only the level and weekend notifications are skipped; the
			// free video and free replay checks below still run.
			LevelData levelData= CurrentLevelDataHolder.instance.GetCurrentLevelData();
			if(levelData!=null){
				// True only when the config allows it and the local day is Friday or Saturday, so
				// the extra notification lands on Saturday or Sunday morning.
				bool sendWeekendNotification = (GameConfig.instance.SendWeekendPush() && (((DateTime.Now.DayOfWeek == DayOfWeek.Friday)||(DateTime.Now.DayOfWeek == DayOfWeek.Saturday))));
			string title ="Color in "+levelData.levelname+" now!";
				double timeUntilNotification = MillisecondsUntilRandomTimeBetween11amand8pm();  
				double timeUntilNotificationNextDay = MillisecondsUntilRandomTimeBetween9and11amNextDay();
				// The target rolls to tomorrow when it is too close. Example: at 19:00 with a
				// target of 18:30 and 2 required hours, 19 >= 16, so the target moves to the next
				// day and the title changes.
				if(DateTime.Now.AddMilliseconds(timeUntilNotification).DayOfWeek!=DateTime.Now.DayOfWeek){
					title = "Get a free replay now!";
				}
 

				NotificationBuilder builder = new NotificationBuilder(0, "Colorin", title);
				// The double delay is converted to a long for setDelay, with the same styling as
				// the other three builders.
				builder.setTicker(title).setDefaults(3).setAlertOnlyOnce(true).setDelay(System.Convert.ToInt64(timeUntilNotification)).setRepeating(false).setAutoCancel(true).setLargeIcon("icon_512").setColor("#DDDDDD");

				AndroidNotifications.scheduleNotification(builder.build());  
				
				if(sendWeekendNotification){
					// Reuses the level reminder's title, including the replay wording if the main
					// target rolled to tomorrow.
					NotificationBuilder builderWeekend = new NotificationBuilder(1, "Colorin", title);
					builderWeekend.setTicker(title).setDefaults(3).setAlertOnlyOnce(true).setDelay(System.Convert.ToInt64(timeUntilNotificationNextDay)).setRepeating(false).setAutoCancel(true).setLargeIcon("icon_512").setColor("#DDDDDD");
					AndroidNotifications.scheduleNotification(builderWeekend.build());  
				}

				Debug.Log("scheduling notification to show at "+DateTime.Now.AddMilliseconds(timeUntilNotification)+" "+title);

				if(sendWeekendNotification){
					Debug.Log("scheduling weekend notification to show at "+DateTime.Now.AddMilliseconds(timeUntilNotificationNextDay));
				}
			}
			bool shouldSendFreeVideoNotification = GameConfig.instance.SendPushForHourlyFreeVideos() && !AdManager.instance.ReachedVideoCapPerDay();
			double timeUntilFreeVidNotification = AdManager.instance.GetMillisecondsUntilHrVideoWatchExpiry();
			// A zero or negative time until expiry skips the notification, as does hitting the
			// daily video cap.
			if(shouldSendFreeVideoNotification && timeUntilFreeVidNotification > 0){
				NotificationBuilder freeVidBuilder = new NotificationBuilder(2,"Colorin","Free Hint or Replay Video Available!");
				freeVidBuilder.setTicker("Free Hint or Replay Video Available!").setDefaults(3).setAlertOnlyOnce(true).setDelay(System.Convert.ToInt64(timeUntilFreeVidNotification)).setRepeating(false).setAutoCancel(true).setLargeIcon("icon_512").setColor("#DDDDDD");
				AndroidNotifications.scheduleNotification(freeVidBuilder.build());
				Debug.Log("scheduling free video notification to show at "+DateTime.Now.AddMilliseconds(timeUntilFreeVidNotification));
			}
			if(GameConfig.instance.GetFreeReplaysPerRefresh() > 0 && Player.instance.ReplaysOwned() == 0){
				// The text is singular only for exactly one: 1 gives "Collect 1 Free Replay!" and
				// 3 gives "Collect 3 Free Replays!".
				string replayPlural = (GameConfig.instance.GetFreeReplaysPerRefresh()==1)?"Replay!":"Replays!";
				string freeReplayText ="Collect "+GameConfig.instance.GetFreeReplaysPerRefresh() + " Free "+ replayPlural;
				NotificationBuilder freeReplayBuilder = new NotificationBuilder(3,"Colorin",freeReplayText);
				freeReplayBuilder.setTicker(freeReplayText).setDefaults(3).setAlertOnlyOnce(true).setDelay(System.Convert.ToInt64(Player.instance.GetMillisecondsUntilFreeReplayRefreshExpiry())).setRepeating(false).setAutoCancel(true).setLargeIcon("icon_512").setColor("#DDDDDD");
				AndroidNotifications.scheduleNotification(freeReplayBuilder.build());
				Debug.Log("scheduling FreeReplay notification to show at "+DateTime.Now.AddMilliseconds(Player.instance.GetMillisecondsUntilFreeReplayRefreshExpiry()));
			}
		}else{
			// On resume all four are cancelled, so none fire while the game is in the foreground.
			AndroidNotifications.cancelNotification(0);
			AndroidNotifications.cancelNotification(1);
			AndroidNotifications.cancelNotification(2);
			AndroidNotifications.cancelNotification(3);
		}
	}

	public double MillisecondsUntilRandomTimeBetween11amand8pm(){
		DateTime startTime = DateTime.Now;
		// Gives 11 to 20 as fractional hours. The hour is floored and the fraction turned into
		// minutes, so 17.4 becomes 17:24.
		float randomTimeBetweenTime = UnityEngine.Random.Range(0f, 9f) + 11f; // between 11am and 8pm

		int hour = Mathf.FloorToInt(randomTimeBetweenTime); // int of initial hour value (ie 17 from 17.4)
		int min = Mathf.FloorToInt((randomTimeBetweenTime - hour) * 60f); // int of minutes non-rounded to a whole number
		DateTime endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, min, 0);
		// Compares whole hours only. Example: at 14:50 with a target of 17:24 and 3 required
		// hours, 14 >= 14, so the target moves to tomorrow.
		if(DateTime.Now.Hour >= endTime.Hour - GameConfig.instance.GetPushNotificationNonActivityRequiredHours()){
			endTime=endTime.AddDays(1);
		}
		return (endTime - startTime).TotalMilliseconds;
	}


	public double MillisecondsUntilRandomTimeBetween9and11amNextDay(){
		DateTime startTime = DateTime.Now;
		// Gives 9 to 11 as fractional hours. The day is always advanced, so a roll of 10.5 at
		// Friday 22:00 gives Saturday 10:30, which is 45,000,000 ms ahead.
		float randomTimeBetweenTime = UnityEngine.Random.Range(0f, 2f) + 9f; // between 9 and 11am

		int hour = Mathf.FloorToInt(randomTimeBetweenTime); // int of initial hour value (ie 17 from 17.4)
		int min = Mathf.FloorToInt((randomTimeBetweenTime - hour) * 60f); // int of minutes non-rounded to a whole number
		DateTime endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, min, 0);
		endTime=endTime.AddDays(1);
		return (endTime - startTime).TotalMilliseconds;
	}
	void OnNewGame(){
	}

	void OnRegisterForPush(){
	}

}
