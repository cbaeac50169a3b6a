/*
 * Wraps the native plugin's notification service. On first Start it registers the notification
 * types chosen in the inspector. While enabled it subscribes to the service's launch, receive and
 * registration callbacks, all of which only log. ScheduleNotificationAPI records every returned ID
 * in a main list and counts it in notificationCount, and pet reminders also go into a second list
 * so CancelNotificationAPI can drop just them. SettingNotification rebuilds the daily reminders
 * from PushMessageTable and then calls SettingPetNotification, which places one-off reminders at
 * the configured training hours for pets whose timers run out.
 */
using UnityEngine;
using System.Collections;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using System;
using CardDefense;
using Welbetia;
using AlbeRex.Extensions;
using System.Collections.Generic;

public class Notification : MonoSingleton<Notification>
{
	#region Current Work

	/// <summary>
	/// Current work for Notification.
	/// </summary>
	[EnumMaskField (typeof(NotificationType))]
	[SerializeField]
	private NotificationType		m_notificationType;
	
	/// <summary>
	/// Polled by Update; setting it true cancels every scheduled notification on the next frame,
	/// after which Update sets it back to false.
	/// </summary>
	public bool IsCancelNotification=false;

	/// <summary>
	/// Goes up by one for each scheduled notification, down by one for each single cancel, and back
	/// to 0 when all are cancelled.
	/// </summary>
	public int notificationCount=0;
	#endregion
	
	#region Private Methods
	/// <summary>
	/// Register notifications.
	/// 
	/// </summary>
	private void RegisterNotificationTypes(NotificationType _notificationTypes)
	{
		NPBinding.NotificationService.RegisterNotificationTypes(_notificationTypes);
	}
	
	/// <summary>
	/// Registers for remote notifications.
	/// </summary>
	private void RegisterForRemoteNotifications()
	{
		NPBinding.NotificationService.RegisterForRemoteNotifications();
	}
	
	/// <summary>
	/// Unregister for remote notifications.
	/// </summary>
	private void UnregisterForRemoteNotifications()
	{
		NPBinding.NotificationService.UnregisterForRemoteNotifications();
	}
	
	/// <summary>
	/// Schedules the local notification.
	/// </summary>
	/// <returns>The local notification.</returns>
	/// <param name="_notification">Notification.</param>
	private string ScheduleLocalNotification(CrossPlatformNotification _notification)
	{
		return NPBinding.NotificationService.ScheduleLocalNotification(_notification);
	}
	
	/// <summary>
	/// Cancels the scheduled local notification with the given ID.
	/// </summary>
	private void CancelLocalNotification(string _notificationID)
	{
		NPBinding.NotificationService.CancelLocalNotification(_notificationID);
	}
	
	/// <summary>
	/// Cancels all scheduled local notifications.
	/// </summary>
	private void CancelAllLocalNotifications()
	{
		NPBinding.NotificationService.CancelAllLocalNotification();
	}
	
	/// <summary>
	/// Clear notifications from notification center.
	/// </summary>
	private void ClearNotifications()
	{
		NPBinding.NotificationService.ClearNotifications();
	}
	
	#endregion
	
	
	#region Notification Methods
	
	/// <summary>
	/// Triggered when application is launched from local notification.
	/// </summary>
	void DidLaunchWithLocalNotificationEvent (CrossPlatformNotification _notification)
	{
		Debug.Log("Received DidLaunchWithLocalNotificationEvent");
		AppendNotificationResult(_notification);
	}
	
	/// <summary>
	/// Triggered when application is launched from remote notification.
	/// </summary>
	void DidLaunchWithRemoteNotificationEvent (CrossPlatformNotification _notification)
	{
		Debug.Log("Received DidLaunchWithRemoteNotificationEvent");
		AppendNotificationResult(_notification);
	}
	
	/// <summary>
	/// Triggered when local notification is received.
	/// </summary>
	void DidReceiveLocalNotificationEvent (CrossPlatformNotification _notification)
	{
		Debug.Log("Received DidReceiveLocalNotificationEvent");
		AppendNotificationResult(_notification);
	}
	
	/// <summary>
	/// Triggered when remote notification is received.
	/// </summary>
	void DidReceiveRemoteNotificationEvent (CrossPlatformNotification _notification)
	{
		Debug.Log("Received DidReceiveRemoteNotificationEvent");
		AppendNotificationResult(_notification);
	}
	
