/*
 * Sets up TBWJapanese when BepInEx calls Awake: it keeps the logger for Trace, points DataDir at
 * the DLL's folder before UiText.Load runs, then installs both groups of Harmony patches. A Trace
 * call before Awake logs nothing, as _log is still null.
 */
using System.IO;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace TBWJapanese
{
    // BepInEx が最初に呼ぶ入口。表の読み込みと各フックをここで始める。
    [BepInPlugin(Guid, "TBWJapanese", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        internal const string Guid = "tbw.japanese";
        static ManualLogSource _log;

        // 表 (ui_*.json) を置く場所。プラグインの DLL と同じフォルダ。
        internal static string DataDir;

        void Awake()
        {
            _log = Logger;
            DataDir = Path.GetDirectoryName(typeof(Plugin).Assembly.Location);
            UiText.Load();
            var harmony = new Harmony(Guid);
            UiTextPatches.Apply(harmony);
            TMPTextOnEnablePatch.Apply(harmony);
        }

        internal static void Trace(string message)
        {
            _log?.LogInfo(message);
        }
    }
}
