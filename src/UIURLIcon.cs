/*
 * Downloads an image from IconURL with WWW and puts it on a UITexture. Start finds the texture and
 * begins loading; LoadTexure checks its inputs and starts the coroutine. Because of
 * ExecuteInEditMode, Start also runs in the editor.
 */
using System.Collections;

using UnityEngine;

[ExecuteInEditMode]
public class UIURLIcon : MonoBehaviour
{
    public string IconURL;
    public UITexture Texture;
    public float CheckWWWFinishedTime = 1f;

    private bool IsPlaying { get; set; }

    protected void Start()
    {
        if (Texture == null)
        {
            Texture = GetComponent<UITexture>();
            if (Texture == null)
            {
                Debug.LogWarning("Not find texture on this gameObject");
            }
        }

        LoadTexure();
    }

    public void LoadTexure()
    {
        if (Texture == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(IconURL))
        {
            return;
        }

        // IsPlaying is cleared on both success and error, so a second call throws only while a
        // download is still pending.
        if (IsPlaying)
        {
            throw new UnityException("Texture is loading");
        }

        IsPlaying = true;

        StartCoroutine(LoadTextureByCoroutine());
    }

    public IEnumerator LoadTextureByCoroutine()
    {
        // The using block disposes the WWW on every exit, including the yield break on error.
        using (var www = new WWW(IconURL))
        {
            while (true)
            {
                // Checks completion once per interval, so a finished download is noticed up to
                // CheckWWWFinishedTime seconds late (one second by default).
                yield return new WaitForSeconds(CheckWWWFinishedTime);

                if (www.isDone)
                {
                    break;
                }
            }

            // On error the texture keeps its current image.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(string.Format("UIURLIcon www error = {0} ; URL = {1}", www.error, IconURL));
                IsPlaying = false;
                yield break;
            }

            Texture.mainTexture = www.texture;
            IsPlaying = false;
        }
    }
}
