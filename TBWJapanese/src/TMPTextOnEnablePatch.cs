/*
 * Hooks the OnEnable method of both TextMeshPro text component types with a Harmony postfix, so
 * that each time such a component is enabled, its current font is passed to FontSetup.AddFallback.
 * Each type is patched on its own, and failures are only traced, so one failing hook doesn't stop
 * the other.
 */
using System;
using HarmonyLib;
using TMPro;

namespace TBWJapanese
{
    internal static class TMPTextOnEnablePatch
    {
        internal static void Apply(Harmony harmony)
        {
            PatchOnEnable(harmony, typeof(TextMeshProUGUI));
            PatchOnEnable(harmony, typeof(TextMeshPro));
        }

        private static void PatchOnEnable(Harmony harmony, Type type)
        {
            try
            {
                var m = AccessTools.Method(type, "OnEnable");
                // AccessTools.Method returns null when the method isn't found, so that type is
                // skipped rather than patched.
                if (m == null)
                {
                    Plugin.Trace("OnEnable が見つからない: " + type.Name);
                    return;
                }
                harmony.Patch(m,
                    postfix: new HarmonyMethod(AccessTools.Method(typeof(TMPTextOnEnablePatch), nameof(Postfix))));
                Plugin.Trace("OnEnable をフック: " + type.Name);
            }
            catch (Exception e)
            {
                Plugin.Trace("OnEnable フックで例外(" + type.Name + "): " + e.Message);
            }
        }

        /// <summary>
        /// Harmony fills __instance with the enabled component by parameter name. Exceptions are
        /// swallowed so a fallback error never breaks enabling the text.
        /// </summary>
        private static void Postfix(TMP_Text __instance)
        {
            try
            {
                if (__instance != null)
                    FontSetup.AddFallback(__instance.font);
            }
            catch {}
        }
    }
}
