/*
 * Offers to add the chosen helper as a friend, using a dialogue that shows the helper's card,
 * name, rank and last login. Control returns to the quest manager through base Run. Early exits
 * reach it through the finally block. Once the dialogue is wired up, it is left to the button
 * handlers.
 */
using System;
using UnityEngine;

using CardDefense;

using Renmeto.UnityEngine;

public class AddNewFriendEvent : ActionEvent {

	FightFriendProto ChoseHelper;

	public AddNewFriendEvent () { }
	public override void Init () {}

	public override void Run ()
	{
		// Set only once the dialogue and card are found; until then the finally block calls base
		// Run so the quest chain does not stall.
		bool finished = false;
		try
		{
			if (null == ChoseHelper)
				return;

			if (ChoseHelper.IsFriend)
				return;

			UIDialogueWindow dialog = DialogueWindowTable.ShowDialogue(1110);
			if (null == dialog)
				return;
			OwnCardData card = ChoseHelper.FriendCard.MappingGet<OwnCardData>();
			if (null == card)
				return;
            
			finished = true;
			dialog.RenderMaterialIcon(card.CardItem);
			dialog.SetPlayerName(ChoseHelper.FriendName);
			dialog.SetPlayerRank(ChoseHelper.FriendRank);
			long seconds, timeOffset;
			SocialUtility.ParseUnixTime(ChoseHelper.FriendLastLoginTime, out seconds, out timeOffset);
			dialog.SetLastLoginTime(seconds, timeOffset);

			UIDialogueWindow.DialogueEventDelegate onClickCallback = (dialogue) =>
			{
				var showParam = new TransformParameter
				{
					showType = BetterWaitPanel.ShowType.AlphaBackground,
				};


				Messenger.Broadcast<EventArgs>("TransformHandler", showParam);
				var service = NGUITools.AddMissingComponent<AddFriendByCodeSQLService>(dialogue.gameObject);
				service.AddFriendByCode(
					false,
					GetFriendCode.PlayerIdToFriendCode(ChoseHelper.FriendId),
					(result) =>
					{
						// On a failed request the dialogue stays open and nothing finishes here;
						// the user can still cancel it.
						if (result.ResultState != ClientResponseProto.Result.SUCCESS)
							return;

						dialog.Close();
						// Finishing waits until the wait panel has faded out.
						AMonoSingleton<BetterWaitPanel>.Instance.onFinishFadingOut = () =>
						{
							base.Run();
						};
					});
			};
			UIDialogueWindow.DialogueEventDelegate exitCallback = (dialogue) =>
			{
				dialog.Close();
				base.Run();
			};
			dialog.AddEventClick(UIDialogueWindow.EventUsage.Confirm, onClickCallback);
			dialog.AddEventClick(UIDialogueWindow.EventUsage.Cancel, exitCallback);
			// Cancel and the Self usage both close the dialogue and finish the event.
			dialog.AddEventClick(UIDialogueWindow.EventUsage.Self, exitCallback);
		}
		finally
		{
			if (!finished)
				base.Run();
		}
	}

	/// <summary>
	/// Must be called before Run; with no helper, or one who is already a friend, Run finishes at
	/// once.
	/// </summary>
	public void SetValue(FightFriendProto friendData) 
	{
		ChoseHelper = friendData;
	}
}
