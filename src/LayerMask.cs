/*
 * Resolves layer names and numbers against the layer list in the SoundBox/ContentInfo resource,
 * passing that list to SagoApp.Content.LayerMask with each call.
 */
using UnityEngine;

namespace SoundBox
{
    public static class LayerMask
    {
        private static string[] Map
        {
            get
            {
                // Map loads the resource again on each access, so every lookup below loads it; if
                // the load fails, the cast gives null and the next line throws.
                var info = Resources.Load("SoundBox/ContentInfo", typeof(ContentInfo)) as ContentInfo;
                return info.TagManager.Layers;
            }
        }
        
        public static int GetMask(params string[] names)
        {
            return SagoApp.Content.LayerMask.GetMask(LayerMask.Map, names);
        }
        
        public static string	LayerToName(int layer)
        {
            return SagoApp.Content.LayerMask.LayerToName(LayerMask.Map, layer);
        }
        
        public static int	NameToLayer(string name)
        {
            return SagoApp.Content.LayerMask.NameToLayer(LayerMask.Map, name);
        }
    }
}
