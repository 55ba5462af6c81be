/*
 * Writes an object to an XML file and reads one back, using XmlSerializer for the given type.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace acad_bimtools {
  public class XmlParser {
    public static void SerializeElement<T>(T obj, string file) {
      try {
        XmlSerializer xm = new XmlSerializer(typeof(T));
        // StreamWriter creates the file or overwrites an existing one.
        using (StreamWriter wr = new StreamWriter(file)) {
          xm.Serialize(wr, obj);
        }
      } catch (Exception ex) {
        throw new Exception(ex.Message);
      }
    }

    public static T DeserializeElement<T>(string file) {
      // A missing file throws FileNotFoundException with a localized message containing the path,
      // before any serializer is built.
      if (File.Exists(file)) {
        XmlSerializer xm = new XmlSerializer(typeof(T));
        using (StreamReader rd = new StreamReader(file)) {
          return (T)xm.Deserialize(rd);
        }
      } else {
        throw new FileNotFoundException(String.Format(MelroBex.LocalizationManager.GetString("ErrFileNameNotFound"), file.ToString()));
      }
    }

  }

}
