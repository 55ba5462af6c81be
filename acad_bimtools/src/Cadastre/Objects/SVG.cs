/*
 * Maps the root svg element in the SVG namespace for XML deserialization. It holds the top-level
 * groups, size, view box and units, plus an origin attribute that GetOrigin turns into a point.
 */
using acad_bimtools.Cadastre.Objects.Abstract;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    [XmlRoot("svg", Namespace = "http://www.w3.org/2000/svg", IsNullable = true)]
    public class Svg : Transformable
    {
        #region Properties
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

        /// <summary>
        /// Origin defines global translation of SVG in xml.
        /// </summary>
        [XmlAttribute("origin")]
        public string Origin { get; set; }

        #endregion

        /// <summary>
        /// Expects exactly two numbers separated by one space, so "100 200" gives (100, 200). A
        /// null value or one that splits into any other count gives (0, 0), while a non-numeric
        /// part throws from Parse.
        /// </summary>
        public Point GetOrigin()
        {
            var values = Origin?.Split(new char[] { ' ' }) ?? new string[0];
            if (values.Length == 2)
            {
                return new Point
                {
                    X = double.Parse(values[0], CultureInfo.InvariantCulture),
                    Y = double.Parse(values[1], CultureInfo.InvariantCulture)
                };
            }
            else return new Point() { X = 0, Y = 0 };
        }
    }
}
