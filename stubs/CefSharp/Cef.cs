// Stand-in for CefSharp (embedded Chromium browser), not served here: a plain stand-in (renderer) that loads no browser engine.
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>
    /// The browser engine's process-wide start and end; here it only records whether it was started.
    /// </summary>
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings, bool shutdownOnProcessExit, bool performDependencyCheck)
        {
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public class CefSettings
    {
        public CefSettings()
        {
            CefCommandLineArgs = new Dictionary<string, string>();
        }

        public string Locale { get; set; }

        public Dictionary<string, string> CefCommandLineArgs { get; private set; }
    }
}
