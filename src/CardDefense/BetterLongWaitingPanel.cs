/*
 * On every enable, fills the SelectParty2 area with a random tip. The tip table is created if
 * needed, then the tip's picture goes to the texture and its memo, with keywords coloured, goes to
 * the label.
 */
using UnityEngine;
using CardDefense;

namespace CardDefense {
	public class BetterLongWaitingPanel : MonoBehaviour {
		UITexture selectPartyTexture;
		UILabel selectPartyLabel;

		void OnEnable() {
			Transform selectPartyObj = Utils.FindR(transform, "SelectParty2");
			selectPartyTexture = Utils.FindR(selectPartyObj, "Texture").GetComponent<UITexture>();
			selectPartyLabel = Utils.FindR(selectPartyObj, "Label").GetComponent<UILabel>();

			if(!DataTable<TipTable, TipTable.Item>.IsAwake) {
				DataTable<TipTable, TipTable.Item>.Init();
			}

			TipTable.Item item = DataTable<TipTable, TipTable.Item>.Instance.GetRandomData(2);
			Texture tipTexture = Resources.Load<Texture>("Textures/Kanban/" + item.pictureName);
			selectPartyTexture.mainTexture = tipTexture;

			string tipKeyword = Utils.ChangeKeywordToColor(item.characterMemo);
			selectPartyLabel.text = tipKeyword;
		}
	}
}
