/*
 * Plays a scripted story as a dialogue panel, one table item at a time: each item gives a
 * position, a picture and a text line. Init must run first to find the child widgets and load the
 * story table, then Setup or Run supplies the items. Proccesing changes the background or the
 * speaker and types the text. CheckClick either finishes the typing or advances. When the items
 * run out, control passes to afterStep or to ClosingPanel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BaseStory : MonoBehaviour {
	public delegate void StoryEvent();

	public static event				StoryEvent			OnStoryAdded;
	/// <summary>
	/// Called when an item has nothing to read or the list is exhausted; in the mask-fade branch
	/// and in CheckClick a subscriber takes the place of continuing or closing.
	/// </summary>
	public event StoryEvent			afterStep;

	public int charsPerSecond = 20;
	protected UITexture background;

	protected UILabel				TextLabel;
	protected UILabel				CharNameLabel;
	protected UITexture				leftChar;
	protected UITexture				rightChar;
	protected UITexture				middleChar;
	protected GameObject			TextDialogObj;
	protected UITexture Mask;
	UIButton skipBtn;

	protected int					mGroup;
	/// <summary>
	/// Index of the next item to show; only Reset and Step set it back to 0.
	/// </summary>
	private int						number;
	List<CardDefense.StoryTable.Item> itemList;
	int								mMaxCount;
	/// <summary>
	/// The play value of the last item given to SetText; at the next item it decides whether the
	/// previous speaker is hidden (0) or greyed (1).
	/// </summary>
	int								showControl;
	string							pos;
	string							orginPos;
	UITexture						prevCharacter;
	protected CardDefense.StoryTable				storyTable;
	protected GameObject			animObj;

	protected bool					NoNextSprite;

	protected State mState;
	protected bool isSteped;
	private bool playing;
	private TypewriterEffect writer;

	protected enum State {
		None,
		Loading
	}

	/// <summary>
	/// Must be called before Setup or Run. It clears the three character slots at depth 1, wires
	/// the optional SkipButton to Skip, and creates the StoryTable singleton if it is missing.
	/// </summary>
	public virtual void Init() {
		background = transform.Find("background").GetComponent<UITexture>();
		leftChar = transform.Find("LeftCharacter").GetComponent<UITexture>();
		leftChar.depth = 1;
		leftChar.mainTexture = null;
		rightChar = transform.Find("RightCharacter").GetComponent<UITexture>();
		rightChar.depth = 1;
		rightChar.mainTexture = null;
		middleChar = transform.Find("MiddleCharacter").GetComponent<UITexture>();
		middleChar.depth = 1;
		middleChar.mainTexture = null;
		TextDialogObj = transform.Find("TextDialog").gameObject;
		TextLabel = transform.Find ("TextDialog/TextLabel").GetComponent<UILabel> ();
		TextLabel.supportEncoding = true;
		TextLabel.symbolStyle = NGUIText.SymbolStyle.None;
		CharNameLabel = transform.Find("TextDialog/CharLabel").GetComponent<UILabel>();

		Transform skipBtnObj = transform.Find ("SkipButton");
		if (skipBtnObj != null) {
			skipBtn = skipBtnObj.GetComponent<UIButton> ();
			if (skipBtn != null) {
				skipBtn.onClick.Add(new EventDelegate(this, "Skip"));
			}
		}
		

		Mask = transform.Find("Texture").GetComponent<UITexture>();
		Mask.alpha = 0f;

		animObj = transform.Find("TextDialog/NextSprite").gameObject;
		animObj.gameObject.SetActive(false);

		TextLabel.text = string.Empty;

		if(storyTable == null) {
			if(CardDefense.StoryTable.Instance == null) {
				CardDefense.StoryTable.Init();
			}
			storyTable = CardDefense.StoryTable.Instance;
		}
		mGroup = 1;
	}

	public void Refresh() {

	}

	public void Run(int group = 1) {
		gameObject.SetActive(true);

		Proccesing();
	}
	
	/// <summary>
	/// number is not reset here, so playback resumes at the current index of the new list.
	/// </summary>
	public void Run(List<CardDefense.StoryTable.Item> pItems) {

		if(itemList != pItems) {
			itemList = pItems;
		}
	
		mMaxCount = itemList.Count;

		gameObject.SetActive(true);

		Proccesing();
	}

	public void Setup(int group) {
		mGroup = group;

		itemList = CardDefense.StoryTable.Instance.GetDataForStory(mGroup);
		mMaxCount = itemList.Count;
	}

	/// <summary>
	/// Loops until an item needs a click: text other than "0", or a BA item, breaks the loop. Items
	/// whose text is "0" pass straight through after afterStep.
	/// </summary>
	protected void Proccesing() {

		while (number < mMaxCount) {

			TextLabel.text = string.Empty;

			CardDefense.StoryTable.Item item = itemList[number];

			if (item != null) {

				// The previous speaker is hidden after play 0 or greyed to 0.3 after play 1, and
				// pushed back to depth 1.
				if (orginPos != null && prevCharacter != null) {
					if (showControl == 0) {
						if(orginPos != "B" && orginPos != "BA") {
							prevCharacter.alpha = 0f;
							prevCharacter.depth = 1;
						}
					}
					else if (showControl == 1) {
						if (orginPos != "B" && orginPos != "BA") {
							prevCharacter.color = new Color(0.3f, 0.3f, 0.3f);
							prevCharacter.depth = 1;
						}
					}
				}

				pos = item.position;

				TextDialogObj.SetActive(true);

				// For the first item the background is set directly and the text follows. Later B
				// items either shake the background (play 1) and fall through, or fade through the
				// mask and return early.
				if (pos == "B") {
					if (number != 0) {
						if (item.play == 1) {
							PlayTween.MoveingEffect(background.gameObject, 0.1f, -50f, 0f, delegate() {
								PlayTween.MoveingEffect(background.gameObject, 0.1f, 100f, 0f, delegate() {
									PlayTween.MoveingEffect(background.gameObject, 0.1f, -50f, 0f, null);
								});
							});
						}
						else {
							if (!item.pic.Equals("0")) {
								Mask.alpha = 0.01f;
								BoxCollider col = Mask.gameObject.GetComponent<BoxCollider>();
								if(col == null) {
									col = Mask.gameObject.AddComponent<BoxCollider>();
									col.size = new Vector3(960f, 640f, 1f);
								}

								// Advanced before the fade because the rest of this item runs in
								// the fade-in callback, after this method has returned.
								number++;

								PlayTween.AlphaFadeIn(Mask.gameObject, delegate() {
									SetBackground(item.pic);

									if (!item.text.Equals("0") && item.text != string.Empty) {
										SetText(item);
									}
									else {
										if (afterStep != null) {
											afterStep();
										}
										else {
											Proccesing();
										}
									}

									PlayTween.AlphaFadeOut(Mask.gameObject, 2f, delegate() {
									});
								});
							}
							else {
								number++;

								if (item.text != string.Empty && !item.text.Equals("0")) {
									SetText(item);
								}
								else {
									if (afterStep != null) {
										afterStep();
									}
								}
							}
							return;
						}
					}
					else {
						if (item.pic != string.Empty &&  !item.pic.Equals("0")) {
							SetBackground(item.pic);
						}
					}
				}
				else if (pos == "BA") {
					if (TextDialogObj.activeSelf) {
						TextDialogObj.SetActive(false);
					}
					if (!item.pic.Equals("0")) {
						SetBackground(item.pic);
					}
				}
				// 일반
				else {

					UITexture dialogCharacter = null;

					switch (pos) {										//	character position
					case "L":
						dialogCharacter = leftChar;
						break;
					case "R":
						dialogCharacter = rightChar;
						break;
					case "M":
						dialogCharacter = middleChar;
						break;
					}
					if (!item.pic.Equals ("0")) {									//	picture index
						Texture dialogCharacterTexture = CardDefense.FileLoader.Load<Texture>("Textures/Kanban/" + item.pic);

						if (dialogCharacterTexture != null) {
							dialogCharacter.mainTexture = dialogCharacterTexture;
							dialogCharacter.color = new Color(1f, 1f, 1f, 1f);
							dialogCharacter.depth = 2;
						}
						else {
							dialogCharacter.mainTexture = null;
							Debug.LogError("item.pic texture is null : " + item.pic);
						}
					}
					else {
						dialogCharacter.alpha = 0f;
					}
					orginPos = pos;
					prevCharacter = dialogCharacter;
				}

				if (pos != "BA") {
					SetText(item);
				}
	
				number++;

				// Text of exactly "0" means nothing to read, so the loop moves on without waiting
				// for a click.
				if (TextLabel.text.Equals ("0") && pos != "BA") {
					playing = false;

					if (afterStep != null) {
							afterStep();
					}
				}
				else {
					break;
				}
			}
			else {
				// number is not advanced, so the next click retries the same index.
				TextLabel.text = "Item is null.";
				break;
			}
		}
	}

	public void SetBackground(string pic) {
		if (background != null) {
			Texture dialogBackgroundTexture = CardDefense.FileLoader.Load<Texture>("Textures/Backgrounds/" + pic);

			background.mainTexture = dialogBackgroundTexture;
		}
	}

	/// <summary>
	/// Reuses one TypewriterEffect, hooks FinishPlay only once, and restarts the animation by
	/// toggling enabled and calling ResetToBeginning. Literal backslash-n from the table becomes a
	/// line break, and a name of "0" clears the name label.
	/// </summary>
	public void SetText(CardDefense.StoryTable.Item item) {
		if (item.text != null) {
			TextLabel.supportEncoding = true;
			TextLabel.symbolStyle = NGUIText.SymbolStyle.None;
			TextLabel.text = string.Empty;

			writer = TextLabel.GetComponent<TypewriterEffect>();
			if (writer == null) {
				writer = TextLabel.gameObject.AddComponent<TypewriterEffect>();
			}

			if (writer.onFinished.Count == 0) {
				writer.onFinished.Add(new EventDelegate(this, "FinishPlay"));
			}

			writer.enabled = false;
			writer.enabled = true;
			writer.charsPerSecond = charsPerSecond;

			TextLabel.text = item.text.Replace("\\n", "\n");
			
			KeywordColor();

			if (item.name != "0") {
				CharNameLabel.text = item.name;
			}
			else {
				CharNameLabel.text = string.Empty;
			}

			showControl = item.play;

			writer.ResetToBeginning();

			playing = true;
		}
		else {
			Debug.Log("Have no Text.");
		}
	}

	void FinishPlay() {
		playing = false;
		if (!NoNextSprite)	{
			animObj.gameObject.SetActive(true);
		}
	}

	void KeywordColor() {
		string checkStr = TextLabel.text;

		if (!checkStr.Equals("0")) {
			string temp = CardDefense.Utils.ChangeKeywordToColor(checkStr);
			checkStr = string.Empty;
			TextLabel.text = temp;
		}
	}

	void OnClick() {
		CheckClick();
		
	}

	/// <summary>
	/// A click while typing completes the line; the next click advances, or at mMaxCount hands over
	/// to afterStep or closes. So two clicks on a typing line first finish it, then show the next
	/// item.
	/// </summary>
	public void CheckClick() {
		if (!playing) {
			if (number < mMaxCount) {
				Proccesing();

				if (!NoNextSprite) {
					animObj.gameObject.SetActive(false);
				}
			}
			else {
				if (afterStep != null) {
					afterStep();
				}
				else {
					ClosingPanel();
				}
			}
		}
		else {
			writer.Finish();
			playing = false;
			
			if (!NoNextSprite) {
				animObj.gameObject.SetActive(true);
			}
		}
	}

	void Skip() {

		ClosingPanel();
	}

	protected void Reset() {
		TextLabel.text = string.Empty;
		mGroup = 1;
		number = 0;
		itemList = null;
		mMaxCount = 0;
		showControl = 0;
		pos = null;
		orginPos = null;
		prevCharacter = null;
		playing = false;
		leftChar.mainTexture = null;
		rightChar.mainTexture = null;
		middleChar.mainTexture = null;
	}

	/// <summary>
	/// State is reset and OnStoryAdded raised before the GameObject is destroyed.
	/// </summary>
	public virtual void ClosingPanel() {
		gameObject.SetActive(false);
		Reset();
		StoryClose();
		Destroy(this.gameObject);
	}

	public static void StoryClose() {
		if (OnStoryAdded != null) {
			OnStoryAdded();
		}
	}

	/// <summary>
	/// Reuses the list with only pItem, releases the current background by name and requests the
	/// new one from cache. Playback is not started here; only mState and isSteped are set.
	/// </summary>
	public void Step(CardDefense.StoryTable.Item pItem) {
		if (itemList == null) {
			itemList = new List<CardDefense.StoryTable.Item>();
		}

		number = 0;

		itemList.Clear();
		itemList.Add(pItem);
		mMaxCount = itemList.Count;

		gameObject.SetActive(true);

		if (background != null && background.mainTexture != null) {
			CardDefense.FileLoader.Release(new List<string>() { background.mainTexture.name });
		}

		if (pItem.pic != null && !pItem.pic.Equals("0"))
			CardDefense.FileLoader.CheckAndRequest("Textures/Backgrounds/" + pItem.pic, CardDefense.LoadType.FromCache);

		mState = State.Loading;
		isSteped = true;
	}
}
