// Stand-in for Area730's Android local notifications plugin (not the device's notifications): scheduled notifications are kept in a list.
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
	public class Notification
	{
		public int id;
		public string title, body, ticker, largeIcon, color;
		public int defaults;
		public bool alertOnlyOnce, repeating, autoCancel;
		/// <summary>Milliseconds from scheduling.</summary>
		public long delay;

		internal Notification Clone() { return (Notification)MemberwiseClone(); }
	}

	public class NotificationBuilder
	{
		Notification mNotification = new Notification();

		public NotificationBuilder(int id, string title, string body)
		{
			mNotification.id = id;
			mNotification.title = title;
			mNotification.body = body;
		}

		public NotificationBuilder setTicker(string ticker) { mNotification.ticker = ticker; return this; }
		public NotificationBuilder setDefaults(int defaults) { mNotification.defaults = defaults; return this; }
		public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce) { mNotification.alertOnlyOnce = alertOnlyOnce; return this; }
		public NotificationBuilder setDelay(long delayMs) { mNotification.delay = delayMs; return this; }
		public NotificationBuilder setRepeating(bool repeating) { mNotification.repeating = repeating; return this; }
		public NotificationBuilder setAutoCancel(bool autoCancel) { mNotification.autoCancel = autoCancel; return this; }
		public NotificationBuilder setLargeIcon(string icon) { mNotification.largeIcon = icon; return this; }
		public NotificationBuilder setColor(string color) { mNotification.color = color; return this; }

		public Notification build()
		{
			return mNotification.Clone();
		}
	}

	public static class AndroidNotifications
	{
		public static readonly List<Notification> scheduled = new List<Notification>();

		static AndroidNotifications()
		{
			Engine.onReset += () => scheduled.Clear();
		}

		/// <summary>A notification replaces the scheduled one with the same id.</summary>
		public static void scheduleNotification(Notification notification)
		{
			cancelNotification(notification.id);
			// Only kept in the list here; the real plugin schedules an Android notification after
			// the delay.
			scheduled.Add(notification);
			Debug.Log("notification " + notification.id + " scheduled in " + notification.delay + " ms: " + notification.body);
		}

		public static void cancelNotification(int id)
		{
			scheduled.RemoveAll(n => n.id == id);
		}
	}
}
