using acad_bimtools.Cadastre.Objects.Abstract;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    /// <summary>
    /// SVG text element.
    /// </summary>
    public class Label : Transformable
    {
        /// <summary>
        /// Attribute id, for parcel texts the parcel id.
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }
        /// <summary>
        /// Parsed as a double; a missing font-size attribute leaves it at 0.
        /// </summary>
        [XmlAttribute("font-size")]
        public double FontSize { get; set; }
        /// <summary>
        /// start, middle or end
        /// </summary>
        [XmlAttribute("text-anchor")]
        public string HorizontalAnchor { get; set; }
        /// <summary>
        /// baseline, middle or hanging
        /// </summary>
        [XmlAttribute("dominant-baseline")]
        public string VerticalAnchor { get; set; }
        /// <summary>
        /// The element's text content is the label string itself.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }
}
