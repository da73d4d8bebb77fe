using UnityEngine;

/// <summary>
/// The HUD canvas of PlayScene: panels are sized against it and notifications stack in its list.
/// </summary>
public class HUD : Singleton<HUD>
{
	public Transform notificationScrollList;
}
