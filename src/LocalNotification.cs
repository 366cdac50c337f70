/*
 * Schedules Android local notifications after removing rich-text tags from the message. One
 * SendNotification overload fills NotificationParams for NotificationManager.SendCustom. The other
 * overload and SendRepeatingNotification call static methods on a Java class through
 * AndroidJavaClass. Every send path first passes its message through RemoveRichTags, and
 * CancelAllNotifications goes to NotificationManager.CancelAll.
 */
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

class LocalNotification
{
	static bool checkTimeCBTServerOpened(System.DateTime time)
	{
		return time.TimeOfDay.TotalHours > 10 && time.TimeOfDay.TotalHours < 22;
	}

	/// <summary>
	/// Removes the first "&lt;" and the first "&gt;" after it, along with everything between them,
	/// and recurses while a "&lt;" remains. For example "&lt;b&gt;Hi&lt;/b&gt;" becomes
	/// "Hi&lt;/b&gt;" and then "Hi". A "&lt;" with no later "&gt;" is left in place, and a null
	/// message throws.
	/// </summary>
	public static string RemoveRichTags(string message)
	{
		int nStartRangeIndex = message.IndexOf("<");
		// The search starts at the "<" so that a ">" appearing before it is never paired with it.
		int nEndRangeIndex = nStartRangeIndex != -1 ? message.IndexOf(">", nStartRangeIndex) : -1;
		if (nStartRangeIndex != -1 &&
			nEndRangeIndex != -1)
		{
			// The span includes both brackets; for "<b>Hi" the start is 0 and the end is 2, so 3
			// characters are removed.
			message = message.Remove(nStartRangeIndex, (nEndRangeIndex + 1) - nStartRangeIndex);
			if(message.IndexOf("<") != -1)
			{
				return RemoveRichTags(message );
			}
		}

		return message;
	}

	/// <summary>
	/// Delay and repeatingTime are in seconds, and repeating is enabled only when repeatingTime is
	/// above zero. The small icon is always the built-in Heart with a grey tint, with the icon
	/// names passed through as given.
	/// </summary>
	static public void SendNotification(int id, int delay, long repeatingTime, string title, string message, string iconName, string smallIconName)
	{
		message = RemoveRichTags(message);

		var notificationParams = new NotificationParams
		{
			Id = id,
			Delay = TimeSpan.FromSeconds(delay),
			Repeat = repeatingTime > 0,
			RepeatInterval = TimeSpan.FromSeconds(repeatingTime),
			Title = title,
			Message = message,
			Ticker = message,
			Sound = true,
			Vibrate = true,
			Light = true,
			SmallIcon = NotificationIcon.Heart,
			SmallIconColor = new Color(0.62f, 0.62f, 0.62f),
			LargeIcon = iconName,
			SmallIconName = smallIconName
		};

		NotificationManager.SendCustom(notificationParams);
	}

	static public void ClearBadgeCount()
	{

	}

	static public void CancelNotification(int id)
	{
	}

	static public void CancelAllNotifications()
	{
		NotificationManager.CancelAll();
	}

	/// <summary>
	/// Delay is given in seconds and sent to Java as milliseconds, so 5 becomes 5000.
	/// </summary>
	static public void SendNotification(int id, long delay, string title, string message, Color32 bgColor, string bigIconName, string smallIconName, bool sound = true, bool vibrate = true, bool lights = true)
	{
		message = RemoveRichTags(message);
		AndroidJavaClass notificationManager = new AndroidJavaClass("net.agasper.unitynotification.UnityNotificationManager");
		if (notificationManager != null)
		{
			// The booleans go across as 1 or 0, and the colour is packed as 0xRRGGBB; r=255,
			// g=128, b=0 gives 255*65536 + 128*256 = 16744448.
			notificationManager.CallStatic("SetNotification", id, delay * 1000, title, message, message, sound == true ? 1 : 0, vibrate == true ? 1 : 0, lights == true ? 1 : 0, bigIconName, smallIconName, bgColor.r * 65536 + bgColor.g * 256 + bgColor.b, 0
				, "com.unity3d.player.UnityPlayerNativeActivity");                
		}
	}

	/// <summary>
	/// Delay and timeout are both converted from seconds to milliseconds. The argument order
	/// differs from SetNotification: the timeout follows the two message slots, and there is no
	/// extra 0 before the activity name.
	/// </summary>
	static public void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, string bigIconName, string smallIconName, bool sound = true, bool vibrate = true, bool lights = true)
	{
		message = RemoveRichTags(message);
		AndroidJavaClass notificationManager = new AndroidJavaClass("net.agasper.unitynotification.UnityNotificationManager");
		if (notificationManager != null)
		{
			notificationManager.CallStatic("SetRepeatingNotification", id, delay * 1000, title, message, message, timeout * 1000, sound == true ? 1 : 0, vibrate == true ? 1 : 0, lights == true ? 1 : 0, bigIconName, smallIconName, bgColor.r * 65536 + bgColor.g * 256 + bgColor.b
                , "com.unity3d.player.UnityPlayerNativeActivity" );                
		}
	}
}
