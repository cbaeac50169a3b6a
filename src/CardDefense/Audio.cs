using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// Plays the game's music and sounds on a pool of AudioSources on this object. The first
    /// sources are the fixed slots of SourceDefined (the BGM slot is the primary source); one-shot
    /// sounds take any free source after them, and the pool grows when none is free.
    /// Volumes: music plays at BGMVolume, sounds at SoundEffectVolume, both scaled by TotalVolume.
    /// </summary>
    public class Audio : MonoSingleton<Audio>
    {
        public enum SourceDefined
        {
            BGM,
            Effects,
            Vocalist,
        }

        private static readonly int FixedSourceCount = System.Enum.GetValues(typeof(SourceDefined)).Length;

        private static float mBGMVolume = 0.5f;
        private static float mSoundEffectVolume = 1f;

        private readonly List<AudioSource> mSources = new List<AudioSource>();
        // The volume each source was asked to play at, before TotalVolume.
        private readonly Dictionary<AudioSource, float> mBaseVolumes = new Dictionary<AudioSource, float>();
        private float mTotalVolume = 1f;

        #region MONO

        private void Awake()
        {
            Init(this);
            AddSourcesOnSelf(FixedSourceCount);

            // The settings saved by PanelSetting: music on plays at 0.5, sound on at 1.
            int openMusic = 1, openSound = 1;
            UserSetting.Instance.GetOpenAudio(ref openMusic, ref openSound);
            mBGMVolume = openMusic == 1 ? 0.5f : 0f;
            mSoundEffectVolume = openSound == 1 ? 1f : 0f;
        }
        #endregion

        #region Volume

        public static float BGMVolume
        {
            get { return mBGMVolume; }
            set
            {
                mBGMVolume = value;
                if (!IsNull())
                {
                    Instance.mBaseVolumes[Instance.mSources[(int)SourceDefined.BGM]] = value;
                    Instance.Reposition();
                }
            }
        }

        public static float SoundEffectVolume
        {
            get { return mSoundEffectVolume; }
            set
            {
                mSoundEffectVolume = value;
                if (!IsNull())
                {
                    Instance.UpdateAllNGUIPlaySoundVolume();
                }
            }
        }

        /// <summary>
        /// The master volume; call Reposition to apply a change to the sources playing.
        /// </summary>
        public float TotalVolume
        {
            get { return mTotalVolume; }
            set { mTotalVolume = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Sets every source to its asked volume times TotalVolume.
        /// </summary>
        public void Reposition()
        {
            for (int i = 0; i < mSources.Count; i++)
            {
                AudioSource source = mSources[i];
                float baseVolume;
                if (!mBaseVolumes.TryGetValue(source, out baseVolume))
                {
                    baseVolume = i == (int)SourceDefined.BGM ? mBGMVolume : mSoundEffectVolume;
                }
                source.volume = baseVolume * mTotalVolume;
            }
        }

        /// <summary>
        /// The NGUI click sounds play at SoundEffectVolume.
        /// </summary>
        public void UpdateAllNGUIPlaySoundVolume()
        {
            Object[] playSounds = Resources.FindObjectsOfTypeAll(typeof(UIPlaySound));
            for (int i = 0; i < playSounds.Length; i++)
            {
                UIPlaySound playSound = playSounds[i] as UIPlaySound;
                if (playSound != null)
                {
                    playSound.volume = mSoundEffectVolume;
                }
            }
        }
        #endregion

        #region Sources

        public static int AudioSourceCount
        {
            get { return Instance.mSources.Count; }
        }

        public static void AddSources(int count)
        {
            Instance.AddSourcesOnSelf(count);
        }

        /// <summary>
        /// The music source (the BGM slot).
        /// </summary>
        public static AudioSource PrimarySource
        {
            get { return Instance.mSources[(int)SourceDefined.BGM]; }
        }

        private void AddSourcesOnSelf(int count)
        {
            for (int i = 0; i < count; i++)
            {
                mSources.Add(gameObject.AddComponent<AudioSource>());
            }
        }

        private AudioSource GetSource(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (index >= mSources.Count)
            {
                AddSourcesOnSelf(index + 1 - mSources.Count);
            }
            return mSources[index];
        }

        /// <summary>
        /// A source after the fixed slots that is not playing; a new one when all are busy.
        /// </summary>
        private AudioSource GetFreeSource()
        {
            for (int i = FixedSourceCount; i < mSources.Count; i++)
            {
                if (!mSources[i].isPlaying)
                {
                    return mSources[i];
                }
            }
            AddSourcesOnSelf(1);
            return mSources[mSources.Count - 1];
        }

        private AudioSource Play(AudioSource source, AudioClip clip, bool loop, float volume, float pitch)
        {
            source.Stop();
            source.clip = clip;
            source.loop = loop;
            source.pitch = pitch;
            mBaseVolumes[source] = volume;
            source.volume = volume * mTotalVolume;
            if (clip != null)
            {
                source.Play();
            }
            return source;
        }

        private static float DefaultVolume(SourceDefined source)
        {
            return source == SourceDefined.BGM ? mBGMVolume : mSoundEffectVolume;
        }
        #endregion

        #region Play

        /// <summary>
        /// Loops clip as the music; null stops the music.
        /// </summary>
        public static void PlayLoop(AudioClip clip)
        {
            PlayLoop(clip, SourceDefined.BGM);
        }

        public static AudioSource PlayLoop(AudioClip clip, SourceDefined source)
        {
            return PlayLoop(clip, source, DefaultVolume(source));
        }

        public static AudioSource PlayLoop(AudioClip clip, SourceDefined source, float volume)
        {
            return PlayLoop(clip, (int)source, volume, 1f);
        }

        /// <summary>
        /// Loops clip on the source of that index, adding sources up to it.
        /// </summary>
        public static AudioSource PlayLoop(AudioClip clip, int index, float volume, float pitch)
        {
            AudioSource source = Instance.GetSource(index);
            if (source == null)
            {
                return null;
            }
            return Instance.Play(source, clip, true, volume, pitch);
        }

        public static void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, mSoundEffectVolume, 1f);
        }

        /// <summary>
        /// Plays clip once on a free source; null plays nothing and returns null.
        /// </summary>
        public static AudioSource PlayOneShot(AudioClip clip, float volume, float pitch)
        {
            if (clip == null)
            {
                return null;
            }
            return Instance.Play(Instance.GetFreeSource(), clip, false, volume, pitch);
        }

        /// <summary>
        /// Loops clip on the slot unless the slot is already playing it, so a screen can ask for
        /// its music every time it opens.
        /// </summary>
        public static void PlayOnSafe(AudioClip clip, SourceDefined source)
        {
            if (clip == null)
            {
                return;
            }
            AudioSource audioSource = Instance.GetSource((int)source);
            if (audioSource.clip == clip && audioSource.isPlaying)
            {
                return;
            }
            PlayLoop(clip, source);
        }

        /// <summary>
        /// Same, for a clip of the audio folder (PathDefined "Audio") by file name.
        /// </summary>
        public static void PlayOnSafe(string clipName, SourceDefined source)
        {
            if (string.IsNullOrEmpty(clipName))
            {
                return;
            }
            string path = GameConfigDefined.AudioDir + clipName;
            AudioClip clip = Resources.Load<AudioClip>(path);
            if (clip == null && FileLoader.HasFile(path))
            {
                clip = FileLoader.Load<AudioClip>(path);
            }
            PlayOnSafe(clip, source);
        }

        public static void Stop(SourceDefined source)
        {
            AudioSource audioSource = Instance.GetSource((int)source);
            if (audioSource != null)
            {
                audioSource.Stop();
            }
        }
        #endregion
    }
}
