/*
 * Maps an SVG circle's cx, cy and r attributes through XmlSerializer and gives its center as a new
 * Point.
 */
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    public class Circle
    {
        [XmlAttribute("cx")]
        public double Cx { get; set; }
        [XmlAttribute("cy")]
        public double Cy { get; set; }
        [XmlAttribute("r")]
        public double R { get; set; }

        public Point GetCenter()
        {
            return new Point(Cx, Cy);
        }
    }
}
