using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    /// <summary>
    /// SVG element placed at the x and y attributes.
    /// </summary>
    public class Placeable
    {
        /// <summary>
        /// A missing x or y attribute deserializes as 0.
        /// </summary>
        [XmlAttribute("x")]
        public double X { get; set; }
        [XmlAttribute("y")]
        public double Y { get; set; }
    }
}
