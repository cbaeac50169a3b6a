/*
 * Plain data holder for a card's level, attack, cost, rarity and types.
 */
using UnityEngine;

namespace CardDefense
{
	public class SellModel {
		public int lv;
		public int attackPower;
		public int cost;
		public int rarity;
		public int cardType;
		public int subType;
	}
}
