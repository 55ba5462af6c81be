using MelroBex;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace acad_bimtools
{
    /// <summary>
    /// Writes objects to XML files and reads them back with XmlSerializer. The type parameter sets
    /// the root element for both directions.
    /// </summary>
    public class XmlParser
    {
        // Serializes an object.
        public static void SerializeElement<T>(T obj, string file)
        {
            // Any failure, such as an unserializable type or an unwritable path, is rethrown as a
            // plain Exception carrying only the original message. An existing file is overwritten.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StreamWriter wr = new StreamWriter(file))
                {
                    serializer.Serialize(wr, obj);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        // Deserializes an xml file
        public static T DeserializeElement<T>(string file)
        {
            // A missing file raises FileNotFoundException with a localized message that includes
            // the path.
            if (File.Exists(file))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StreamReader sr = new StreamReader(file))
                    return (T)serializer.Deserialize(sr);
            }
            else
                throw new FileNotFoundException(string.Format(LocalizationManager.GetString("ErrFileNameNotFound"), file.ToString()));
        }
    }
}
