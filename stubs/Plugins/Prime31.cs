// Stand-in for Prime31's social plug-ins: the Facebook "Combo" plug-in (FacebookCombo, the Graph
// requests of Facebook, FacebookManager's events, P31Error and the Graph result types) and
// TwitterCombo. No network: logging in opens a session at once for the local user (the machine's
// user name), who has no friends. As on a device, the session is kept (a file under
// Application.persistentDataPath) until the app's data is wiped.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Prime31
{
	public class P31Error
	{
		public string message;

		public override string ToString()
		{
			return message;
		}
	}

	public static class FacebookManager
	{
		public static event Action<P31Error> loginFailedEvent;
	}

	public static class FacebookCombo
	{
		internal const string LocalUserId = "1000000000001";

		static string SessionFile
		{
			get { return Path.Combine(Application.persistentDataPath, "FacebookSession.txt"); }
		}

		public static void init()
		{
			Debug.Log("FacebookCombo: init");
		}

		public static bool isSessionValid()
		{
			return File.Exists(SessionFile);
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			Debug.Log("FacebookCombo: logged in as the local user (" + string.Join(", ", permissions) + ")");
			File.WriteAllText(SessionFile, LocalUserId);
		}
	}

	public class Facebook
	{
		static readonly Facebook facebook = new Facebook();

		public static Facebook instance
		{
			get { return facebook; }
		}

		public void getMe(Action<string, FacebookMeResult> completionHandler)
		{
			if (!FacebookCombo.isSessionValid())
			{
				completionHandler("no active session", null);
				return;
			}
			string name = Environment.UserName;
			completionHandler(null, new FacebookMeResult { id = FacebookCombo.LocalUserId, name = string.IsNullOrEmpty(name) ? "Player" : name });
		}

		public void getFriends(Action<string, FacebookFriendsResult> completionHandler)
		{
			if (!FacebookCombo.isSessionValid())
			{
				completionHandler("no active session", null);
				return;
			}
			completionHandler(null, new FacebookFriendsResult { data = new List<FacebookFriend>() });
		}
	}

	public class FacebookMeResult
	{
		public string id;
		public string name;
	}

	public class FacebookFriendsResult
	{
		public List<FacebookFriend> data;
	}

	public class FacebookFriend
	{
		public string id;
	}

	public static class TwitterCombo
	{
		public static void init(string consumerKey, string consumerSecret)
		{
			Debug.Log("TwitterCombo: init");
		}
	}
}
