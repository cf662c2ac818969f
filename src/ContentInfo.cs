/*
 * Empty subclass of the app content info, with a parameterless constructor.
 */
using UnityEngine;

namespace SoundBox
{
    public class ContentInfo : SagoApp.Content.ContentInfo
    {
        public ContentInfo()
        {
        }
    }
}
