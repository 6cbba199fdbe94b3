// Stand-in for the Android push-notification plug-in's scene object: registering and unregistering
// with the push service are logged; nothing reaches a server.
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour
{
	public static PushNotificationsAndroid instance;

	void Awake()
	{
		instance = this;
	}

	public void RegisterForPushNotifications()
	{
		Debug.Log("PushNotificationsAndroid: registered for push notifications");
	}

	public void UnregisterForPushNotifications()
	{
		Debug.Log("PushNotificationsAndroid: unregistered from push notifications");
	}
}
