// Stand-in for BepInEx 5: the plug-in attributes, BaseUnityPlugin with its logger, and the loader's part of the
// Chainloader (load each plug-in DLL, create its plug-in classes and call Awake as Unity would).
using System;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        // The stand-in loader takes the plug-ins in the order it is given, so the dependency only marks it.
        public BepInDependency(string guid) { }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin() { Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name); }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public string SourceName { get; }
        public void LogInfo(object data) => Console.WriteLine("[Info   :" + SourceName + "] " + data);
        public void LogError(object data) => Console.WriteLine("[Error  :" + SourceName + "] " + data);
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        static readonly ManualLogSource Log = new ManualLogSource("BepInEx");

        // Loads the plug-in DLLs in the order given; a failure in one is logged and the next still loads.
        public static void LoadPlugins(params string[] paths)
        {
            foreach (string path in paths)
            {
                try
                {
                    foreach (Type type in Assembly.LoadFrom(path).GetTypes().Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null))
                    {
                        Log.LogInfo("Loading [" + type.GetCustomAttribute<BepInPlugin>().Name + "]");
                        object plugin = Activator.CreateInstance(type, true);
                        type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
                    }
                }
                catch (Exception e)
                {
                    Log.LogError("Error loading " + path + ": " + (e is TargetInvocationException ? e.InnerException : e));
                }
            }
        }
    }
}