	/// <summary>
	/// Triggered when remote notification registration is finished.
	/// </summary>
	void DidFinishRegisterForRemoteNotificationEvent (string _deviceToken, string _error)
	{
		Debug.Log("Received DidFinishRegisterForRemoteNotificationEvent");
		Debug.Log("DeviceToken = " + _deviceToken);
		if (!string.IsNullOrEmpty(_error))
		{
			Debug.Log("Error = " + _error);
		}
	}
	
	#endregion
	
	
	#region Private API
	
	/// <summary>
	/// Only logs the alert text and the user info; nothing is stored or changed.
	/// </summary>
	private void AppendNotificationResult(CrossPlatformNotification _notification)
	{
		string _alert 								= _notification.AlertBody;
		string _notificationID 						= _notification.GetNotificationID();
		IDictionary _userInfo 						= _notification.UserInfo;
		
		Debug.Log("Alert = " + _alert);
		
		string _userInfoString		= null;
		
		if (_userInfo != null)
		{
			_userInfoString	= string.Empty;
			// The foreach casts each key to string and writes one "key : value" line per entry; a
			// null dictionary is logged as the text NULL.
			foreach (string _tempKey in _userInfo.Keys)
			{
				_userInfoString	+= _tempKey + " : " + _userInfo[_tempKey] + "\n";
			}
		}
		else
		{
			_userInfoString	= "NULL";
		}
		Debug.Log("UserInfo = " + _userInfoString);
	}
	
	/// <summary>
	/// Registers the API.
	/// </summary>
	public void RegisterAPI()
	{
		
		//Register your notification type
		RegisterNotificationTypes(m_notificationType);
		Debug.Log("Registered Types : " + m_notificationType.GetValue());
	}
	
	/// <summary>
	/// Schedules the notification.
	/// </summary>
	private string ScheduleNotificationAPI(DateTime time, eNotificationRepeatInterval eNotifiRepeat, string title=null, string alertBody=null, string tickerText=null)
	{
		// Every scheduled ID goes into the main list, including pet reminders that
		// SettingPetNotification also puts in the special list.
		string _notificationID	= ScheduleLocalNotification(CreateNotification(time, eNotifiRepeat, title, alertBody, tickerText));
		m_scheduledNotificationIDList.Add(_notificationID);
		notificationCount++;
		
		Debug.Log("Newly scheduled notification ID = " + _notificationID);
		
		return _notificationID;
	}
	
	/// <summary>
	/// Schedules the notification.
	/// </summary>
	private void ScheduleNotificationAPI(long time, eNotificationRepeatInterval eNotifiRepeat)
	{
		// Same bookkeeping as the DateTime overload, but it fires a number of seconds from now
		// with the fixed default texts and returns nothing.
		string _notificationID	= ScheduleLocalNotification(CreateNotification(time, eNotifiRepeat));
		m_scheduledNotificationIDList.Add(_notificationID);
		notificationCount++;
		
		Debug.Log("Newly scheduled notification ID = " + _notificationID);
	}
	
	/// <summary>
	/// Cancels the notification.
	/// </summary>
	/// <param name="type"> 0 : Invalidate an event in notification center. </param>
	/// <param name="type"> 1 : Invalidate all the events in notification center. </param>
	/// <param name="type"> 2 : Clear events in notification bar. </param>
	/// <param name="type"> 3 : Invalidate an event in notification bar(remove). </param>
	private void CancelNotificationAPI(int type)
	{
		// Type 0 cancels the oldest tracked notification, since IDs are appended in scheduling
		// order and index 0 is removed.
		if (type == 0)
        {
            if (m_scheduledNotificationIDList.Count > 0)
            {
                string _notificationID	= m_scheduledNotificationIDList[0] as string;
                Debug.Log("Cancelling notification with ID=" + _notificationID);
				
                CancelLocalNotification(_notificationID);
                m_scheduledNotificationIDList.RemoveAt(0);
				notificationCount--;
            }
            else
            {
                Debug.Log("No Scheduled Local Notifications");
            }
        }
        else if (type == 1)
        {
            // Clears the main list and the plugin's scheduled notifications together; the special
            // pet list is not touched here.
            m_scheduledNotificationIDList.Clear();
            CancelAllLocalNotifications();
			notificationCount = 0;
			
            Debug.Log("Scheduled notifications are invalidated");
        }
		else if (type == 2)
        {
            // Removes already shown notifications from the notification center; scheduled ones and
            // both lists stay as they are.
            ClearNotifications();

            Debug.Log("Cleared notifications from notification bar.");
        }
		else if(type == 3)
		{
			if (m_scheduledNotificationIDList.Count > 0)
			{
				// Runs only when the main list is non-empty. Each special ID is then cancelled,
				// removed from the main list and counted down once, and the special list is
				// emptied.
				if(m_scheduledNotificationIDSpList.Count > 0)
				{
					for (int i = 0; i < m_scheduledNotificationIDSpList.Count; i++) {
						string _notificationID	= m_scheduledNotificationIDSpList[i] as string;
						Debug.Log("Cancelling notification with ID=" + _notificationID);
						CancelLocalNotification(_notificationID);
						m_scheduledNotificationIDList.Remove(_notificationID);
						notificationCount--;
					}
					m_scheduledNotificationIDSpList.Clear();
				}
				else
				{
					Debug.Log("No Special Scheduled Local Notifications");
				}
			}
			else
			{
				Debug.Log("No Scheduled Local Notifications");
			}
		}
	}
	
