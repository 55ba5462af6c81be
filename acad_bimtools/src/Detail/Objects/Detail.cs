/*
 * XML-deserialized detail description: its id, its name, and layer names wrapped in Layers/Layer
 * elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace acad_bimtools.Detail.Objects
{
    public class Detail
    {
        public string Id { get; set; }

        public string Name { get; set; }

        [XmlArray("Layers")]
        [XmlArrayItem("Layer")]
        public List<string> Layers { get; set; }

        public Detail() { }

    }
}
