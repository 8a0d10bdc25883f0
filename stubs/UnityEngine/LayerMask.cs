// Stand-in for the engine's LayerMask: a bit mask of layers, and the project's fixed layer table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The built-in layers, then the project's own from 8 up (the names src uses; 8 and 21 are the
        // reef ground layers TransformMarker raycasts against as (1 << 8) | (1 << 21)).
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Beneath Sea Level Layer", "Above Sea Level Layer", "NGUI", "Collider", "Hotspot Layer", "Map Layer",
            "Deep Water Plane Layer", "Reefmap Layer", "Compass Rose Layer", "Sky Layer", "Fish Layer", "Ships",
            "Dive Mode Clickable Layer", "Overview Mode Layer", "Overview Mode Clickable Layer", "Morning Layer",
            "Noon Layer", "Afternoon Layer", "Invisible Layer", "AlwaysVisible Layer", "", "", "", ""
        };

        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(names, layerName);
        }
    }
}
