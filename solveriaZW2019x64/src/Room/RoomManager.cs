/*
 * Tags closed polylines as rooms and lists them in tables, keeping each tag's area text and each
 * table's rows tied to their curves. InsertRoomTag builds or reuses a block definition for the
 * current scale, picks the lowest free two-digit number on the chosen level, fills the attributes,
 * stamps the polyline with a GUID in XData and records the link from curve to area attribute.
 * CreateRoomTable gathers one level's tags into a Table whose cells are fields pointing at those
 * attributes and curves. Two static maps, shared by every open document, hold these links as
 * in-session ObjectId pointers; UpdateExtensionDictionary persists them as handle text in Xrecords
 * on model space's extension dictionary, and ReloadExtensionDictionary reads them back. The
 * ObjectModified handler, subscribed both on insertion and on reload, rewrites the area attribute
 * and refills every tracked table whenever a tracked curve changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using static MelroBex.LocalizationManager;
using acad_bimtools.Common;
using acad_bimtools.Utils;
using acad_bimtools.Properties;

namespace acad_bimtools.Room
{
    using Settings = acad_bimtools.Properties.Settings;

    /// <summary>
    /// Instances carry a BlockManager for building attribute definitions. The curve and table
    /// links, the change handler and their persistence are static, so they outlive any single
    /// instance.
    /// </summary>
    public class RoomManager
    {
        /// <summary>
        /// Name of the object context collection for annotation scales. Its current context is
        /// added to annotative tag references when they are inserted.
        /// </summary>
        const string annoScalesDict = "ACDB_ANNOTATIONSCALES";

        private string roomBlock;
        /// <summary>
        /// Used by GetRoomTagBlockId to add each attribute definition to a newly created tag block.
        /// </summary>
        private BlockManager blockManager;
        /// <summary>
        /// Registered application name for the polyline GUID stored as XData. FillRoomTableData
        /// searches under this name when a tag's curve has to be found by GUID.
        /// </summary>
        private static string appName = "BT_ROOM_APP";
        // For each curve ID we store the ID of its area attribute.
        static Dictionary<IntPtr, IntPtr> mCurveIdToTextRefId = new Dictionary<IntPtr, IntPtr>();
        // For each table ID we store the table data.
        static Dictionary<ObjectId, TableData> mTables = new Dictionary<ObjectId, TableData>();

        public RoomManager(string roomBlock)
        {
            this.roomBlock = roomBlock;
            this.blockManager = new BlockManager();
        }

        public void InsertNewRoomTag(Document doc, ObjectId curveId, string blockName)
        {
            
        }

        /// <summary>
        /// Gives the polyline a fresh GUID as XData under appName and returns it, so a tag can
        /// later find its curve by scanning XData. The app name is registered first, because XData
        /// under an unregistered name is rejected. Setting XData that starts with this app name
        /// replaces any earlier data under that name, so the curve keeps one GUID: the latest.
        /// </summary>
        public String AttachNewGUIDToPolyline(Polyline poly, Transaction tr)
        {
            // First make sure the app name we are going to use is
            // actually registered
            EnsureApplicationRegistration(poly.Database);

            // Create a new GUID
            String guid = Guid.NewGuid().ToString();

            // Create a new result buffer containing our app's identifier
            // and the GUID
            ResultBuffer rb = new ResultBuffer(
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, guid)
                );

            // Open the entity for write if necessary, then
            // attach the XData to it
            if (!poly.IsWriteEnabled)
            {
                // InsertRoomTag opens the curve for read, so it must be upgraded before the XData
                // is written.
                poly.UpgradeOpen();
            }
            poly.XData = rb;
            return guid;
        }

        /// <summary>
        /// Adds appName to the RegApp table if it is missing, using its own transaction. When
        /// called from InsertRoomTag, this transaction nests inside the outer one, so the new
        /// record is kept only if the outer transaction commits too.
        /// </summary>
        public void EnsureApplicationRegistration(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                RegAppTable rat = (RegAppTable)tr
                    .GetObject(db.RegAppTableId, OpenMode.ForRead);

                // The table is upgraded to write only when the name is absent, so repeated calls
                // leave the drawing untouched.
                if (!rat.Has(appName))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = appName;
                    rat.Add(ratr);
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }

                tr.Commit();
            }
        }

        // Automatické číslování místností - dle již stávajících
        public void InsertRoomTag(Document doc, ObjectId curveId, string blockName)
        {
            // Get settings
            Settings settings = Settings.Default;
            // Tags one closed polyline in several steps. It prompts for the room name and the
            // level, and ensures the text style, layer and block definition for the current scale
            // exist. It then picks the next free number, inserts and fills the block reference,
            // and lets the user place it with a jig. All of this is written in this one
            // transaction, which is committed only after the jig succeeds. A cancelled prompt
            // returns before Commit, so disposing the transaction undoes what was added.
            // App.roomLevel, however, keeps a level that was already confirmed.
            using (Transaction tr =
                doc.Database.TransactionManager.StartTransaction())
            {
                // Open curve, check if closed
                Polyline curve =
                    tr.GetObject(curveId, OpenMode.ForRead)
                      as Polyline;

                // Only closed polylines can be tagged. An open one ends the command with a
                // localized message.
                if (!curve.Closed)
                {
                    throw new Exception("\n" + GetString("ErrRoomTagCurveNotClosed"));
                }

                // Prompt for room name
                PromptStringOptions pStrOptsName =
                          new PromptStringOptions("\n" + GetString("PromptRoomNumber"));
                pStrOptsName.AllowSpaces = true;
                pStrOptsName.UseDefaultValue = true;
                // The name defaults to the localized word for room, and spaces are allowed so
                // multi-word names are accepted.
                pStrOptsName.DefaultValue = GetString("Room");
                PromptResult pResName = doc.Editor.GetString(pStrOptsName);
                if (pResName.Status != PromptStatus.OK)
                    return;

                // Prompt for Level number
                PromptStringOptions pStrOptsLevel =
                          new PromptStringOptions("\n"+GetString("PromptLevelNumber"));
                pStrOptsLevel.UseDefaultValue = true;
                // The last used level is offered as the default. A confirmed answer becomes the
                // default for the next tag and for CreateRoomTable.
                pStrOptsLevel.DefaultValue = App.roomLevel;
                PromptResult pResLevel = doc.Editor.GetString(pStrOptsLevel);
                if (pResLevel.Status != PromptStatus.OK)
                    return;
                App.roomLevel = pResLevel.StringResult;

                StyleManager styleManager = new StyleManager();
                // The style name and height follow the Scale setting: with Scale 50 the style is
                // BT_50 with a text height of 150.
                ObjectId textStyleId = styleManager.CreateTextStyle(doc, "BT_"+settings.Scale, settings.Scale*3, settings.Font, false, false, settings.WidthFactor, 0);
                LayerManager layerManager = new LayerManager();
                ObjectId layerId = layerManager.CreateLayer(doc, "BT_"+GetString("RoomTagBlock"), Color.FromColorIndex(ColorMethod.ByLayer, 131), LineWeight.LineWeight015, false, false);
                
                BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;

                // Returns the existing definition for this scale or builds a new one, so tags made
                // at different scales use different blocks.
                ObjectId roomTagBlockId = GetRoomTagBlockId(blockName, bt, tr, layerId, textStyleId);

                BlockTableRecord blockTableRecord = tr.GetObject(roomTagBlockId, OpenMode.ForRead) as BlockTableRecord;

                // get room number
                int roomNumber = GetRoomNumber(pResLevel.StringResult, blockTableRecord, tr);


                // open the active BlockTableRecord (model space or a layout)
                var activeSpace = tr.GetObject(doc.Database.CurrentSpaceId,
                  OpenMode.ForWrite);

                using (var model = tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord)
                {
                    var curveIdPtr = curve.Id.OldIdPtr.ToString();

                    var curveArea = curve.Area;


                    // Removing before adding keeps one subscription per database however often
                    // tags are inserted, because delegates for the same static method compare
                    // equal.
                    doc.Database.ObjectModified -= new ObjectEventHandler(ObjectModified); // listen once
                    doc.Database.ObjectModified += new ObjectEventHandler(ObjectModified);

                    // The reference starts at the origin and is then moved into the current UCS,
                    // so its axes match the UCS before the jig positions it.
                    BlockReference blockReference = new BlockReference(new Point3d(), blockTableRecord.ObjectId);

                    blockReference.TransformBy(doc.Editor.CurrentUserCoordinateSystem);

                    model.AppendEntity(blockReference); // Append blockreference

                    tr.AddNewlyCreatedDBObject(blockReference, true);

                    // Annotative definitions get the current annotation scale context. Any other
                    // reference is set to unit scale and made invisible before being handed to the
                    // jig.
                    if (blockTableRecord.Annotative == AnnotativeStates.True)
                    {
                        ObjectContextCollection contextCollection = doc.Database.ObjectContextManager.GetContextCollection(annoScalesDict);
                        blockReference.AddContext(contextCollection.CurrentContext);
                    } else
                    {
                        blockReference.ScaleFactors = new Scale3d(1);
                        blockReference.Visible = false;
                    }

                    // Maps each new attribute reference's id to its definition's id. The jig
                    // receives this map along with the reference.
                    Dictionary<ObjectId, ObjectId> contextedAttributes = new Dictionary<ObjectId, ObjectId>();

                    if (blockTableRecord.HasAttributeDefinitions)
                    {
                        foreach (ObjectId subId in blockTableRecord)
                        {
                            AttributeDefinition subAtt =
                              tr.GetObject(subId, OpenMode.ForRead) as AttributeDefinition;

                            // Constant definitions need no reference, so only variable attributes
                            // are created and filled.
                            if (subAtt != null && subAtt.Constant == false)
                            {

                                AttributeReference attributeReference = new AttributeReference();
                                
                                // Copies the definition's properties and places the attribute
                                // through the reference's transform, so it keeps its offset from
                                // the insertion point.
                                attributeReference.SetAttributeFromBlock(subAtt, blockReference.BlockTransform);
                                attributeReference.TextString = subAtt.TextString;
                                ObjectId objectId;

                                switch (subAtt.Tag)
                                {
                                    case "PLOCHA_MISTNOSTI":
                                            // The area is divided by 1,000,000, treating drawing
                                            // units as millimetres. For example, 12,500,000 units²
                                            // gives 12.5, shown as 12.50 m² in the current
                                            // culture's number format.
                                            double area = curve.Area / 1000000;
                                            attributeReference.TextString = area.ToString("N2")+" m²";
                                        break;
                                    case "NAZEV_MISTNOSTI":
                                        attributeReference.TextString = pResName.StringResult;
                                        break;
                                    case "CISLO_MISTNOSTI":
                                        // The number is the level, a dot and the room number
                                        // padded to two digits: level 2 and number 3 give 2.03.
                                        attributeReference.TextString = pResLevel.StringResult+"."+String.Format("{0:00}", roomNumber);
                                        break;
                                    case "ID_KRIVKY":
                                        {
                                            
                                            // Each tagging creates a new GUID and stores it both
                                            // in the curve's XData and in the hidden ID_KRIVKY
                                            // attribute. FillRoomTableData can then find the curve
                                            // by that GUID.
                                            String guid = AttachNewGUIDToPolyline(curve, tr);
                                            attributeReference.TextString = guid;
                                            break;
                                        }
                                        
                                    default:
                                        attributeReference.TextString = subAtt.TextString;
                                        break;
                                }

                                // Appending gives the attribute its ObjectId, which the tracking
                                // below needs.
                                objectId = blockReference.AttributeCollection.AppendAttribute(attributeReference);
                                
                                // Only the area attribute is tracked. Stale links are dropped
                                // first. The curve's pointer is then mapped to this attribute's
                                // pointer, replacing any earlier link for the same curve. Finally
                                // both maps are written to the drawing at once.
                                if (subAtt.Tag == "PLOCHA_MISTNOSTI")
                                {
                                    
                                    CleanupDictionary(doc, tr);
                                    mCurveIdToTextRefId[curve.Id.OldIdPtr] = attributeReference.Id.OldIdPtr;
                                    UpdateExtensionDictionary(doc, tr);
                                }

                                tr.AddNewlyCreatedDBObject(attributeReference, true);


                                contextedAttributes.Add(objectId, subAtt.ObjectId);
                            }
                        }
                    }


                    // The jig places the reference. On any result other than OK the method returns
                    // without Commit, so the reference, its attributes, the GUID and the Xrecord
                    // update are undone when the transaction is disposed.
                    var jig = new BlockEntityJig(doc.Editor.CurrentUserCoordinateSystem, tr, blockReference, contextedAttributes);
                    if (jig.Run() != PromptStatus.OK)
                    {
                        return;
                    }

    
                }

                tr.Commit();
            }
        }


        /// <summary>
        /// Runs for every object change in a subscribed database, but acts only when the changed
        /// object's pointer is a tracked curve. It then refills every tracked table and rewrites
        /// the curve's area attribute with the same formula as InsertRoomTag, in its own
        /// transaction. Writing the table and the attribute raises this event again. Their pointers
        /// are not keys in the curve map, so those calls return at once.
        /// </summary>
        public static void ObjectModified(object sender, ObjectEventArgs args)
        {
            var curveId = args.DBObject.Id.OldIdPtr;
            if (mCurveIdToTextRefId.ContainsKey(curveId))
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                var textId = mCurveIdToTextRefId[curveId];
                try
                {
                    // Keys come only from polylines, so this cast matches for a tracked id.
                    var curve = args.DBObject as Polyline;
                    using (Transaction trans =
                          args.DBObject.Database.TransactionManager.StartTransaction())
                    {
                        // update tables
                        if (mTables.Count > 0)
                        {
                            // All tracked tables are refilled, not only those that list this
                            // curve. The columns come from the current settings, so a changed
                            // setting alters which cells a refill writes.
                            foreach (var item in mTables)
                            {
                                // Open the table
                                var table = trans.GetObject(item.Key, OpenMode.ForWrite) as Table;
                                var tableData = mTables[item.Key];
                                var tableColumns = GetTableColumns();
                                FillRoomTableData(appName, doc, trans, tableData.objIds, table, tableColumns);
                            }
                        }



                        // update text
                        ObjectId fieldId = new ObjectId(textId);
                        // The stored pointer is turned back into an ObjectId, which is valid only
                        // in the session that produced it.
                        AttributeReference attRef = trans.GetObject(fieldId, OpenMode.ForWrite) as AttributeReference;

                        double area = curve.Area / 1000000;
                        attRef.TextString = area.ToString("N2") + " m²";

                        trans.Commit();
                    }

                } catch (Exception ex)
                {
                    // Errors, such as an attribute that can no longer be opened, are written to
                    // the console and not allowed to escape the handler.
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        // Reload the dictionary for a drawing
        public static void ReloadExtensionDictionary(Document doc, Transaction tx)
        {
            // listen for changes, once
            doc.Database.ObjectModified -= new ObjectEventHandler(ObjectModified);
            // Subscribes the change handler for this database, removing any earlier subscription
            // first, so tracked curves react after a drawing is opened.
            doc.Database.ObjectModified += new ObjectEventHandler(ObjectModified);

            // Rebuilds both static maps from the Xrecords on model space's extension dictionary,
            // creating that dictionary if it is absent. Nothing is committed here; the caller's
            // transaction keeps or drops a newly created dictionary. Any failure is written to the
            // console.
            try
            {
                // Locked because model space is opened for write and may receive a new extension
                // dictionary.
                using (DocumentLock docLock = doc.LockDocument())
                {
                    using (BlockTable bt = tx.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
                    {
                        var block = bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                        try
                        {
                            // Created when absent so that the lookups below have a dictionary to
                            // read. A failure during creation is only logged.
                            if (block.ExtensionDictionary == ObjectId.Null)
                            {
                                try
                                {
                                    block.UpgradeOpen();
                                    block.CreateExtensionDictionary();
                                    block.DowngradeOpen();
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.ToString());
                                }
                            }

                            // Load CurveId dictionary
                            string keyForCurveDict = "BT_ROOM_TAG_DICTIONARY";
                            var extDict = tx.GetObject(block.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
                            // Only the first value of the Xrecord is read, which is the single
                            // text entry UpdateExtensionDictionary writes.
                            if (extDict.Contains(keyForCurveDict))
                            {
                                ObjectId id = extDict.GetAt(keyForCurveDict);
                                var xRecord = tx.GetObject(id, OpenMode.ForRead) as Xrecord;

                                using (var rb = xRecord.Data)
                                {
                                    var val = rb.AsArray()[0];
                                    var value = val.Value as string;
                                    ProcessValueToDictionary(doc, value);
                                }
                            }
                            

                            // Load Table dictionary
                            string keyForTableDict = "BT_ROOM_TABLE_DICTIONARY";
                            // The table links live under a second key in the same dictionary and
                            // are read the same way.
                            var extDict2 = tx.GetObject(block.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
                            if (extDict2.Contains(keyForTableDict))
                            {
                                ObjectId id = extDict2.GetAt(keyForTableDict);
                                var xRecord = tx.GetObject(id, OpenMode.ForRead) as Xrecord;

                                using (var rb = xRecord.Data)
                                {
                                    var val = rb.AsArray()[0];
                                    var value = val.Value as string;
                                    ProcessValueToTableDictionary(doc, value);
                                }
                            }
                        }
                        finally
                        {
                            block?.Dispose();
                        }
                    }


                }
            } catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            
        }

        /// <summary>
        /// Parses the curve links written by UpdateExtensionDictionary. Entries are separated by
        /// ';', and each is a decimal curve handle and an area attribute handle joined by '&gt;',
        /// for example 675&gt;688;. Each handle is turned into this session's pointer. The map is
        /// cleared first, so the stored text fully replaces it.
        /// </summary>
        private static void ProcessValueToDictionary(Document doc, string value)
        {
            mCurveIdToTextRefId.Clear();
            var values = value.Split(';');
            foreach (var item in values)
            {
                // Skips the empty piece after the trailing ';' and any piece without '>'.
                if (item.Contains(">"))
                {
                    var vals = item.Split('>');
                    // Conversion happens outside the try, so malformed numbers propagate to
                    // ReloadExtensionDictionary, which logs them.
                    Int64 handle1 = Convert.ToInt64(vals[0]);
                    Int64 handle2 = Convert.ToInt64(vals[1]);

                    try
                    {
                        var curveId = getObjectForHandle(doc, handle1);
                        var textId = getObjectForHandle(doc, handle2);
                        // Add throws for a curve listed twice. The catch then skips that pair,
                        // just like one whose objects cannot be resolved.
                        mCurveIdToTextRefId.Add(curveId, textId);
                    }
                    catch (Exception e)
                    {
                        // not able to find objects, remove it from the dictionary
                    }
                }
            }
        }

        /// <summary>
        /// Parses the table links. Entries are separated by ';', and each is a decimal table
        /// handle, then '&gt;', then the row references' handles, each followed by ',', for example
        /// 901&gt;675,702,;. The empty piece after the last comma fails to convert and is skipped
        /// by the inner catch, as is any handle that cannot be resolved. A table therefore keeps
        /// only the rows that can still be found.
        /// </summary>
        private static void ProcessValueToTableDictionary(Document doc, string value)
        {
            mTables.Clear();
            var tables = value.Split(';');
            foreach (var table in tables)
            {
                if (table.Contains(">"))
                {
                    var tableData = table.Split('>');

                    try
                    {
                        Int64 handle = Convert.ToInt64(tableData[0]);
                        var tableId = getObjectForHandle(doc, handle);

                        var rowVals = tableData[1].Split(',');
                        var objIds = new List<ObjectId>();
                        foreach (var rowVal in rowVals)
                        {
                            try
                            {
                                Int64 handle2 = Convert.ToInt64(rowVal);
                                var objId = getObjectForHandle(doc, handle2);
                                objIds.Add(new ObjectId(objId));
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        var tableObj = new TableData();
                        tableObj.objIds = objIds;

                        mTables.Add(new ObjectId(tableId), tableObj);
                    }
                    catch (Exception e)
                    {
                        // not able to find objects, remove it from the dictionary
                    }
                }
            }
        }

        /// <summary>
        /// Turns a decimal handle value into the current session's object pointer, which is the
        /// form both maps use.
        /// </summary>
        private static IntPtr getObjectForHandle(Document doc, Int64 val)
        {
            return doc.Database.GetObjectId(false, new Handle(val), 0).OldIdPtr;
        }

        // Write the value to the extension dictionary
        // of the current space
        private static void UpdateExtensionDictionary(Document doc, Transaction tx)
        {
            // Serializes both maps to text and stores them as two Xrecords on model space's
            // extension dictionary, replacing the previous ones. Pointers are written as handles
            // because handles survive saving and reopening, while ObjectId pointers do not.
            // Entries whose objects cannot be opened are removed from the maps while the text is
            // built.
            CleanupDictionary(doc, tx);
            // Create a string to hold our output
            string value = "";
            foreach (var item in mCurveIdToTextRefId.ToList()) // a copy: failed items are removed
            {
                try
                {
                    var handle1 = getHandleForObject(doc, tx, item.Key);
                    var handle2 = getHandleForObject(doc, tx, item.Value);
                    // For example, curve handle 675 and attribute handle 688 append 675>688; to
                    // the text.
                    value = value + handle1 + ">" + handle2 + ";";
                }
                catch (Exception e) {
                    mCurveIdToTextRefId.Remove(item.Key);
                }
            }

            // Create a string to hold our Table output
            string tableValues = "";
            foreach (var item in mTables.ToList()) // a copy: failed tables are removed
            {
                
                try
                {
                    var handle1 = getHandleForObject(doc, tx, item.Key.OldIdPtr);
                    // A table with handle 901 and row references 675 and 702 becomes 901>675,702,;
                    // with a trailing comma that the reader skips. If any handle fails, the table
                    // is removed from mTables.
                    tableValues = tableValues + handle1 + ">";
                    foreach (var it2 in item.Value.objIds)
                    {
                        var handle2 = getHandleForObject(doc, tx, it2.OldIdPtr);
                        tableValues = tableValues + handle2 + ",";
                    }
                    tableValues = tableValues + ";";
                }
                catch (Exception e)
                {
                    mTables.Remove(item.Key);
                }
            }


            // Open the Block table for read
            using (BlockTable bt =
                (BlockTable)tx.GetObject(
                    doc.Database.BlockTableId, OpenMode.ForRead
                ))
            {
                // Model space is used as the store whatever space is current, which is where
                // ReloadExtensionDictionary looks.
                using (BlockTableRecord btr =
                    (BlockTableRecord)tx.GetObject(
                        bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite
                    ))
                {
                    // Open the Block's extension dictionary
                    // (creating it if necessary)
                    if (btr.ExtensionDictionary == ObjectId.Null)
                    {
                        btr.UpgradeOpen();
                        btr.CreateExtensionDictionary();
                        btr.DowngradeOpen();
                    }

                    // Create or open the Dictionary
                    // within the Extension Dictionary
                    string keyForCurveDict = "BT_ROOM_TAG_DICTIONARY";
                    DBDictionary dict =
                        (DBDictionary)tx.GetObject(
                            btr.ExtensionDictionary, OpenMode.ForWrite
                        );

                    // Create our new record
                    using (Xrecord xRec = new Xrecord())
                    {
                        // Dictionaries need updating to be written to
                        dict.UpgradeOpen();

                        // Create a Result Buffer for the Xrecord
                        using (ResultBuffer rb =
                            new ResultBuffer(
                                new TypedValue((int)DxfCode.Text, value)
                            ))
                        {
                            // Add the Xrecord data to our Xrecord object
                            xRec.Data = rb;

                            // Replace any existing Xrecord
                            dict.SetAt(keyForCurveDict, xRec);

                            // Add the new Xrecord to the transaction
                            tx.AddNewlyCreatedDBObject(xRec, true);
                        }
                    }

                    // Create or open the Dictionary
                    // within the Extension Dictionary
                    string keyForTableDict = "BT_ROOM_TABLE_DICTIONARY";
                    // The same extension dictionary is opened again for the second record. Both
                    // records are written on every call, even when a text is empty.
                    DBDictionary dict2 =
                        (DBDictionary)tx.GetObject(
                            btr.ExtensionDictionary, OpenMode.ForWrite
                        );

                    // Create our new record
                    using (Xrecord xRec = new Xrecord())
                    {
                        // Dictionaries need updating to be written to
                        dict2.UpgradeOpen();

                        // Create a Result Buffer for the Xrecord
                        using (ResultBuffer rb =
                            new ResultBuffer(
                                new TypedValue((int)DxfCode.Text, tableValues)
                            ))
                        {
                            // Add the Xrecord data to our Xrecord object
                            xRec.Data = rb;

                            // Replace any existing Xrecord
                            dict2.SetAt(keyForTableDict, xRec);

                            // Add the new Xrecord to the transaction
                            tx.AddNewlyCreatedDBObject(xRec, true);
                        }
                    }


                }
            }
        }

        // Cleanup of dictionary
        private static void CleanupDictionary(Document doc, Transaction tx)
        {
            // First drops every curve link whose curve or attribute can no longer be opened. It
            // then drops every table whose table object or any listed row reference cannot be
            // opened. Failing keys are collected first and removed after each loop, because a
            // dictionary cannot change while it is being enumerated.
            List<IntPtr> keyToRemove = new List<IntPtr>();
            foreach (var item in mCurveIdToTextRefId)
            {
                try
                {
                    var handle1 = getHandleForObject(doc, tx, item.Key);
                    var handle2 = getHandleForObject(doc, tx, item.Value);
                } catch (Exception e)
                {
                    // if exception occurs (couldn't find the object), mark the key for removal
                    keyToRemove.Add(item.Key);
                }
            }
            foreach (var item in keyToRemove)
            {
                mCurveIdToTextRefId.Remove(item);
            }



            List<ObjectId> tableToRemove = new List<ObjectId>();
            foreach (var item in mTables)
            {
                try
                {
                    // A single unreadable row reference is enough to remove the whole table from
                    // tracking.
                    var handle1 = getHandleForObject(doc, tx, item.Key.OldIdPtr);
                    foreach(var it2 in item.Value.objIds)
                    {
                        var handle2 = getHandleForObject(doc, tx, it2.OldIdPtr);
                    }
                }
                catch (Exception e)
                {
                    // if exception occurs (couldn't find the object), mark the key for removal
                    tableToRemove.Add(item.Key);
                }
            }

            foreach (var item in tableToRemove)
            {
                mTables.Remove(item);
            }
        }

        // Get the Handle for a specified ObjectId
        private static long getHandleForObject(Document doc, Transaction tx, IntPtr value)
        {
            // Opening throws when the object is erased or the pointer is stale. That exception is
            // the signal the cleanup and the serializer use to drop entries.
            ObjectId objectId = new ObjectId(value);
            DBObject obj = tx.GetObject(objectId, OpenMode.ForRead);
            return obj.Handle.Value;
        }
        

        // Kontrola, zda existuje daný blok s aktualizovaným měřítkem
        private ObjectId GetRoomTagBlockId(string blockName, BlockTable bt, Transaction tx, ObjectId layerId, ObjectId textStyleId)
        {
            // Get settings
            Settings settings = Settings.Default;

            // Block names carry the scale: ROOM with Scale 50 becomes ROOM_50, so each scale has
            // its own definition.
            blockName = string.Format("{0}_{1}", blockName, settings.Scale);

            ObjectId objectId = ObjectId.Null;

            // check if block exists in drawing
            if (bt.Has(blockName))
            {
                // use the blockId
                objectId = bt[blockName];
            }
            else
            {
                // creates new block and writes it to drawing, with the correct scale
                using (BlockTableRecord blockTableRecord = new BlockTableRecord())
                {
                    blockTableRecord.Name = blockName;

                    // The block table was opened for read by the caller and must be upgraded
                    // before a record can be added.
                    bt.UpgradeOpen();
                    objectId = bt.Add(blockTableRecord);

                    tx.AddNewlyCreatedDBObject(blockTableRecord, true);

                    // Layout with Scale 50: the number sits at y 0 with height 200, the name at
                    // -300 with height 150, and the area at -525 with height 100.
                    BlockAttribute justNumber = new BlockAttribute();
                    justNumber.Text = "000";
                    justNumber.Tag = "CISLO_MISTNOSTI";
                    justNumber.Prompt = GetString("RoomNumber");
                    justNumber.TextHeight = settings.Scale * 4;
                    justNumber.WidthFactor = settings.WidthFactor;

                    blockManager.CreateAttribute(blockTableRecord, new Point3d(0, 0, 0), justNumber, layerId, textStyleId);

                    BlockAttribute nameAtt = new BlockAttribute();
                    nameAtt.Text = GetString("Room");
                    nameAtt.Tag = "NAZEV_MISTNOSTI";
                    nameAtt.Prompt = GetString("RoomName");
                    nameAtt.TextHeight = settings.Scale * 3;
                    nameAtt.WidthFactor = settings.WidthFactor;
                    // The name and area attributes stay visible only when their settings are on.
                    nameAtt.IsHidden = !settings.RName;

                    blockManager.CreateAttribute(blockTableRecord, new Point3d(0, settings.Scale * -6, 0), nameAtt, layerId, textStyleId);

                    BlockAttribute areaAtt = new BlockAttribute();
                    areaAtt.Text = "";
                    areaAtt.Tag = "PLOCHA_MISTNOSTI";
                    areaAtt.Prompt = GetString("RoomArea");
                    areaAtt.TextHeight = settings.Scale * 2;
                    areaAtt.WidthFactor = settings.WidthFactor;
                    areaAtt.IsHidden = !settings.RArea;

                    blockManager.CreateAttribute(blockTableRecord, new Point3d(0, settings.Scale * -10.5, 0), areaAtt, layerId, textStyleId);


                    // Five hidden attributes hold the curve GUID and the floor, walls, ceiling and
                    // note texts that tables can show as extra columns.
                    List<BlockAttribute> attrs = new List<BlockAttribute>();
                    attrs.Add(new BlockAttribute { Text = "", Tag = "ID_KRIVKY", Prompt = GetString("CurveId"), TextHeight = settings.Scale, WidthFactor = 1, IsHidden = true, AbsolutelyHidden = true });
                    attrs.Add(new BlockAttribute { Text = "", Tag = "PODLAHA", Prompt = GetString("Floor"), TextHeight = settings.Scale, WidthFactor = 1, IsHidden = true });
                    attrs.Add(new BlockAttribute { Text = "", Tag = "STENY", Prompt = GetString("walls"), TextHeight = settings.Scale, WidthFactor = 1, IsHidden = true });
                    attrs.Add(new BlockAttribute { Text = "", Tag = "STROP", Prompt = GetString("Ceiling"), TextHeight = settings.Scale, WidthFactor = 1, IsHidden = true });
                    attrs.Add(new BlockAttribute { Text = "", Tag = "POZNAMKA", Prompt = GetString("note"), TextHeight = settings.Scale, WidthFactor = 1, IsHidden = true });


                    // They are stacked downward from -13 × Scale in steps of 1.5 × Scale. With
                    // Scale 50 they sit at -650, -725, -800, -875 and -950.
                    double yPosition = -settings.Scale * 13;
                    foreach (var item in attrs)
                    {
                        blockManager.CreateAttribute(blockTableRecord, new Point3d(0, yPosition, 0), item, layerId, textStyleId);
                        yPosition = yPosition - settings.Scale * 1.5;
                    }
                }
            }
 
            return objectId;
        }


        /// <summary>
        /// Builds a field showing the polyline's area through its session pointer, with two
        /// decimals, an m² suffix and a 1e-006 factor. That factor matches the division by
        /// 1,000,000 used for attribute text. The field is evaluated before it is returned.
        /// </summary>
        private Field GetAreaField(Polyline polyline)
        {
            string strId = polyline.Id.OldIdPtr.ToString();

            Field field = new Field(string.Format(@"%<\AcObjProp.16.2 Object(%<\_ObjId {0}>%).Area \f ""%lu2%pr2%ps[, m²]%ds44%ct8[1e-006]"">%", strId));
            field.Evaluate();
            return field;
        }



        /// <summary>
        /// Finds the lowest room number from 1 to 99 not yet used on the given level. For each
        /// reference of the tag block, only the first CISLO_MISTNOSTI attribute is checked. If its
        /// text starts with the level and a dot, its last two digits count as a used number.
        /// </summary>
        private int GetRoomNumber(string level, BlockTableRecord block, Transaction tx)
        {
            HashSet<int> numbers = new HashSet<int>();

            foreach (ObjectId objectId in block.GetBlockReferenceIds(true, true))
            {
                using (BlockReference blockReference = tx.GetObject(objectId, OpenMode.ForRead) as BlockReference)
                {
                    foreach (ObjectId r in blockReference.AttributeCollection)
                    {
                        using (AttributeReference attr = tx.GetObject(r, OpenMode.ForRead) as AttributeReference)
                        {
                            if (String.Equals(attr.Tag, "CISLO_MISTNOSTI"))
                            {

                                // The dot keeps levels apart: level 1 does not match 10.03.
                                if (attr.TextString.StartsWith(level + "."))
                                {

                                    var cleaned = System.Text.RegularExpressions.Regex.Replace(attr.TextString, "^" + System.Text.RegularExpressions.Regex.Escape(level) + @"\.", String.Empty);
                                    // The number is read from the last two digits of the whole
                                    // text, so 2.07 yields 7.
                                    var match = System.Text.RegularExpressions.Regex.Match(attr.TextString, @"\d{2}$");
                                    if (match.Success)
                                    {
                                        numbers.Add(Convert.ToInt16(match.Groups[0].Value));
                                    }
                                }
                                // Stops at the first number attribute, whether or not it matched
                                // the level.
                                break;
                            }
                        }
                    }

                }

            }

            // For example, if numbers 1 and 3 are used, the result is 2. When all 99 are used,
            // FirstOrDefault returns 0 and the new tag reads as the level followed by .00.
            return Enumerable.Range(1, 99).Except(numbers).OrderBy(x => x).FirstOrDefault();
        }

        //Vytvoření tabulky místností
        public void CreateRoomTable(string roomBlockName)
        {
            // Get settings
            Settings settings = Settings.Default;

            // Lists one level's room tags in a new table. It prompts for the level, collects the
            // references of the current scale's tag block whose number starts with that level,
            // sorts them by number text and asks for an insertion point. A missing block, a block
            // with no references or no tags on the level each end the command with a message and
            // an aborted transaction.
            double TextHeight = settings.Scale * 3;
            double TextLabelSize = settings.Scale * 3;
            StyleManager styleManager = new StyleManager();
            LayerManager layerManager = new LayerManager();
            Document doc = Application.DocumentManager.MdiActiveDocument;

            PromptStringOptions pStrOptsLevel =
                      new PromptStringOptions("\n"+GetString("PromptLevelNumber") );
            pStrOptsLevel.UseDefaultValue = true;
            // The default level is shared with InsertRoomTag through App.roomLevel, but the answer
            // given here is not stored back.
            pStrOptsLevel.DefaultValue = App.roomLevel;
            PromptResult pResLevel = doc.Editor.GetString(pStrOptsLevel);
            if (pResLevel.Status != PromptStatus.OK)
                return;
            string level = pResLevel.StringResult;
      

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Only the block for the current Scale setting is searched, so tags made at
                // another scale are not listed.
                string blockName = string.Format("{0}_{1}", roomBlockName, settings.Scale);
                BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt.Has(blockName))
                {
                    var block = tr.GetObject(bt[blockName], OpenMode.ForRead) as BlockTableRecord;
                    var blockIds = block.GetBlockReferenceIds(true, false);
                    if (blockIds == null || blockIds.Count == 0)
                    {
                        doc.Editor.WriteMessage("\n"+GetString("RoomLabelNotFound"));
                        tr.Abort();
                        return;
                    }
                    Dictionary<ObjectId, string> refs = new Dictionary<ObjectId, string>();

                    foreach (ObjectId objectId in blockIds)
                    {
                        using (BlockReference blockReference = tr.GetObject(objectId, OpenMode.ForRead) as BlockReference)
                        {
                            if (blockReference.AttributeCollection.Count > 0)
                            {
                                foreach (ObjectId r in blockReference.AttributeCollection)
                                {
                                    using (AttributeReference attr = tr.GetObject(r, OpenMode.ForRead) as AttributeReference)
                                    {
                                        // Each reference contributes at most one entry, taken from
                                        // its first number attribute on the level.
                                        if (string.Equals(attr.Tag, "CISLO_MISTNOSTI") && attr.TextString.StartsWith(level + "."))
                                        {
                                            refs.Add(objectId, attr.TextString);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Sort references by number
                    List<ObjectId> sortedFilteredRefs = refs.OrderBy(x => x.Value).Select(v => v.Key).ToList();

                    // The references were sorted by number text. Two-digit padding keeps that
                    // order numeric within a level, so 1.02 comes before 1.10.
                    if (sortedFilteredRefs.Count == 0)
                    {
                        doc.Editor.WriteMessage("\n"+string.Format(GetString("RoomLabelLevelNotFound"), level));
                        tr.Abort();
                        return;
                    }

                    // Prompt point
                    PromptPointResult pr = doc.Editor.GetPoint("\n"+GetString("PromptRoomTablePoint") + ": ");
                    // A cancelled point prompt creates no table, and the following commit then
                    // saves nothing new.
                    if (pr.Status == PromptStatus.OK)
                    {
                        CreateRoomTableAtPoint(appName, settings, styleManager, layerManager, doc, tr, bt, sortedFilteredRefs, pr);

                    }
                }
                else
                {
                    doc.Editor.WriteMessage("\n" + GetString("RoomLabelNotFound"));
                    tr.Abort();
                    return;
                }

                tr.Commit();
            }
        }


        /// <summary>
        /// Builds the table at the picked point. It has three fixed columns for number, name and
        /// area, followed by the optional columns from GetTableColumns, plus a header row, one row
        /// per reference filled by FillRoomTableData, and a total row. Errors while building are
        /// shown in the editor, but the table is still appended to model space, registered in
        /// mTables and persisted, so later curve changes refill it.
        /// </summary>
        private static void CreateRoomTableAtPoint(String appName, Settings settings, StyleManager styleManager, LayerManager layerManager, Document doc, Transaction tx, BlockTable bt, 
            List<ObjectId> sortedFilteredRefs, PromptPointResult pr)
        {
            double TextHeight = settings.Scale * 3;
            double RowHeight = settings.Scale * 6;

            using (Table tb = new Table())
            {
                var columns = GetTableColumns();

                try
                {
                    // Create Style and Layer for Table
                    ObjectId textStyleId = styleManager.CreateTextStyle(doc, "BT_" + TextHeight, TextHeight, settings.Font, false, false, settings.WidthFactor, 0);
                    ObjectId layerId = layerManager.CreateLayer(doc, "BT_" + GetString("RoomTableLayer"), Color.FromColorIndex(ColorMethod.ByLayer, 131), LineWeight.LineWeight015, false, false);

                    tb.TableStyle = styleManager.CreateTableStyle(doc, "BT_" + GetString("RoomTableStyle"));
                    tb.LayerId = layerId;

                    int cntBlocks = 0;
                    tb.Position = pr.Value;

                    int rowNr = 0;
                    // Adds three columns beyond the optional ones: indexes 0 to 2 hold the fixed
                    // columns and indexes 3 onward the optional ones.
                    tb.InsertColumns(0, settings.Scale * 10, columns.Count + 3);
                    if (tb.Rows.Count <= 0)
                    {
                        tb.InsertRows(0, RowHeight, 1);
                    }

                    int offset = 0;
                    // set cells
                    tb.Columns[0].Width = settings.Scale * 11;
                    tb.Columns[1].Width = settings.Scale * 11;
                    tb.Columns[2].Width = settings.Scale * 15;


                    // Because offset is 0, each optional column uses its own Index directly.
                    foreach (var colItem in columns)
                    {
                        tb.Columns[colItem.Index + offset].Width = settings.Scale * 30;
                    }

                    //insert header
                    rowNr = 0;
                    tb.Rows[rowNr].Height = RowHeight + settings.Scale * 2;
                    tb.Cells[rowNr, 0].TextString = GetString("STR_NUMBER_SHORT");
                    tb.Cells[rowNr, 1].TextString = GetString("name");
                    var hAreaText = GetString("AREA") + "\n\r[m²]";
                    tb.Cells[rowNr, 2].TextString = hAreaText;
                    // insert rest of columns for floor, walls, ceiling, notes
                    foreach (var item in columns)
                    {
                        tb.Cells[rowNr, item.Index + offset].TextString = item.Header;
                    }

                    ((CellRange)tb.Rows[rowNr]).TextHeight = TextHeight;
                    // The header row ends up RowHeight plus 3 × Scale tall, which is 450 with
                    // Scale 50.
                    tb.Rows[rowNr].Height = RowHeight + settings.Scale * 3;
                    ((CellRange)tb.Rows[rowNr]).IsMergeAllEnabled = false;
                    ((CellRange)tb.Rows[rowNr]).Alignment = CellAlignment.MiddleCenter;
                    ((CellRange)tb.Cells[rowNr, 1]).Alignment = CellAlignment.MiddleLeft;


                    // Fills from row 1 through the total row. ObjectModified later refills the
                    // table with the same call.
                    FillRoomTableData(appName, doc, tx, sortedFilteredRefs, tb, columns);

                    // nastavení stylu textu u buněk
                    for (int i = 0; i < tb.Rows.Count; i++)
                    {
                        for (int j = 0; j < tb.Columns.Count; j++)
                        {
                            ((CellRange)tb.Cells[i, j]).TextStyleId = textStyleId;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    doc.Editor.WriteMessage(ex.Message + "\n");
                }
                // The table is placed in model space, regardless of the current space.
                var cs = tx.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                cs.AppendEntity(tb);
                tx.AddNewlyCreatedDBObject(tb, true);

                // These run after the table is appended and added to the transaction, so the
                // update and layout happen with the table inside the database.
                tb.UpdateDataLink(UpdateDirection.SourceToData, UpdateOption.ForceFullSourceUpdate);
                tb.GenerateLayout();
                tb.UpdateDataLink(UpdateDirection.SourceToData, UpdateOption.ForceFullSourceUpdate);


                // Add to Table Dictionary
                var tempTableData = new TableData();
                tempTableData.objIds = sortedFilteredRefs;
                // tb.Id exists only after appending. The table is recorded with its row references
                // in display order, and both maps are then written to the drawing.
                mTables.Add(tb.Id, tempTableData);
                UpdateExtensionDictionary(doc, tx);
                
            }
        }


        /// <summary>
        /// Lists the optional columns enabled in settings, numbered from 3 in the fixed order
        /// floor, walls, ceiling, note. For example, with only walls and note enabled, walls gets 3
        /// and note gets 4.
        /// </summary>
        private static List<TableColumn> GetTableColumns()
        {
            int colIndex = 2;
            List<TableColumn> columns = new List<TableColumn>();
            Settings settings = Settings.Default;

            // FLOOR
            if (settings.RFloor)
            {
                colIndex = colIndex + 1;
                columns.Add(new TableColumn { Index = colIndex, Header = GetString("Floor"), AttrName = "PODLAHA" });
            }

            // WALLS
            if (settings.RWall)
            {
                colIndex = colIndex + 1;
                columns.Add(new TableColumn { Index = colIndex, Header = GetString("walls"), AttrName = "STENY" });
            }

            // CEILING
            if (settings.RCeiling)
            {
                colIndex = colIndex + 1;
                columns.Add(new TableColumn { Index = colIndex, Header = GetString("Ceiling"), AttrName = "STROP" });
            }

            // NOTE
            if (settings.RNote)
            {
                colIndex = colIndex + 1;
                columns.Add(new TableColumn { Index = colIndex, Header = GetString("NoteShort"), AttrName = "POZNAMKA" });
            }

            return columns;
        }


        /// <summary>
        /// Returns the first ASCII string in the entity's XData under appName, which is where
        /// AttachNewGUIDToPolyline stores the GUID. Returns null when the entity has no such data.
        /// </summary>
        private static string GetGUIDFromEntity(string appName, Entity entity, Transaction tx)
        {
            ResultBuffer rb = entity.GetXDataForApplication(appName);
            if (rb != null)
            {
                ResultBufferEnumerator rbe = rb.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue tv = rbe.Current;
                    if (tv.TypeCode == (short)DxfCode.ExtendedDataAsciiString)
                    {
                        return tv.Value.ToString();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searches every block table record, covering model space, layouts and block definitions
        /// alike, for the first polyline whose stored GUID equals the given one. Returns
        /// ObjectId.Null when none matches. Each call opens every entity it passes, so its cost
        /// grows with the drawing size and is paid once per table row that needs it.
        /// </summary>
        private static ObjectId FindPolylineByGUID(string appName, Document doc, string guid, Transaction tx)
        {
            var blockTable = (BlockTable)tx.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
            foreach (ObjectId btrId in blockTable)
            {
                var btr = (BlockTableRecord)tx.GetObject(btrId, OpenMode.ForRead);
                foreach (ObjectId entId in btr)
                {
                    var entity = tx.GetObject(entId, OpenMode.ForRead) as Entity;

                    if (entity is Polyline polyline)
                    {
                        // Zkontrolujte XData pro GUID
                        var currentGuid = GetGUIDFromEntity(appName, entity, tx);
                        if (currentGuid == guid)
                        {
                            return entId;
                        }
                    }
                }
            }

            return ObjectId.Null;
        }

        /// <summary>
        /// True for text that parses as a 64-bit integer. This tells a stored handle apart from a
        /// GUID, which contains hyphens and so never parses.
        /// </summary>
        static bool IsNumeric(string input)
        {
            return long.TryParse(input, out _);
        }

        /// <summary>
        /// Writes one row per tag reference, starting at row 1, and then a total row. Rows are
        /// inserted only when the table has too few, so a refill reuses existing rows. The number,
        /// name and optional cells are fields on the tag's attributes, and the area cell is a field
        /// on the curve, so these cells follow later edits. The total is plain text computed by
        /// summing curve areas.
        /// </summary>
        private static void FillRoomTableData(string appName, Document doc, Transaction tx, List<ObjectId> sortedFilteredRefs, Table tb, List<TableColumn> columns)
        {
            Settings settings = Settings.Default;

            double TextHeight = settings.Scale * 3;
            double RowHeight = settings.Scale * 6;
            double area = 0;
            int rowNr = 1;
            foreach (ObjectId objectId in sortedFilteredRefs)
            {
                BlockReference blockReference = tx.GetObject(objectId, OpenMode.ForRead) as BlockReference;
                Dictionary<string, ObjectId> blockAttrs = new Dictionary<string, ObjectId>();
                foreach (ObjectId r in blockReference.AttributeCollection)
                {
                    AttributeReference attr = tx.GetObject(r, OpenMode.ForRead) as AttributeReference;
                    // Attributes are keyed by tag. A tag missing from a reference later throws
                    // KeyNotFoundException inside that row's try.
                    blockAttrs.Add(attr.Tag, attr.Id);
                }

                // Add new row if missing
                if (tb.Rows.Count <= rowNr)
                {
                    tb.InsertRows(rowNr, RowHeight, 1);
                }

                // Retrieve curve and add area to sum
                try
                {

                    string curveIdStr = (tx.GetObject(blockAttrs["ID_KRIVKY"], OpenMode.ForRead) as AttributeReference).TextString;
                    // Handle the reference to the entity - the XData stored in the curve being a backup
                    ObjectId curveId;
                    // ID_KRIVKY holds either a decimal handle or the GUID written by
                    // InsertRoomTag. For a GUID, the curve is found by scanning the drawing with
                    // FindPolylineByGUID.
                    if (IsNumeric(curveIdStr))
                    {
                        // onluy if string is a number
                        Handle h = new Handle(Convert.ToInt64(curveIdStr));
                        curveId = doc.Database.GetObjectId(false, h, 0);
                    }
                    else
                    {
                        curveId = FindPolylineByGUID(appName, doc, curveIdStr, tx);
                    }


                    var curve = tx.GetObject(curveId, OpenMode.ForRead) as Polyline;

                    // fill table data
                    tb.Cells[rowNr, 0].TextString = string.Format(@"%<\AcObjProp Object(%<\_ObjId {0}>%).TextString>%",
                      blockAttrs["CISLO_MISTNOSTI"].OldIdPtr.ToString());
                    tb.Cells[rowNr, 1].TextString = string.Format(@"%<\AcObjProp Object(%<\_ObjId {0}>%).TextString>%"
                      , blockAttrs["NAZEV_MISTNOSTI"].OldIdPtr.ToString());

                    // The area field uses two decimals and a 1e-006 factor, the same scaling as
                    // the text division by 1,000,000. It has no unit suffix because the header
                    // already shows [m²].
                    tb.Cells[rowNr, 2].TextString = string.Format(@"%<\AcObjProp.16.2 Object(%<\_ObjId {0}>%).Area \f ""%lu2%pr2%ct8[1e-006]"">%", curveId.OldIdPtr.ToString());

                    foreach (var item in columns)
                    {
                        tb.Cells[rowNr, item.Index].TextString = string.Format(@"%<\AcObjProp Object(%<\_ObjId {0}>%).TextString>%",
                      blockAttrs[item.AttrName].OldIdPtr.ToString());
                    }

                    ((CellRange)tb.Rows[rowNr]).TextHeight = TextHeight;
                    tb.Rows[rowNr].Height = RowHeight;
                    ((CellRange)tb.Rows[rowNr]).Alignment = CellAlignment.MiddleCenter;
                    ((CellRange)tb.Cells[rowNr, 1]).Alignment = CellAlignment.MiddleLeft;
                    area = area + curve.Area; // the total sums the rows filled

                    rowNr++;
                }
                catch (Exception e)
                {
                    // A failed row is reported and rowNr does not advance, so the next reference
                    // writes into the same row and the failed room's area is not counted.
                    doc.Editor.WriteMessage(e.Message + "\n");
                }

            }

            // Add new row if missing
            if (tb.Rows.Count <= rowNr)
            {
                tb.InsertRows(rowNr, RowHeight, 1);
            }
            // The total is in square metres: rooms of 12,500,000 and 8,000,000 units² give 20.50.
            tb.Cells[rowNr, 2].TextString = (area / 1000000).ToString("N2");
            ((CellRange)tb.Rows[rowNr]).TextHeight = TextHeight;
            tb.Rows[rowNr].Height = RowHeight;
            ((CellRange)tb.Rows[rowNr]).Alignment = CellAlignment.MiddleCenter;
            tb.Cells[rowNr, 1].TextString = GetString("TOTAL");
            ((CellRange)tb.Cells[rowNr, 1]).Alignment = CellAlignment.MiddleLeft;
        }

        /// <summary>
        /// Holds the block-reference ids a tracked table lists, in row order. ObjectModified passes
        /// them back to FillRoomTableData to refill the table.
        /// </summary>
        public class TableData
        {
            public List<ObjectId> objIds;

        }
    }
}
