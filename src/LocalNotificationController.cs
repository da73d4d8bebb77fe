/*
 * Schedules and cancels local notifications through GHPlugin. Retention notifications are built
 * from the profit that all businesses are estimated to earn over the wait. The notification type's
 * integer value is passed to the plugin along with the delay, title and body.
 */
using UnityEngine;

public class LocalNotificationController : Singleton<LocalNotificationController> {
	
	public enum LocalNotificationType {

		None			= -1,

		Retention1		= 0,
		Retention2		= 1,
		Retention3		= 2,

		General1		= 3,
		General2		= 4,
		General3		= 5,
		General4		= 6,
		
		FatCat			= 7,
	}
	
	public void SetRetentionNotification(int days, LocalNotificationType type)
	{
		// Converts days to seconds; for example, 3 days gives 259200.
		int sec	= days * 24 * 60 * 60;
		
		string title	= GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_ANDROID");
		string body		= GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_BODY_ANDROID");
		
		double profit	= BusinessModel.instance.EstimateAllBusinessProfitByTime(sec);
		// When profit is positive, the body is a format string filled with the shortened amount.
		// Otherwise the no-cash text replaces the body, and the title is replaced only on iOS.
		if (profit > 0)
			body = string.Format(body, TeltaRel.ShowDoubleInShortString(profit));
		else {
            if (GameModel.deviceType == DeviceType.iOS)
			    title = LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_NO_CASH_IOS");
			body = LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_BODY_NO_CASH");
		}
		SetLocalNotification(sec, title, body, type);
	}

	public void SetLocalNotification(int waitTime, string title, string body, LocalNotificationType type)
	{
		// None (-1) is the only negative value, so it schedules nothing.
		if (type < 0)
			return;

		GHPlugin.ScheduleLocalAndroidNotification(waitTime, title, body, (int)type);
	}
	
	public void ClearAllLocalNotifications()	
	{
		GHPlugin.CancelAllLocalAndroidNotification();
	}
	
	public void RegisterLocalNotification()
	{
	}

}
