/*
 * Keeps one lazily built object per closed type T: the first Instance read constructs it with T's
 * parameterless constructor, and every later read returns that same stored object.
 */
namespace Renmeto
{
    /// <summary>
    /// 單例基類（非 MonoBehaviour），第一次取用 Instance 時以無參數建構子建立唯一實體
    /// </summary>
    /// <typeparam name="T">單例類型</typeparam>
    public abstract class ASingleton<T> where T : class, new()
    {
        private static T _Instance;

        /// <summary>
        /// 唯一實體，第一次取用時才建立
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new T();
                }
                return _Instance;
            }
        }

        protected ASingleton()
        {
        }
    }
}