	/// <summary>
	/// The fire time is relative: with _fireAfterSec = 3600 at 10:00, FireDate is 11:00 the same
	/// day. All texts, the user info entry and the large icon are fixed values.
	/// </summary>
	private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
	{
		//Setup user info
		IDictionary _userInfo	= new Dictionary<string, string>();
		_userInfo["data"]	= "add what is required";
		
		//Setting up IOS specific properties
		var _iosProperties		= new CrossPlatformNotification.iOSSpecificProperties();
		_iosProperties.HasAction	= true;
		_iosProperties.AlertAction	= "alert action";
		
		//Setting up Android specific properties
		var _androidProperties	= new CrossPlatformNotification.AndroidSpecificProperties();
		_androidProperties.ContentTitle	= "content title";
		_androidProperties.TickerText	= "ticker ticks over here";
		_androidProperties.LargeIcon	= "NativePlugins.png";

		//Schedule notification
		var _notification		= new CrossPlatformNotification();
		_notification.AlertBody	= "alert body";
		_notification.FireDate		= DateTime.Now.AddSeconds(_fireAfterSec);
		_notification.RepeatInterval	= _repeatInterval;
		_notification.UserInfo		= _userInfo;
		_notification.iOSProperties	= _iosProperties;
		_notification.AndroidProperties	= _androidProperties;
		_notification.SoundName		= "Notification.mp3";
		return _notification;
	}


	/// <summary>
	/// Each null argument falls back to a fixed default. title fills both the iOS alert action and
	/// the Android content title, tickerText is used on Android only, and FireDate is taken as
	/// given.
	/// </summary>
	private CrossPlatformNotification CreateNotification(DateTime _fireDataTime, eNotificationRepeatInterval _repeatInterval, string title=null, string alertBody=null, string tickerText=null)
	{
		//Setup user info
		IDictionary _userInfo	= new Dictionary<string, string>();
		_userInfo["data"]	= "add reward is required";
		
		//Setting up IOS specific properties
		var _iosProperties		= new CrossPlatformNotification.iOSSpecificProperties();
		_iosProperties.HasAction	= true;
		if(title != null)
		{
			_iosProperties.AlertAction	= title;
		}
		else
		{
			_iosProperties.AlertAction	= "alert action";
		}
		
		//Setting up Android specific properties
		var _androidProperties	= new CrossPlatformNotification.AndroidSpecificProperties();
		if(title != null)
		{
			_androidProperties.ContentTitle	= title;
		}
		else
		{
			_androidProperties.ContentTitle	= "content title";
		}
		if(tickerText != null)
		{
			_androidProperties.TickerText	= tickerText;
		}
		else
		{
			_androidProperties.TickerText	= "ticker ticks over here";
		}

		_androidProperties.LargeIcon	= "app_lorletia_logo_180.png";

		//Schedule notification
	    var _notification		= new CrossPlatformNotification();
		if(alertBody != null)
		{
            _notification.AlertBody = alertBody;
		}
		else
		{
			_notification.AlertBody	= "alert body";
		}
		_notification.FireDate		= _fireDataTime;
		_notification.RepeatInterval	= _repeatInterval;
	    _notification.UserInfo		= _userInfo;
		_notification.iOSProperties	= _iosProperties;
		_notification.AndroidProperties	= _androidProperties;
		_notification.SoundName		= "Notification.mp3";
		return _notification;
	}
	
