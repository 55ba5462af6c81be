/*
 * Reads an SVG-style transform attribute and pulls rotation, translation and scale out of it with
 * regular expressions. Each getter scans the whole string on its own and uses only the first
 * matching function. Numbers are parsed with the invariant culture, so a decimal point works under
 * any locale. Missing or unparsable values never throw: rotation falls back to zero, and
 * translation and scale fall back to null, so callers must check for null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Windows.Media;

namespace acad_bimtools.Cadastre.Objects.Abstract
{
    public class Transformable : Placeable
    {
        /// <summary>
        /// Raw attribute text, for example "translate(10, 20) rotate(45)"; it may be null or empty
        /// when the element has no transform.
        /// </summary>
        [XmlAttribute("transform")]
        public string Transform { get; set; }

        /// <summary>
        /// Converts the first rotate( angle from degrees to radians, so rotate(90) gives π/2. Only
        /// the first number is captured, and a string the pattern accepts but Parse rejects, such
        /// as 1.2.3, leaves zero.
        /// </summary>
        public double GetRotation()
        {
            double rotation = 0;
            if (!string.IsNullOrEmpty(Transform))
            {
                var mrotation = Regex.Match(Transform, "rotate\\(([-+]?[0-9.]+)");
                if (mrotation.Success)
                {
                    try
                    {
                        double deg = double.Parse(mrotation.Groups[1].Value, CultureInfo.InvariantCulture);
                        rotation = Math.PI * deg / 180;
                    }
                    catch
                    {

                    }
                }
            }
            return rotation;
        }
        /// <summary>
        /// Needs two numbers separated by whitespace or a comma, so a one-argument translate(5)
        /// does not match and returns null.
        /// </summary>
        public Point GetTranslation()
        {
            Point translation = null;
            if (!string.IsNullOrEmpty(Transform))
            {
                // translate(0, -1185.4330)
                // translate(-882.7362, 0)
                var match = Regex.Match(Transform, @"translate\(\s*([-+]?[0-9]*\.?[0-9]+)\s*[\s,]\s*([-+]?[0-9]*\.?[0-9]+)\s*\)");
                if (match.Success)
                {
                    try
                    {
                        translation = new Point()
                        {
                            X = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture),
                            Y = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)
                        };
                    }
                    catch
                    {

                    }
                }
            }
            return translation;
        }
        /// <summary>
        /// Uses the same two-number pattern as translation, so a uniform scale(2) returns null
        /// rather than (2, 2).
        /// </summary>
        public Point GetScale()
        {
            Point scale = null;
            if (!string.IsNullOrEmpty(Transform))
            {
                var match = Regex.Match(Transform, @"scale\(\s*([-+]?[0-9]*\.?[0-9]+)\s*[\s,]\s*([-+]?[0-9]*\.?[0-9]+)\s*\)");
                if (match.Success)
                {
                    try
                    {
                        scale = new Point()
                        {
                            X = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture),
                            Y = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)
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
