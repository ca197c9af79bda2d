/*
 * Static colour conversions between RGB and HSV, plus HSV to System.Drawing.Color. RGB2HSV returns
 * hue in degrees, while HSV2RGB takes hue as a fraction of a turn. A hue from RGB2HSV must be
 * divided by 360 before it is passed back.
 */
using System;
using System.Linq;
using System.Drawing;
using SlimDX;

namespace RenderHeads.GPUImage
{
    public class Utility
    {
        public static Vector4 RGB2HSV(float r, float g, float b)
        {
            // X holds hue, Y saturation, Z value, and W is always 0.
            Vector4 hsv;
           
	        float minVal = Math.Min(r, Math.Min(g, b));
	        float maxVal = Math.Max(r, Math.Max(g, b));
	        float delta = maxVal - minVal;

            hsv.W = 0.0f;
            hsv.Z = maxVal;
	        hsv.Y = 0f;
            hsv.X = 0.0f;

            if (maxVal > 0.0f)
            {
                hsv.Y = (delta / maxVal);
            }
	        
            // For grey (delta 0), hue stays 0.
            if (delta > 0.0f)
            {
		        // The != tests make exactly one branch fire when delta is above 0, even if two
		        // channels tie for the maximum. Example: (1, 0.5, 0) gives 0.5, which becomes 30
		        // degrees. This overload does not wrap, so (1, 0, 0.5) gives -30.
		        if (maxVal == r && maxVal != g) hsv.X += (g - b) / delta;
		        if (maxVal == g && maxVal != b) hsv.X += (2.0f + (b - r) / delta);
		        if (maxVal == b && maxVal != r) hsv.X += (4.0f + (r - g) / delta);
		        hsv.X = hsv.X * 60.0f;
	        }

            return hsv;
        }

        public static void RGB2HSV(float r, float g, float b, out float h, out float s, out float v)
        {
            float minVal = Math.Min(r, Math.Min(g, b));
            float maxVal = Math.Max(r, Math.Max(g, b));
            float delta = maxVal - minVal;

            v = maxVal;
            s = 0.0f;

            if (maxVal > 0.0f)
            {
                s = (delta / maxVal);
            }

            h = 0.0f;

            if (delta > 0.0f)
            {
                if (maxVal == r && maxVal != g) h += (g - b) / delta;
                if (maxVal == g && maxVal != b) h += (2.0f + (b - r) / delta);
                if (maxVal == b && maxVal != r) h += (4.0f + (r - g) / delta);
                h = h * 60.0f;
            }

            while (h < 0.0f) h += 360f;

            if (h >= 360f)
            {
                h = h % 360.0f;
            }
        }

        public static Vector4 HSV2RGB(float h, float s, float v)
        {
            Vector3 rgb = new Vector3(v, v, v);

            if (s != 0.0f)
            {
                // The hue fraction picks one of six sectors. Example: h = 0.5 gives sector 3; with
                // s = 1 and v = 1 that is (0, 1, 1), cyan.
                float hh = h * 6.0f;
                float hhi = (float)Math.Floor(hh);
                float p = v * (1.0f - s);
                float q = v * (1.0f - s * (hh - hhi));
                float t = v * (1.0f - s * (1.0f - (hh - hhi)));

                if (hhi == 0f)
                {
                    rgb = new Vector3(v, t, p);
                }
                else if (hhi == 1f)
                {
                    rgb = new Vector3(q, v, p);
                }
                else if (hhi == 2f)
                {
                    rgb = new Vector3(p, v, t);
                }
                else if (hhi == 3f)
                {
                    rgb = new Vector3(p, q, v);
                }
                else if (hhi == 4f)
                {
                    rgb = new Vector3(t, p, v);
                }
                else
                {
                    rgb = new Vector3(v, p, q);
                }
            }

            return new Vector4(rgb.X, rgb.Y, rgb.Z, 1f);
        }

        public static Color HSV2Color(float h, float s, float v)
        {
            Vector4 rgb = HSV2RGB(h, s, v);
            // Truncates rather than rounds; for example, 0.999 becomes 254. Channels outside 0..1
            // make Color.FromArgb throw, and alpha is 255.
            return Color.FromArgb((int)(rgb.X * 255), (int)(rgb.Y * 255), (int)(rgb.Z * 255));
        }
    }

}