	#endregion
	

	bool running;
	protected virtual void Start()
	{
		// running makes RegisterAPI happen only on the first Start call.
		if(!running)
		{
			RegisterAPI();
		}
		running = true;
	}

	protected virtual void Update()
	{
		// Checked once per frame and cleared right after, so one request cancels all notifications
		// exactly once.
		if(IsCancelNotification)
		{
			CancelNotificationAPI (1);
			IsCancelNotification = false;
		}
	}
	
	#region MonoBehaviour Functions
	
	protected virtual void OnEnable ()
	{
		//Register for all the callbacks received when user interacts with Local and Remote notifications
		//Please note and follow: VERY IMPORTANT!!
		Debug.Log("Callbacks\n" +
		         "DidFinishRegisterForRemoteNotificationEvent: Triggered when registering for remote notification finished."+ "\n" +
		         "DidLaunchWithLocalNotificationEvent: Triggered when application is launched from local notification." + "\n" + 
		         "DidLaunchWithRemoteNotificationEvent: Triggered when application is launched from remote notification." + "\n" +
		         "DidReceiveLocalNotificationEvent: Triggered when local notification is received." + "\n" +
		         "DidReceiveRemoteNotificationEvent: Triggered when remote notification is received.");

		NotificationService.DidFinishRegisterForRemoteNotificationEvent += DidFinishRegisterForRemoteNotificationEvent;
		NotificationService.DidLaunchWithLocalNotificationEvent 			+= DidLaunchWithLocalNotificationEvent;
		NotificationService.DidLaunchWithRemoteNotificationEvent 			+= DidLaunchWithRemoteNotificationEvent;
		NotificationService.DidReceiveLocalNotificationEvent 			    += DidReceiveLocalNotificationEvent;
		NotificationService.DidReceiveRemoteNotificationEvent 			    += DidReceiveRemoteNotificationEvent;
	}
	
	protected virtual void OnDisable ()
	{
		//UnRegister for all the events, this has to be done otherwise events will be registered multiple times
		NotificationService.DidFinishRegisterForRemoteNotificationEvent -= DidFinishRegisterForRemoteNotificationEvent;
		NotificationService.DidLaunchWithLocalNotificationEvent 			-= DidLaunchWithLocalNotificationEvent;
		NotificationService.DidLaunchWithRemoteNotificationEvent 			-= DidLaunchWithRemoteNotificationEvent;
		NotificationService.DidReceiveLocalNotificationEvent 			    -= DidReceiveLocalNotificationEvent;
		NotificationService.DidReceiveRemoteNotificationEvent 			    -= DidReceiveRemoteNotificationEvent;
	}
	#endregion

	#region PushMessage
	
	/*
		推送通知
	 */
	
	ArrayList m_scheduledNotificationIDList		= new ArrayList();
	/// <summary>
	/// IDs of pet reminders from SettingPetNotification; each also sits in the main list, which
	/// lets CancelNotificationAPI(3) remove them from both.
	/// </summary>
	ArrayList m_scheduledNotificationIDSpList	= new ArrayList();
	
