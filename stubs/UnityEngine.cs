// Stand-in for the Unity engine: only the object model that the plug-ins and the game stand-ins use.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object { }

    public class Behaviour : Component
    {
        bool on;

        // As Unity does, turning a component on calls its OnEnable message.
        public bool enabled
        {
            get => on;
            set
            {
                if (value && !on) GetType().GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
                on = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object { }

    public class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) => new Font { name = fontnames[0] };
    }
}
