/*
 * Deserializes an SVG use element that refers to a symbol through xlink:href, and gives the symbol
 * id and the placement point, which is x and y plus the element's translation.
 */
using acad_bimtools.Cadastre.Objects.Abstract;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    /// <summary>
    /// SVG use element: a reference to a symbol.
    /// </summary>
    public class Use : Transformable
    {
        [XmlAttribute("href", Namespace = "http://www.w3.org/1999/xlink")]
        public string Href { get; set; }

        public string GetSymbolId()
        {
            // "#sym" gives "sym"; a null Href gives null rather than throwing.
            return Href?.TrimStart('#');
        }

        public Point GetPosition()
        {
            // With no translation, the position is just x and y; with x=5, y=2 and a translation
            // of (10, 20), the result is (15, 22).
            Point translation = GetTranslation() ?? new Point(0, 0);
            return new Point(X + translation.X, Y + translation.Y);
        }
    }
}
