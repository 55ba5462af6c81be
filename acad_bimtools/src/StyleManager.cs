/*
 * Creates named text and table styles in a drawing, or returns the id of a style that already has
 * that name. Each method locks the document and works in a single transaction. Text style creation
 * retries after a failure with a chain of fallback fonts, passing an attempt counter through
 * recursive calls.
 */
using System;
using System.Drawing.Text;

using System.Drawing;
using System.Linq;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.GraphicsInterface;

namespace acad_bimtools {
  public class StyleManager {
    private const string DEFAULT_FONT = "Arial";

    public StyleManager() { 
    }

    private const string DEFAULT_FONT_2 = "Calibri";

    /// <summary>
    /// If the name is already taken, the existing id is returned and the other arguments are
    /// ignored. On an exception the method calls itself again: attempt 0 retries with DEFAULT_FONT,
    /// attempt 1 with DEFAULT_FONT_2, and attempts 2 to 19 with the installed font family whose
    /// index equals the attempt number. At attempt 20 it throws, with the last error as the inner
    /// exception.
    /// </summary>
    public ObjectId CreateTextStyle(Document doc, String name, double fontSize, string fontName = DEFAULT_FONT, bool isBold = false, bool isItalic = false, double scale = 1.0, int attemptNr = 0) {
      ObjectId retId = ObjectId.Null;
      try {
        using (doc.LockDocument()) {
          using (Transaction tr = doc.Database.TransactionManager.StartTransaction()) {
            TextStyleTable tab = tr.GetObject(doc.Database.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
            if (tab.Has(name)) {
              ObjectId textStyleId = tab[name];
              // Aborting leaves the table untouched, and the returned id stays usable after the
              // transaction ends.
              tr.Abort();
              return textStyleId;
            }

            TextStyleTableRecord record = new TextStyleTableRecord();
            record.Name = name;
            record.TextSize = fontSize;
            record.XScale = scale;

            FontDescriptor fontDescriptor;
            // A font name that the descriptor rejects falls back to DEFAULT_FONT here, without
            // starting the outer retry chain.
            try {
              fontDescriptor = new FontDescriptor(fontName, isBold, isItalic, 0, 0);
            } catch {
              fontDescriptor = new FontDescriptor(DEFAULT_FONT, isBold, isItalic, 0, 0);
            }
            record.Font = fontDescriptor;

            tab.Add(record);
            tr.AddNewlyCreatedDBObject(record, true);
            retId = record.ObjectId;
            tr.Commit();
          }
        }
      } catch (Exception ex) {
        if (attemptNr == 0) {
          // Each message names the font that just failed, not the font about to be tried.
          doc.Editor.WriteMessage("Could not create TextStyle " + fontName);
          return CreateTextStyle(doc, name, fontSize, DEFAULT_FONT, isBold, isItalic, scale, 1);
        } else if (attemptNr == 1) {
          doc.Editor.WriteMessage("Could not create TextStyle " + fontName);
          return CreateTextStyle(doc, name, fontSize, DEFAULT_FONT_2, isBold, isItalic, scale, 2);
        } else if (attemptNr < 20) {
          using (var installedFontCollection = new InstalledFontCollection()) {
            var fontFamilies = installedFontCollection.Families;

            doc.Editor.WriteMessage("Could not create TextStyle " + fontName);
            return CreateTextStyle(doc, name, fontSize, fontFamilies[attemptNr].Name, isBold, isItalic, scale, attemptNr + 1);
          }
        } else {
          throw new Exception("Could not create TextStyle " + fontName, ex);
        }
      }
      return retId;
    }

    public ObjectId CreateTableStyle(Document doc, String styleName) {
      ObjectId tableStyleId = ObjectId.Null;
      using (doc.LockDocument()) {
        using (Transaction tr = doc.Database.TransactionManager.StartTransaction()) {
          DBDictionary tsd = tr.GetObject(doc.Database.TableStyleDictionaryId, OpenMode.ForRead) as DBDictionary;

          if (tsd.Contains(styleName)) {
            tableStyleId = tsd.GetAt(styleName);
          } else {
            using (TableStyle ts = new TableStyle()) {
              // Only new table styles get cell margins of 50 in both directions; an existing style
              // keeps its own margins.
              ts.HorizontalCellMargin = 50;
              ts.VerticalCellMargin = 50;
              // Adds the style to the database under styleName and returns its id; the transaction
              // then takes charge of the new object.
              tableStyleId = ts.PostTableStyleToDatabase(doc.Database, styleName);
              tr.AddNewlyCreatedDBObject(ts, true);
            }
          }
          tr.Commit();
        }
      }
      return tableStyleId;
    }
  }
}
