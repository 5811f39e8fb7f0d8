/*
 * Stores a process-wide base path that Initialize sets, and derives a cache folder beneath it.
 */
namespace Calvora.EvtaVel.Iwatch
{
    public static class GlobalConfiguration
    {
        private static string _BasePath;

        public static string BasePath
        {
            get { return _BasePath; }
            private set { _BasePath = value; }
        }

        public static string CachePath
        {
            // Computed on each read; before Initialize runs, BasePath is null and Path.Combine
            // throws. With BasePath "data", this returns "data/iwatchCache", using the platform's
            // separator.
            get { return System.IO.Path.Combine(BasePath, "iwatchCache"); }
        }

        public static string LogsPath
        {
            // This is a fixed relative name and is not combined with BasePath.
            get { return "logs"; }
        }

        public static void Initialize(string basePath)
        {
            BasePath = basePath;
        }
    }
}
