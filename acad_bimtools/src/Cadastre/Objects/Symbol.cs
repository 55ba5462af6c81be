/*
 * Deserializes an SVG symbol element: its id, its desc text, and its path, circle and line
 * children, with each element kind collected into its own list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    /// <summary>
    /// SVG symbol element, drawn as a block.
    /// </summary>
    public class Symbol
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlElement("desc")]
        public string Description { get; set; }
        [XmlElement("path")]
        public List<Path> Paths { get; set; }
        [XmlElement("circle")]
        public List<Circle> Circles { get; set; }
        [XmlElement("line")]
        public List<Line> Lines { get; set; }
    }
}
