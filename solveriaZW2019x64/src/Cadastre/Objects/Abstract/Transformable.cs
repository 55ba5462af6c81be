/*
 * Reads rotation, translation and scale out of a raw SVG-style transform attribute for the
 * placeable elements built on it. Each getter runs its own regex, parses only the first match with
 * invariant culture, and ignores parse errors. When the attribute is missing, empty or
 * unparseable, rotation falls back to 0 and translation and scale fall back to null.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects.Abstract
{
    public class Transformable : Placeable
    {
        [XmlAttribute("transform")]
        public string Transform { get; set; }

        public double GetRotation()
        {
            double rotation = 0;
            if (!string.IsNullOrEmpty(Transform))
            {
                // Only the first number after rotate( is read, so a pivot as in rotate(30 5 5) is
                // ignored. The digit class has no exponent, and a match such as 1.2.3 fails to
                // parse and leaves 0.
                var regex = new Regex(@"rotate\(([-+]?[0-9.]+)");
                var match = regex.Match(Transform);
                if (match.Success)
                {
                    try
                    {
                        var angle = double.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                        // Degrees are converted to radians, so rotate(90) gives PI/2, about
                        // 1.5708.
                        rotation = Math.PI * angle / 180;
                    }
                    catch
                    {

                    }
                }
            }
            return rotation;
        }
        public Point GetTranslation()
        {
            Point translation = null;
            if (!string.IsNullOrEmpty(Transform))
            {
                // Both values are required and must be separated by whitespace: translate(10 20)
                // yields (10, 20), while translate(10,20) or translate(10) does not match and
                // returns null.
                var regex = new Regex(@"translate\(\s*([-+]?[0-9]*\.?[0-9]+)\s+([-+]?[0-9]*\.?[0-9]+)\s*\)");
                var match = regex.Match(Transform);
                if (match.Success)
                {
                    try
                    {
                        translation = new Point
                        {
                            X = double.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture),
                            Y = double.Parse(match.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)
                        };
                    }
                    catch
                    {

                    }
                }

            }
            return translation;
        }
        public Point GetScale()
        {
            Point scale = null;
            if (!string.IsNullOrEmpty(Transform))
            {
                // The same two-value rule as translate applies, so scale(2 3) yields (2, 3) and
                // the one-value form scale(2) returns null.
                var regex = new Regex(@"scale\(\s*([-+]?[0-9]*\.?[0-9]+)\s+([-+]?[0-9]*\.?[0-9]+)\s*\)");
                var match = regex.Match(Transform);
                if (match.Success)
                {
                    try
                    {
                        scale = new Point
                        {
                            X = double.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture),
                            Y = double.Parse(match.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)
                        };
                    }
                    catch
                    {

                    }
                }

            }
            return scale;
        }
    }

}
