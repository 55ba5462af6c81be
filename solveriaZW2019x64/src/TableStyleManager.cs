/*
 * Creates named text styles and table styles in a drawing, or returns the existing ones, each
 * inside its own document lock and transaction. If creating a text style throws, the method calls
 * itself again with other fonts, trying the two built-in defaults first and then installed font
 * families, until an attempt succeeds or the attempt counter reaches 20.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.GraphicsInterface;
using System;
using System.Drawing;

namespace acad_bimtools
{
    public class TableColumn
    {
        public int Index { get; set; }
        public string Header { get; set; }
        public string AttrName { get; set; }
    }

    public class StyleManager
    {
        private const string DEFAULT_FONT = "Arial";
        private const string DEFAULT_FONT_2 = "Calibri";

        /// <summary>
        /// An existing style with the same name is returned unchanged, whatever size, font or scale
        /// is requested. After a failure, attempt 0 retries with Arial and attempt 1 with Calibri.
        /// Attempts 2 to 19 use installed font families 2 to 19 in enumeration order. An exception
        /// at attempt 20 is rethrown, wrapping the last error.
        /// </summary>
        public ObjectId CreateTextStyle(Document doc, string name, double fontSize, string fontName = DEFAULT_FONT, bool isBold = false, bool isItalic = false, double scale = 1, int attemptNr = 0)
        {
            ObjectId textStyle = ObjectId.Null;
            try
            {
                using (doc.LockDocument())
                {
                    using (Transaction tx = doc.Database.TransactionManager.StartTransaction())
                    {
                        TextStyleTable tsTbl = (TextStyleTable)tx.GetObject(doc.Database.TextStyleTableId, OpenMode.ForWrite);
                        // Check the TS is already in the drawing
                        if (tsTbl.Has(name))
                        {
                            ObjectId existing = tsTbl[name];
                            // The transaction is aborted because nothing was changed, and the
                            // existing id is returned.
                            tx.Abort();
                            return existing;
                        }
                        // Create our new TextStyleTableRecord...
                        TextStyleTableRecord tsTblRec = new TextStyleTableRecord();
                        tsTblRec.Name = name;
                        tsTblRec.TextSize = fontSize;
                        tsTblRec.XScale = scale;

                        // Get the font - fall back to the default font
                        FontDescriptor desc;
                        try
                        {
                            // A font description that cannot be built falls back to Arial inside
                            // the same attempt, before the outer retry logic is involved.
                            desc = new FontDescriptor(fontName, isBold, isItalic, 0, 0);
                        }
                        catch
                        {
                            desc = new FontDescriptor(DEFAULT_FONT, isBold, isItalic, 0, 0);
                        }

                        tsTblRec.Font = desc;
                        // Try adding the TextStyleTableRecord to the table...
                        tsTbl.Add(tsTblRec);
                        tx.AddNewlyCreatedDBObject(tsTblRec, true);
                        textStyle = tsTblRec.ObjectId;
                        // Commit...
                        tx.Commit();
                        textStyle = tsTblRec.ObjectId;
                    }
                }
            }
            catch (Exception ex)
            {
                if (attemptNr == 0)
                {
                    // The logged font name is the one that just failed, not the one about to be
                    // tried.
                    doc.Editor.WriteMessage("Could not create TextStyle " + fontName);
                    return CreateTextStyle(doc, name, fontSize, DEFAULT_FONT, isBold, isItalic, scale, attemptNr + 1);
                }
                else if (attemptNr == 1)
                {
                    doc.Editor.WriteMessage("Could not create TextStyle " + fontName);
                    return CreateTextStyle(doc, name, fontSize, DEFAULT_FONT_2, isBold, isItalic, scale, attemptNr + 1);
                }
                else if (attemptNr < 20)
                {
                    using (System.Drawing.Text.InstalledFontCollection fontCollection = new System.Drawing.Text.InstalledFontCollection())
                    {
                        FontFamily[] ffs = fontCollection.Families;
                        doc.Editor.WriteMessage("Could not create TextStyle " + fontName);
                        return CreateTextStyle(doc, name, fontSize, ffs[attemptNr].Name, isBold, isItalic, scale, attemptNr + 1);
                    }
                }
                else
                    throw new Exception("Could not create TextStyle " + fontName, ex); // the last attempt's error
            }
            return textStyle;
        }

        /// <summary>
        /// If the name already exists, its id is returned without any changes. Otherwise a style is
        /// created with horizontal and vertical cell margins of 50 drawing units.
        /// </summary>
        public ObjectId CreateTableStyle(Document doc, string styleName)
        {
            ObjectId tableStyleId = ObjectId.Null;
            using (doc.LockDocument())
            {
                using (Transaction tx = doc.Database.TransactionManager.StartTransaction())
                {
                    DBDictionary styleDictionary = (DBDictionary)tx.GetObject(doc.Database.TableStyleDictionaryId, OpenMode.ForRead);
                    if (styleDictionary.Contains(styleName))
                    {
                        tableStyleId = styleDictionary.GetAt(styleName);
                    }
                    else
                    {
                        using (TableStyle bmTableStyle = new TableStyle())
                        {
                            bmTableStyle.HorizontalCellMargin = 50;
                            bmTableStyle.VerticalCellMargin = 50;
                            // The style is posted to the table style dictionary under styleName
                            // and then registered with the transaction, so the commit makes it
                            // permanent.
                            tableStyleId = bmTableStyle.PostTableStyleToDatabase(doc.Database, styleName);
                            tx.AddNewlyCreatedDBObject(bmTableStyle, true);
                        }
                    }
                    tx.Commit();
                }
            }
            return tableStyleId;
        }
    }
}
