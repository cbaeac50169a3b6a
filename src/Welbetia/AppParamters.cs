/*
 * Keeps the properties loaded from a stream by Init; maintenance mode is on only when the
 * "maintenance" entry equals "1".
 */
using System.IO;

namespace Welbetia
{
    public static class AppParamters
    {
        private static Properties parameters = new Properties();
        public static void Init(Stream stream)
        {
            parameters.Load(stream);
        }

        public static bool IsMaintence
        {
            get
            {
                string temp = parameters.Get("maintenance");
                return temp != null && temp == "1";
            }
        }
    }
}
