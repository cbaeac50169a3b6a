/*
 * Builds and refreshes a retrieve panel made of a background sprite, five data labels and two
 * image buttons. Init creates or reuses child objects named after the Composition, DataEnum and
 * FeaturesEnum members, and GetDataLabel and GetFeaturesBtnObject later find them by those same
 * names, returning null when a child is absent. Reposition copies the public gold, G and card
 * counters into the labels. ClearAllValue and Clear zero those counters and set RepositionNow so
 * the labels are rewritten. Reposition uses the found labels directly, so Init must have run
 * first.
 */
using System;
using UnityEngine;
using Renmeto.UnityEngine.Extensions;

public class UICardRetrieve : UIBaseView<UICardRetrieve.Composition>
{
	/// <summary>
	/// Each member's ToString() is the key of a top-level container, so renaming a member changes
	/// which child is found.
	/// </summary>
	public enum Composition
	{
		Background	= 0,
		Features,
		Data,
	}

	/// <summary>
	/// Each name becomes a label child's name. Lookups go by name, so adding a member adds a label
	/// on the next Init.
	/// </summary>
	public enum DataEnum
	{
		GoldTotal	= 0,
		GoldConsumption,

		GTotal,
		GConsumption,

		CardAmount,
	}

	public enum FeaturesEnum
	{
		BtnRetrieve = 0,
		BtnCard,
	}

	public int GConsumption;
	public int GTotal;
	public int GoldConsumption;
	public int GoldTotal;

	public int CardAmount;
	public int maxCardAmount;

	/// <summary>
	/// Runs Init on first access so the retrieve button exists before it is returned.
	/// </summary>
	public GameObject ConfirmBtn 
	{
		get 
		{
			if (IsInitialized == false) Init();
			return GetFeaturesBtnObject(FeaturesEnum.BtnRetrieve);
		}
	}
	
	/// <summary>
	/// Does nothing when the named button has not been built.
	/// </summary>
	public void Active(FeaturesEnum f, bool active)
	{
		GameObject obj = GetFeaturesBtnObject(f);
		if (obj != null)
			NGUITools.SetActive(obj, active);
	}
	
	/// <summary>
	/// Empties every event list on the trigger so handlers from an earlier use do not fire again. A
	/// null trigger is ignored.
	/// </summary>
	private void _ClearTriggerEvent(UIEventTrigger trigger)
	{
		if (trigger != null)
		{
			trigger.onClick.Clear();
			trigger.onDeselect.Clear();
			trigger.onDoubleClick.Clear();
			trigger.onHoverOut.Clear();
			trigger.onHoverOver.Clear();
			trigger.onPress.Clear();
			trigger.onRelease.Clear();
			trigger.onSelect.Clear();
		}
	}

