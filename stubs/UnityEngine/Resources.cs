// Stand-in for the Unity engine's assets (UnityEngine): ScriptableObject, and Resources.Load reading
// Resources/<path>.json shipped beside the game. A plain stand-in of what SoundBox calls.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }

    public static class Resources
    {
        /// <summary>
        /// A new instance of type with its public fields filled from the JSON file, or null where
        /// there is none.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            return (Object)JsonSerializer.Deserialize(File.ReadAllText(file), systemTypeInstance, new JsonSerializerOptions { IncludeFields = true });
        }
    }
}
