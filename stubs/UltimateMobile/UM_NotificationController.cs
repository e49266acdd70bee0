// Stand-in for UM_NotificationController (Ultimate Mobile local notifications), written for this project.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class UM_NotificationController : Singleton<UM_NotificationController>
{
	public class Notification
	{
		public int id;
		public string title;
		public string message;
		public int seconds;
		public DateTime fireDate;
	}

	// The notifications the device would show, in the order they were scheduled.
	public readonly List<Notification> Scheduled = new List<Notification>();

	int lastId;

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		lastId++;
		// Nothing reaches the device; the notification is only listed.
		Scheduled.Add(new Notification { id = lastId, title = title, message = message, seconds = seconds, fireDate = DateTime.Now.AddSeconds(seconds) });
		Debug.Log("Local notification " + lastId + " scheduled in " + seconds + " s: " + title + " - " + message);
		return lastId;
	}

	public void CancelLocalNotification(int id)
	{
		Scheduled.RemoveAll(n => n.id == id);
	}

	public void CancelAllLocalNotifications()
	{
		Scheduled.Clear();
	}
}
