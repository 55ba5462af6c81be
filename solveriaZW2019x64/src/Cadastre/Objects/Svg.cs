/*
 * Root of the deserialized SVG document in the SVG namespace, holding the top-level groups and the
 * page size, view box, units and origin text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Xml;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    [XmlRoot("svg", Namespace = "http://www.w3.org/2000/svg", IsNullable = true)]
    public class Svg : Abstract.Transformable
    {
        [XmlElement("g")]
        public List<Group> Groups { get; set; }
        [XmlAttribute("width")]
        public double Width { get; set; }
        [XmlAttribute("height")]
        public double Height { get; set; }
        [XmlAttribute("viewBox")]
        public string ViewBox { get; set; }
        [XmlAttribute("units")]
        public double Units { get; set; }
        [XmlAttribute("origin")]
        public string Origin { get; set; }
        /// <summary>
        /// Origin must hold exactly two space-separated values: 100.5 200 gives (100.5, 200), while
        /// a comma, a doubled space or a single value falls back to (0, 0). A null Origin throws,
        /// and a malformed number throws FormatException.
        /// </summary>
        public Point GetOrigin()
        {
            string[] parts = Origin.Split(' ');
            if (parts.Length == 2)
            {
                double x = double.Parse(parts[0], CultureInfo.InvariantCulture);
                double y = double.Parse(parts[1], CultureInfo.InvariantCulture);
                return new Point {X = x, Y = y };
            }
            return new Point { X = 0, Y = 0 };
        }
    }
}
