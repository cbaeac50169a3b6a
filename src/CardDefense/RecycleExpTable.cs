/*
 * Holds per-level recycle experience rows with one column per rarity star, star1 to star7, and
 * works out the experience a card yields. GetTargetExp finds the row for a level and reads its
 * starN field by reflection. GetAdditionExpFollowVarTableRule scales that base value by
 * VariableTable rates when the two cards differ in class or color, or when the target is card type
 * 11 or 21. The data has no id column, so SetValue numbers the rows in load order.
 */
using UnityEngine;
using System.Reflection;
using System.Globalization;
using System.Linq;

namespace CardDefense
{
	public class RecycleExpTable : DataTable<RecycleExpTable, RecycleExpTable.Item>
	{
		public class Item : DataItem
		{
			public int lv;
			public int star1;
			public int star2;
			public int star3;
			public int star4;
			public int star5;
			public int star6;
			public int star7;

			public Item() { }
		}

		/// <summary>
		/// Next id to hand out. Field initializers run before the constructor's Load, so the first
		/// loaded row gets id 1.
		/// </summary>
		int _mNextId = 1;
		public RecycleExpTable() {

			var itemType = typeof(Item);
			var field = itemType.GetField("lv");
			
			if(field != null) Load("db_recycleexp");
		}

		public new static void CompilerHints()
		{
			// Builds a throwaway instance, which loads the data, and passes its dictionary
			// enumerator to the base CompilerHints.
			CompilerHints(new RecycleExpTable().mDict.GetEnumerator());
		}

		protected override bool SetValue(Item pItem, FieldInfo pField, string strValue)
		{
			//	ID column은 databse에 없다.
			if( pField.Name == "lv") pItem.id = _mNextId++;
			return base.SetValue(pItem, pField, strValue);
		}

		protected string _fetchRarityFieldName(int rarity) {
			// For example, rarity 3 gives "star3" and zero or a negative rarity gives null.
			if(rarity > 0) return string.Format("star{0}", rarity);
			else return null;
		}

		// IMPRINT 에 해당하는 value값에 defaultvalue를 곱하여 계산하는 메소드
		protected int _TranslatedValue(int targetExp, string varName) {
			
			// Returns ceil(targetExp × rate), where rate is the named VariableTable value parsed
			// with invariant culture: 100 × 0.35 gives 35, and 101 × 0.35 = 35.35 gives 36. A
			// blank name, a missing entry or an unparsable value yields -1.
			if(!string.IsNullOrEmpty(varName)) {
				var variableTable = BaseEntities.Table<VariableTable>();

				if(variableTable.NameValuesDic.ContainsKey(varName)) {
					float v = 0;
					var item = variableTable.NameValuesDic[varName];
					if(float.TryParse(item.value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
						return (int)Mathf.Ceil((float)targetExp * v);
					}
				}
			}

			return -1;
		}

		public Item FindByLv(int lv) {
			if(lv <= 0) return null;

			// A row matches on its lv column or on its load-order id, and the first such row is
			// returned.
			return Values.Cast<Item>().FirstOrDefault(d=> d.lv == lv || (d.id > 0 && d.id == lv));
		}

		public int GetTargetExp(CardTable.Item cardData) {
			if(cardData != null) {
				return GetTargetExp(cardData.lv, cardData.rarity);
			} else return 0;
		}

		public int GetTargetExp(int lv, int rarity) {
			
			if(lv > 0 && rarity > 0) {
				if(rarity < 0) rarity = 1;	//	카드 rarity정보가 없으면 무조건 1성으로 취급.,
				// Rarity above 7 is clamped to the last column, so rarity 9 reads star7.
				if(rarity > 7) rarity = 7;

				var rankData = FindByLv(lv);
				if(rankData != null) {
					var fieldName = _fetchRarityFieldName(rarity);
					var rarityField = rankData.GetType().GetField(fieldName);
					if(rarityField != null) {
						var exp = (int)rarityField.GetValue(rankData);
						return exp;
					}
				}
			}

			// Zero is returned for a non-positive level or rarity, an unknown level or a missing
			// column.
			return 0;
		}

		// 분해시 얻을수 있는 경험치(Exp)를 변수테이블의 효율성수치(Rate)와 연산하여 리턴.
		public int GetAdditionExpFollowVarTableRule(CardTable.Item targetCardData, CardTable.Item compareCardData) {
			// Only target cards whose cardType passes GameDefines.ContainItemType are scored.
			// Otherwise, or when either card is null, the result is 0.
			if(targetCardData != null && compareCardData != null && GameDefines.ContainItemType(targetCardData.cardType)) {
				int targetExp = GetTargetExp(targetCardData);

				if(targetExp > 0) {
					
					//// SKILL CLASS TYPE SKILL, POWER, SUPPORT
					if(compareCardData.MainClassType != targetCardData.MainClassType) {
						// Each adjustment below multiplies the running value, so they compound. A
						// base of 100 with a class rate of 0.5 and a color rate of 0.8 becomes 50,
						// then 40.
						var imprintCode = "alchemy_classtype_reduce";
						targetExp = _TranslatedValue(targetExp, imprintCode);
					}

					//// COLOR TYPE REDUCE
					if(compareCardData.color != targetCardData.color) {
						var imprintCode = "alchemy_color_reduce";
						targetExp = _TranslatedValue(targetExp, imprintCode);
					}

                    //// GROWTH TYPE UP

					if( targetCardData.cardType == 21 ||
						targetCardData.cardType == 11) {

						var imprintCode = "alchemy_growcard_uprate";
						targetExp = _TranslatedValue(targetExp, imprintCode);
					}
				}

				return targetExp;
			}

			return 0;
		}

		// 합성시 얻을수 있는 경험치(Exp)를 변수테이블의 효율성수치(Rate)와 연산하여 리턴.
        public int GetAdditionExpFollowVarTableRule(ItemTable.Item targetItemData, ItemTable.Item compareItemData) {
			if(targetItemData != null && compareItemData != null) {
				// Both items are resolved to their cards through CardTable and scored by the card
				// overload, which returns 0 if either lookup gives null.
				var targetCardData = BaseEntities.Table<CardTable>().GetData(targetItemData.cardId);
				var compareCardData = BaseEntities.Table<CardTable>().GetData(compareItemData.cardId);

				return GetAdditionExpFollowVarTableRule(targetCardData, compareCardData);
			}

			return 0;
		}
	}
}
