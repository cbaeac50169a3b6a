/*
 * Sets the parts of a friend's character icon. Each setter logs and returns when its widget is
 * unassigned, then builds a label text or sprite name from a public format string.
 */
using UnityEngine;
using AlbeRex.Extensions;

namespace CardDefense
{
	public class SocialFriendCharacterIcon : MonoBehaviour
	{
		public UILabel LvUILabel;
		public UISprite RaritySprite;
		public UISprite GuildSprite;
		public UISprite BattleSprite;
		public UITexture CharaterTexture;

		/// <summary>
		/// Public, so a scene can override them. For example, rarity 3 and extremeThrough 2 give
		/// "BoxValue03_02".
		/// </summary>
		public string RaritySpriteNameFormat = "BoxValue0{0}_0{1}";
		public string GuildSpriteNameFormat = "guild_01_0{0}";
		public string BattleSpriteNameFormat = "class_02_0{0}";
		public string LvTextFormat = "Lv.{0}";
		
		public void SetLvLabel(int lv)
		{
			if (Utils.IsNull(LvUILabel, "LvUILabel"))
				return;
			
			LvUILabel.text = string.Format(LvTextFormat, lv);
		}

		public void SetGuildSprite(int guild)
		{
			if (Utils.IsNull(GuildSprite, "GuildSprite"))
				return;
			
			GuildSprite.spriteName = string.Format(GuildSpriteNameFormat, guild);
		}

		public void SetBattleSprite(int battle)
		{
			if (Utils.IsNull(BattleSprite, "BattleSprite"))
				return;
			
			// Only the first character of the decimal value is used; for 31, just '3' is passed to
			// ParseNumberToInt.
			BattleSprite.spriteName = string.Format(BattleSpriteNameFormat, battle.ToString()[0].ParseNumberToInt());
		}

		public void SetCharaterTexture(string iconPath)
		{
			if (Utils.IsNull(CharaterTexture, "CharaterTexture"))
				return;
			
			// An empty path is logged and skipped. Otherwise the texture loads from the icon
			// directory through the cache.
			if (Utils.IsNullOrEmpty(iconPath, "iconPath"))
				return;
			
			CharaterTexture.AsyncLoad(GameConfigDefined.IconDir + iconPath, LoadType.FromCache);
		}
		
		public void SetRaritySprite(int rarity, int extremeThrough)
		{
			if (Utils.IsNull(RaritySprite, "RaritySprite"))
				return;
			
			RaritySprite.spriteName = string.Format(RaritySpriteNameFormat, rarity, extremeThrough);
		}
	}
}
