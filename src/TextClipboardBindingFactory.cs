/*
 * Creates the platform's clipboard binding as a component added to the supplied GameObject.
 */
using UnityEngine;

public class TextClipboardBindingFactory : BaseBindingFactory<ITextClipboard>
{
	public TextClipboardBindingFactory()
	{

	}

	protected ITextClipboard CreatePlatform_UNITY_ANDROID(GameObject creatorObj)
	{
		// The binding lives as long as creatorObj does.
		return creatorObj.AddComponent<TextClipboardAndroidBinding>();
	}

	protected ITextClipboard CreatePlatform_UNITY_IPHONE(GameObject creatorObj)
	{
		return creatorObj.AddComponent<TextClipboardIOSBinding>();
	}


}
