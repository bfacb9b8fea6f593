/*
 * Exposes Unity's built-in colors as static readonly fields under one class.
 */
using UnityEngine;

namespace CUtils
{
    public class ColorUtils
    {
        public static readonly Color Clear = Color.clear;
        public static readonly Color White = Color.white;
        public static readonly Color Black = Color.black;
        public static readonly Color Grey = Color.grey;
        public static readonly Color Red = Color.red;
        public static readonly Color Blue = Color.blue;
        public static readonly Color Green = Color.green;
    }
}