	public void SettingNotification()
    {
		//清除普通通知
		CancelNotificationAPI(1);

		// After the cancel-all above, walks every row of PushMessageTable; null rows and rows
		// whose type is not 1 are skipped.
		var _data = DataTable<PushMessageTable, PushMessageTable.Item>.Instance.GetEnumerator();

		while(_data.MoveNext())
		{
			var _item = _data.Current.Value;

			if(_item != null)
			{
				if(_item.type == 1)
				{
					// time must be in hour:minute form with a valid hour and minute; otherwise the
					// array index or the DateTime constructor throws.
					string[] array = _item.time.Split(':');
					int hour =  Convert.ToInt32(array[0]);
					int min =  Convert.ToInt32(array[1]);

					DateTime dt = new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,hour,min,0);

					// A time that has already passed today moves to tomorrow: with "21:30" at
					// 22:00 the first reminder fires tomorrow at 21:30 and then repeats daily.
					if(DateTimeExtensions.ToJavaTimeFromDateTime (DateTime.Now) > DateTimeExtensions.ToJavaTimeFromDateTime (dt))
						dt = dt.AddDays(1);
					
					string _scheduled =  ScheduleNotificationAPI(dt,eNotificationRepeatInterval.DAY,_item.title,_item.message,_item.message);
				}
			}
		}
		// Pet reminders are rebuilt each time the daily ones are.
		SettingPetNotification();
    }

	//宠物是否建筑有时间通知判定
	public void SettingPetNotification()
	{
		CancelNotificationAPI (3);
		// Row 1004 supplies the title and message for every pet reminder.
		var _item = PushMessageTable.Instance.GetData(1004);

		DateTime current = DateTime.Now;

		List<DateTime> setTimeList = new List<DateTime>();
		List<bool> bResultFlagList = new List<bool>();

		// Six training hours come from the system values train_time1 to train_time6. Each must be
		// a valid hour (0 to 23), and one already passed today is pushed to tomorrow.
		for(int i=0;i<6;i++)
		{
			string name = "train_time"+(i + 1);
			var data = VariableTable.GetSystemValue<int>(name);
			DateTime setTime =  new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,data,0,0);
			if(current.Ticks > setTime.Ticks)
				setTime =  setTime.AddDays(1);
			setTimeList.Add(setTime);
			bResultFlagList.Add(false);
		}

		//数据从小到大排列
		setTimeList.Sort((x, y) => x.Ticks.CompareTo(y.Ticks));

		var collection = DataCollectionFactory.Instance.GetDataCollection<PetCollection>();
		//选出最近的一条 其他通知砍掉
		var pets = collection.ToList();
		// Sorting puts the next upcoming slot first. Example: hours 9, 12, 15, 18, 21, 23 at 10:00
		// give 12, 15, 18, 21 and 23 today and 9 tomorrow. A pet finishing at 13:30 falls in
		// (12:00, 15:00] and gets a reminder at 15:00 reading "15:00 - message".
		foreach(var petData  in pets)
		{
			// Pets with no timer (bigTimeTicks 0) and passive pets get no reminder.
			if(petData.bigTimeTicks != 0 && petData.petType != PetProto.PetType.Passive)
			{
				DateTime pettime =  petData.bigTimeTicks.ToDateTimeFromEpoch(true);
				if(pettime.Ticks > current.Ticks)
				{
					// A pet finishing before the first slot gets a reminder at that slot, and the
					// scan goes on to the next pet.
					if(!bResultFlagList[0])
					{
						// Unlike the later slots, the first slot uses the plain message without
						// the hour prefix.
						if(pettime.Ticks > current.Ticks && pettime.Ticks <= setTimeList[0].Ticks)
						{
							string _scheduled =  ScheduleNotificationAPI(setTimeList[0],eNotificationRepeatInterval.NONE,_item.title,_item.message,_item.message);
							m_scheduledNotificationIDSpList.Add(_scheduled);
							bResultFlagList[0] = true;
							continue;
						}
					}
					// Finds the window (slot i, slot i+1] that holds the finish time and books
					// slot i+1; a finish time after the last slot matches no window and gets no
					// reminder.
					for(int i=0;i<setTimeList.Count-1;i++)
					{
					 	string time =  String.Format( "{0}:00 - {1}",setTimeList[i+1].Hour,_item.message);

						// A slot already booked by an earlier pet is skipped, so pets finishing in
						// the same window share one notification.
						if(!bResultFlagList[i+1])
						{
							if(pettime.Ticks > setTimeList[i].Ticks && pettime.Ticks <= setTimeList[i+1].Ticks)
							{
								string _scheduled =  ScheduleNotificationAPI(setTimeList[i + 1],eNotificationRepeatInterval.NONE,_item.title,time,time);
								m_scheduledNotificationIDSpList.Add(_scheduled);
								bResultFlagList[i+1] = true;
								break;
							}
						}
					}
				}
				else
				{
					// The timer has already run out: only a Construct pet gets a reminder, at the
					// first slot, and only if that slot is still free.
					if(!bResultFlagList[0])
					{
						if(petData.petType == PetProto.PetType.Construct)
						{
							string time =  String.Format( "{0}:00 - {1}",setTimeList[0].Hour,_item.message);
							string _scheduled =  ScheduleNotificationAPI(setTimeList[0],eNotificationRepeatInterval.NONE,_item.title,time,time);
							m_scheduledNotificationIDSpList.Add(_scheduled);
							bResultFlagList[0] = true;
						}
					}
				}
			}
		}
	}
	#endregion
}
