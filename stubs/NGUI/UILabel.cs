// Stand-in for NGUI (UILabel, NGUIText): a text widget; holds its text and style, draws nothing.
using UnityEngine;

public static class NGUIText
{
	public enum Alignment
	{
		Left = 1,
		Right = 3,
	}

	public enum SymbolStyle
	{
		None,
	}
}

public class UILabel : UIWidget
{
	public enum Effect
	{
		Outline = 2,
	}

	public enum Overflow
	{
		ResizeFreely = 2,
	}

	public NGUIText.Alignment alignment;
	public bool applyGradient = false;
	public UIFont bitmapFont;
	public Font trueTypeFont;
	public Effect effectStyle;
	public int fontSize = 16;
	public FontStyle fontStyle;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public Overflow overflowMethod;
	public bool supportEncoding = true;
	public NGUIText.SymbolStyle symbolStyle;

	string mText = string.Empty;

	/// <summary>
	/// Setting text only stores it, unlike NGUI's label, which also rebuilds its geometry and, with
	/// ResizeFreely, its size.
	/// </summary>
	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	public void SetIfMissingFont(Font font)
	{
		if (font != null && trueTypeFont == null && bitmapFont == null) trueTypeFont = font;
	}

	public void SetIfMissingFont(UIFont font)
	{
		if (font != null && trueTypeFont == null && bitmapFont == null) bitmapFont = font;
	}
}
