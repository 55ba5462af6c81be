/*
 * Maps an SVG g element for XmlSerializer. Drawing attributes such as layer, line style, weight,
 * colour, text style and pen sit on the group, and child shapes land in one list per element name.
 * Nested g elements recurse into Groups, so the whole drawing is reached by descending through
 * Groups.
 */
using acad_bimtools.Cadastre.Objects.Abstract;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    [Serializable]
    public class Group : Transformable
    {
        [XmlElement("g")]
        public List<Group> Groups { get; set; }
        [XmlAttribute("layer")]
        public string Layer { get; set; }
        [XmlAttribute("line-style")]
        public string LineStyle { get; set; }
        /// <summary>
        /// Value-typed attributes keep 0 or false when absent, and a non-integer value here makes
        /// deserialization throw.
        /// </summary>
        [XmlAttribute("ADlineWeight")]
        public int LineWeight { get; set; }
        [XmlAttribute("ADcolor")]
        public string Color { get; set; }
        [XmlAttribute("text-style")]
        public string TextStyle { get; set; }
        [XmlAttribute("font-size")]
        public double FontSize { get; set; }
        [XmlAttribute("font-name")]
        public string FontName { get; set; }
        [XmlAttribute("is-bold")]
        public bool IsBold { get; set; }
        [XmlAttribute("is-italic")]
        public bool IsItalic { get; set; }
        [XmlAttribute("RApen")]
        public int Pen { get; set; }
        [XmlElement("path")]
        public List<Path> Paths { get; set; }
        [XmlElement("line")]
        public List<Line> Lines { get; set; }
        [XmlElement("symbol")]
        public List<Symbol> Symbols { get; set; }
        [XmlElement("use")]
        public List<Use> Uses { get; set; }
        [XmlElement("text")]
        public List<Label> Labels { get; set; }
        [XmlElement("image")]
        public List<SvgImage> Images { get; set; }
    }
}
