/*
 * Maps a value in 0..1 to a color along red, orange and green bands, blending each channel with a
 * quadratic ease-in-out curve. ColorGradient picks the band and the position inside it,
 * InterpolateTwoColors eases each channel, and ColorFromDouble clamps the result to a byte.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace LorlaDor
{
    public class JColor
    {
            private static byte ColorFromDouble(double val)
            {
                // Truncates toward zero before clamping, so 254.9 becomes 254 and -3 becomes 0.
                int tmp = (int)val;
                if (tmp > 255) { tmp = 255; }
                if (tmp < 0) { tmp = 0; }
                return (byte)tmp;
            }

            private static double inOutQuad(double n, double x1, double x2)
            {
                // For n = 0, 0.5 and 1 the curve returns x1, the midpoint and x2. Between 0 and
                // 100, n = 0.25 doubles to 0.5 and gives 50 × 0.25 = 12.5.
                n *= 2;
                if (n < 1)
                {
                    return ((x2 - x1) / 2) * Math.Pow(n, 2) + x1;
                }
                else
                {
                    return -((x2 - x1) / 2) * ((n - 1) * (n - 3) - 1) + x1;
                }
            }

            public static Color InterpolateTwoColors(double n, int r1, int g1, int b1, int r2, int g2, int b2)
            {
                return Color.FromArgb(255,
                     ColorFromDouble(inOutQuad(n, r1, r2)),
                     ColorFromDouble(inOutQuad(n, g1, g2)),
                     ColorFromDouble(inOutQuad(n, b1, b2)));
            }


            public static Color ColorGradient(double normalizedPosition)
            {
                // Green appears twice so that the last band is solid green.
                var gradientColorList = new List<Color>() {Colors.Red, Colors.Orange, Colors.Green, Colors.Green};

                List<KeyValuePair<double, double>> rangeList = new List<KeyValuePair<double, double>>();
                rangeList.Add(new KeyValuePair<double, double>(0, 0.3333));
                rangeList.Add(new KeyValuePair<double, double>(0.3333, 0.95));
                rangeList.Add(new KeyValuePair<double, double>(0.95, 1));

                Color startColor = Colors.White;
                Color endColor = Colors.White;
                double n = 0;

                int k = 0;
                foreach(var range in rangeList)
                {
                    var start = range.Key;
                    var end = range.Value;

                    // Bounds are inclusive and later bands overwrite earlier ones, so 0.3333 and
                    // 0.95 fall into the later band. For 0.5, n = (0.5 − 0.3333) / 0.6167 ≈ 0.27
                    // between orange and green, and a value outside 0..1 stays white.
                    if (normalizedPosition>=start && normalizedPosition<=end)
                    {
                        startColor = gradientColorList[k];
                        endColor = gradientColorList[k + 1];
                        n = (normalizedPosition - start) / (end - start);
                    }

                    k++;
                }




                return InterpolateTwoColors(n, startColor.R, startColor.G, startColor.B, endColor.R, endColor.G, endColor.B);
            }



    }
}
