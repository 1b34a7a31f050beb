/*
 * Builds Unity colors from packed hex integers. The int overload reads 0xRRGGBB and makes the
 * color opaque, while the uint overload reads 0xAARRGGBB.
 */
using UnityEngine;

namespace SysaNex {
    public static class ColorUtils {
        public static Color FromHEX(int hex) {
            var r = ((hex & 0xFF0000) >> 16) / 255f;
            var g = ((hex & 0x00FF00) >> 8) / 255f;
            var b = (hex & 0x0000FF) / 255f;
            return new Color(r, g, b, 1);
        }
        public static Color FromHEX(uint hex) {
            // For example, 0x80FF0000 gives alpha 128/255, about 0.5, with full red.
            var a = ((hex & 0xFF000000) >> 24) / 255f;
            var r = ((hex & 0x00FF0000) >> 16) / 255f;
            var g = ((hex & 0x0000FF00) >> 8) / 255f;
            var b = ((hex & 0x000000FF) >> 0) / 255f;
            return new Color(r, g, b, a);
        }
    }
}
