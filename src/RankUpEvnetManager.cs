using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CardDefense;

/// <summary>
/// Rank up evnet manager
/// </summary>
public class RankUpEvnetManager : Renmeto.ASingleton<RankUpEvnetManager> 
{

	/// <summary>
	/// FIFO of pending dialogs, with any finish callback queued after them.
	/// </summary>
	private Queue<EventDelegate> _EventDelegate = new Queue<EventDelegate>();

	/// <summary>
	/// Adds the event.
	/// </summary>
	public void AddEvent( int messageId, string messageText )
	{
		// Only queues the dialog; nothing is shown until DoingRankUpEvnet runs.
		EventDelegate eventDelegate = new EventDelegate( ()=>
		{
			ShowRankEventDialog( messageId, messageText );
		});

		_EventDelegate.Enqueue( eventDelegate );
	}
		
	/// <summary>
	/// Shows the rank event dialog.
	/// </summary>
	public void ShowRankEventDialog( int messageId, string messageText )
	{
		messageId = 1071;

		var __window = DialogueWindowTable.ShowDialogue( messageId );
		__window.transform.localPosition = new Vector3(0, 0, -50);

		if (messageText != null)
		{
			__window.ReplaceSymbolOfMessageText(new[] { messageText });
		}

		// Closing a dialog runs the next queued entry, so messages appear one at a time in the
		// order added, and the finish callback runs after the last one.
		__window.AddEventClick(UIDialogueWindow.EventUsage.Self, () =>
		{
			Finish();

			__window.Close();
		});
	}
		
	/// <summary>
	/// Finish this instance.
	/// </summary>
	private void Finish()
	{
		if (_EventDelegate.Count > 0)
		{
			EventDelegate callback = _EventDelegate.Dequeue();
			callback.Execute();
		}
	}
		
	/// <summary>
	/// Doing the rank up evnet.
	/// </summary>
	/// <param name="finishCallback">執行結束後要做的設定onFinish</param>
	public void DoingRankUpEvnet( EventDelegate finishCallback = null )
	{
		// The finish callback goes behind the messages already added. Only the head of the queue
		// runs here, and the rest follow as each dialog is closed.
		if (finishCallback != null)
		{
			_EventDelegate.Enqueue( finishCallback );
		}

		if (_EventDelegate.Count > 0)
		{
			EventDelegate callback = _EventDelegate.Dequeue();
			callback.Execute();
		}
	}
}
