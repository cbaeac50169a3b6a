using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// The player's settings on this device: music and sound on (1) or off (0). They are kept in
    /// PlayerPrefs; SetOpenAudio changes them in memory and Save writes them out.
    /// </summary>
    public class UserSetting
    {
        private const string OpenMusicKey = "UserSetting_OpenMusic";
        private const string OpenSoundKey = "UserSetting_OpenSound";

        private static UserSetting mInstance;

        private int mOpenMusic;
        private int mOpenSound;

        public static UserSetting Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new UserSetting();
                }
                return mInstance;
            }
        }

        private UserSetting()
        {
            mOpenMusic = LoadFlag(OpenMusicKey);
            mOpenSound = LoadFlag(OpenSoundKey);
        }

        public void GetOpenAudio(ref int openMusic, ref int openSound)
        {
            openMusic = mOpenMusic;
            openSound = mOpenSound;
        }

        public void SetOpenAudio(Audio.SourceDefined srcDef, int isOpen)
        {
            if (srcDef == Audio.SourceDefined.BGM)
            {
                mOpenMusic = isOpen;
            }
            else
            {
                mOpenSound = isOpen;
            }
        }

        public void Save()
        {
            PlayerPrefs.SetString(OpenMusicKey, mOpenMusic.ToString());
            PlayerPrefs.SetString(OpenSoundKey, mOpenSound.ToString());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A flag never saved is on.
        /// </summary>
        private static int LoadFlag(string key)
        {
            int value;
            if (int.TryParse(PlayerPrefs.GetString(key, "1"), out value))
            {
                return value;
            }
            return 1;
        }
    }
}
