/*
 * Creates a notification from the prefab and places it first among the HUD scroll list's children,
 * so the newest comes first. Removal is left to the notification's own timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationModel : Singleton<NotificationModel> {
	public GameObject notificationPrefab;
	List<Notification> allNotifications;

	void Awake () {

		allNotifications = new List<Notification>();
	}

	public void ShowNotification(string iMessage, float iDestroyTime = 5) {
		Notification newNotification = Instantiate(notificationPrefab).GetComponent<Notification>();
		newNotification.InitWithText(iMessage, iDestroyTime);
		newNotification.transform.SetParent(HUD.instance.notificationScrollList, false);
		newNotification.transform.SetAsFirstSibling();
	}
}
