// Stand-in for NJG MiniMap's NJGMapItem: marks an object as a minimap item of a given type.
using UnityEngine;

namespace NJG
{
    public class NJGMapItem : MonoBehaviour
    {
        public enum MapItemType
        {
            marker,
            boat,
            zodiak,
        }

        public MapItemType type;
    }
}
