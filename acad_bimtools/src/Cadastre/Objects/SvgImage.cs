/*
 * Deserializes an SVG image element's xlink:href and resolves it to a local file: only the
 * file-name part of the href is kept and looked up in the settings' files folder.
 */
using acad_bimtools.Cadastre.Objects.Abstract;
using System.IO;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    /// <summary>
    /// SVG image element; the image is downloaded beside the SVG.
    /// </summary>
    public class SvgImage : Transformable
    {
        [XmlAttribute("href", Namespace = "http://www.w3.org/1999/xlink")]
        public string Href { get; set; }

        /// <summary>
        /// A null Href gives an empty name; an href of "a/b/c.png" gives "c.png".
        /// </summary>
        public string ImageFile => System.IO.Path.GetFileName(Href ?? "");

        public string ImageFilePath => System.IO.Path.Combine(Settings.Instance.FilesDir, ImageFile);

        public bool ImageFilePathExists => !string.IsNullOrEmpty(ImageFile) && File.Exists(ImageFilePath);
    }
}
