/*
 * Plays a set of audio clips through the shared Audio helper and keeps the AudioSources it
 * returns, so they can be stopped or paused together. Before each play, ValidateSource grows the
 * helper's source pool to at least one source per clip. Disabling the component stops and forgets
 * every recorded source.
 */
using UnityEngine;
using System.Collections.Generic;

using CardDefense;

public class ExampleSoundEvent : MonoBehaviour 
{
	public AudioClip[] Audios;
	[Range(0, 1)]
	public float Volume = 1;
	[Range(0, 2)]
	public float Pitch = 1;

    public AudioClip LastPlayAudio { get; protected set; }
    /// <summary>
    /// Each returned source is recorded once, even if the helper hands it back again; the list is
    /// created in Awake.
    /// </summary>
    public List<AudioSource> PlayedSourceList { get; private set; }

	protected virtual void Update() { }
    protected void Reset() { }

	protected virtual void Awake()
	{
        if (PlayedSourceList == null)
        {
            PlayedSourceList = new List<AudioSource>();
        }
	}

    protected virtual void OnDisable()
    {
        if (!enabled && PlayedSourceList != null && PlayedSourceList.Count > 0)
        {
            for (int i = 0; i < PlayedSourceList.Count; i++)
            {
                PlayedSourceList[i].Stop();
            }
            PlayedSourceList.Clear();
        }
    }

    protected void ValidateSource()
    {
        // E.g. with 5 clips and 3 sources it adds 2; no sources are removed when fewer clips are
        // set.
        if (Audios != null && Audios.Length > Audio.AudioSourceCount)
        {
            Audio.AddSources(Audios.Length - Audio.AudioSourceCount);
        }
    }

    public virtual void PlayOneShot()
    {
        if (Audios != null && enabled)
        {
            ValidateSource();

            for (int i = 0; i < Audios.Length; i++)
            {
                var nowSource = Audio.PlayOneShot(Audios[i], Volume, Pitch);

                if (nowSource != null && PlayedSourceList.Contains(nowSource) == false)
                {
                    PlayedSourceList.Add(nowSource);
                }

                // After the loop this holds the last clip in Audios.
                LastPlayAudio = Audios[i];
            }
        }
    }

    public virtual void PlayLoop()
    {
        if (Audios != null && enabled)
        {
            ValidateSource();

            for (int i = 0; i < Audios.Length; i++)
            {
                // Unlike PlayOneShot, the clip's index is passed along with it.
                var nowSource = Audio.PlayLoop(Audios[i], i, Volume, Pitch);

                if (nowSource != null && PlayedSourceList.Contains(nowSource) == false)
                {
                    PlayedSourceList.Add(nowSource);
                }

                LastPlayAudio = Audios[i];
            }
        }
    }

    public virtual void Stop()
    {
        if (PlayedSourceList != null && PlayedSourceList.Count > 0 && enabled)
        {
            // Unlike OnDisable, Stop keeps the list, so a later Pause or Stop still reaches these
            // sources; it does nothing while disabled.
            for (int i = 0; i < PlayedSourceList.Count; i++)
            {
                PlayedSourceList[i].Stop();
            }
        }
    }

    public virtual void Pause()
    {
        if (PlayedSourceList != null && PlayedSourceList.Count > 0 && enabled)
        {
            for (int i = 0; i < PlayedSourceList.Count; i++)
            {
                PlayedSourceList[i].Pause();
            }
        }
    }
}