	public override void Init()
	{
		name = "CardRetrieve";

		UISprite sprite = null;

		// The default atlas path is set only when no atlas is assigned, so a preset atlas is kept.
		if (DecorationAtlas == null)
			DecorationAtlasResource = "Game/Combine/Atlases/RetrieveAtlas";

		// background
		string compositionString = Composition.Background.ToString();
		Transform content = LoadResources(compositionString, RESOURCE_BASE_DECORATION);
		UISprite bgSprite = GetComposition<UISprite>(compositionString);
		if (bgSprite != null)
		{
			bgSprite.atlas = DecorationAtlas;
			bgSprite.spriteName = "ui_sell_data";
			// Keeps the background at depth 1 or more because label and button depths are derived
			// from it. For example, a background depth of 0 becomes 1, labels get 2, button
			// sprites get 3 and CardAmount gets 6.
			if (bgSprite.depth <= 0) bgSprite.depth = 1;
			bgSprite.MakePixelPerfect();
		}

		// data (labels)
		compositionString = Composition.Data.ToString();
		// Creating the container only when missing lets a repeated Init reuse existing children
		// instead of duplicating them.
		if (Contains(compositionString) == false)
			this[compositionString] = new GameObject(compositionString).transform;
		content = this[compositionString];
		string[] pieces = Enum.GetNames(typeof(DataEnum));

		for (int i = 0; i < pieces.Length; i++)
		{
			// Reuses a child already named after the enum entry, and instantiates a new label
			// prefab only when none is found.
			Transform t = content.Find(pieces[i]);
			if (t == null)
			{
				t = LoadAndInstantiate(RESOURCE_BASE_LABEL);
				t.name = pieces[i];
			}

			UILabel label = t.GetComponent<UILabel>();
			label.depth = bgSprite.depth + 1;
			label.effectStyle = UILabel.Effect.Outline;

			if (t.name == DataEnum.CardAmount.ToString())
			{
				// Places the card amount label above the button sprites, which sit at background
				// depth + 2.
				label.depth += 4;
			}
			
			t.AppendTo(content);
		}

		// features (Buttons)
		compositionString = Composition.Features.ToString();
		if (Contains(compositionString) == false)
			this[compositionString] = new GameObject(compositionString).transform;
		content = this[compositionString];
		pieces = Enum.GetNames(typeof(FeaturesEnum));

		for (int i = 0; i < pieces.Length; i++)
		{
			Transform t = content.Find(pieces[i]);
			if (t == null)
			{
				t = LoadAndInstantiate(RESOURCE_BASE_IMAGEBTN);
				t.name = pieces[i];
			}

			UIEventTrigger trigger = t.gameObject.GetComponent<UIEventTrigger>();
			if (trigger == null)
				trigger = t.gameObject.AddComponent<UIEventTrigger>();

			BoxCollider box = t.GetComponent<BoxCollider>();
			if (box == null)
				box = t.gameObject.AddComponent<BoxCollider>();

			UIButton button = t.GetComponent<UIButton>();
			// Both buttons start disabled, so callers must set isEnabled to make them respond.
			button.isEnabled = false; // default

			if (t.name == FeaturesEnum.BtnRetrieve.ToString())
			{
				button.normalSprite = "ui_sell_retrieve_00";
				button.hoverSprite = "ui_sell_retrieve_00";
				button.pressedSprite = "ui_sell_retrieve_01";
				button.disabledSprite = "ui_sell_retrieve_00";
			}

			if (t.name == FeaturesEnum.BtnCard.ToString())
			{
				button.normalSprite = "ui_sell_amount_00";
				button.hoverSprite = "ui_sell_amount_00";
				button.pressedSprite = "ui_sell_amount_01";
				button.disabledSprite = "ui_sell_amount_00";
			}
			if (button.tweenTarget != null)
			{
				sprite = button.tweenTarget.GetComponent<UISprite>();
				sprite.atlas = DecorationAtlas;
				sprite.depth = bgSprite.depth + 2;
				sprite.MakePixelPerfect();

				// Sizes the collider to the pixel-perfect sprite so the clickable area matches the
				// visible image.
				box.size = new Vector3(sprite.width, sprite.height, 1);
			}
			
			t.AppendTo(content);
		}

		_IsInitialized = true;
	}
	
	//标签
	public UILabel GetDataLabel(DataEnum dataenum)
	{
		Composition composition = Composition.Data;
		if (Contains(composition))
		{
			Transform t = this[composition].Find(dataenum.ToString());
			if (t != null) return t.GetComponent<UILabel>();
		}
		return null;
	}
	
	//功能按钮
	public GameObject GetFeaturesBtnObject(FeaturesEnum featuresEnum)
	{
		Composition composition = Composition.Features;
		if (Contains(composition))
		{
			Transform t = this[composition].Find(featuresEnum.ToString());
			if (t != null) return t.gameObject;
		}
		return null;
	}

	public override void Reposition()
	{
		// Clamps negative values to zero before display; for example, -5 is shown as 0.
		GetDataLabel(DataEnum.GoldConsumption).text  = string.Format("{0}", GoldConsumption < 0 ? 0 : GoldConsumption);
		GetDataLabel(DataEnum.GoldTotal).text = string.Format("{0}", GoldTotal < 0 ? 0 : GoldTotal);

		GetDataLabel(DataEnum.GConsumption).text   = string.Format("{0}", GConsumption < 0 ? 0 : GConsumption);
		GetDataLabel(DataEnum.GTotal).text = string.Format("{0}", GTotal < 0 ? 0 : GTotal);

		GetDataLabel(DataEnum.CardAmount).text = UIDataView.LimitValueTextFormat(CardAmount,maxCardAmount);


		// Clears the flag after every label is written, which marks the refresh as done.
		RepositionNow = false;
	}

	public void ClearAllValue()
	{
		GConsumption = 0;
		GTotal = 0;

		GoldConsumption = 0;
		GoldTotal = 0;

		CardAmount = 0;
		maxCardAmount = 0;

		// Requests a Reposition so the zeroed values are shown.
		RepositionNow = true;
	}

	public override void Clear()
	{
		// label
		ClearAllValue();

		// button
		GameObject btn = GetFeaturesBtnObject(FeaturesEnum.BtnRetrieve);
		// Event clearing is skipped for a button that Init has not created yet.
		if (btn != null)
			_ClearTriggerEvent(btn.GetComponent<UIEventTrigger>());

		GameObject btn1 = GetFeaturesBtnObject(FeaturesEnum.BtnCard);
		if (btn1 != null)
			_ClearTriggerEvent(btn1.GetComponent<UIEventTrigger>());
		
		RepositionNow = true;
	}
}
