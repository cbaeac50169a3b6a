namespace CardDefense
{
    /// <summary>
    /// One shared plain (non-component) instance of T. Instance makes it on first use; Init makes a
    /// fresh one, replacing the old (e.g. each battle gets its own FightInput).
    /// </summary>
    public abstract class Singleton<T> where T : class, new()
    {
        private static T _Instance;

        public static T Instance
        {
            get
            {
                if (_Instance == null)
                {
                    Init();
                }
                return _Instance;
            }
        }

        public static void Init()
        {
            _Instance = new T();
        }

        public static bool IsNull()
        {
            return _Instance == null;
        }
    }
}
