/*
 * Tags closed polylines as rooms with a block of attributes, lists the tagged rooms of one level
 * in a table, and keeps areas and tables current while the drawing changes. InsertRoomTag prompts
 * for a name and level, builds or reuses the tag block, and fills in number, name, area and a GUID
 * that is also written into the polyline's XData; a jig then places the reference. Two static
 * maps, shared by all instances, tie each polyline to its area attribute and each table to its
 * ordered tag references. They hold session pointers, so UpdateExtensionDictionary saves them as
 * handle strings in model space's extension dictionary and ReloadExtensionDictionary rebuilds
 * them. ObjectModified, attached to the database, rewrites a tracked polyline's area attribute and
 * refills every registered table, while CreateRoomTable builds tables whose cells are fields
 * pointing at attributes and polyline areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using MelroBex;
using MelroBex.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using ZwSoft.ZwCAD.ApplicationServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Settings = acad_bimtools.Properties.Settings;
using acad_bimtools.Common;
using acad_bimtools.Utils;
using Geo = MelroBex.Geometry;
using Colors = ZwSoft.ZwCAD.Colors;
using System.Text.RegularExpressions;

using Exception = System.Exception;

namespace acad_bimtools.Room
{
    public class RoomManager
    {
        /// <summary>
        /// Holds the tag references that one registered table shows; FillRoomTableData walks objIds
        /// in list order, so list order is row order.
        /// </summary>
        public class TableData
        {
            /// <summary>
            /// Each id is a room tag block reference; UpdateExtensionDictionary saves them as
            /// handles and ProcessValueToTableDictionary restores them, dropping any whose handle
            /// no longer resolves.
            /// </summary>
            public List<ObjectId> objIds;
        }
        /// <summary>
        /// Name of the annotation scale context collection; InsertRoomTag takes its current scale
        /// when the tag block is annotative.
        /// </summary>
        private const string annoScalesDict = "ACDB_ANNOTATIONSCALES";
        private string roomBlock;
        /// <summary>
        /// Creates the attribute definitions when GetRoomTagBlockId builds a new tag block.
        /// </summary>
        private BlockManager blockManager;
        
        /// <summary>
        /// Registered application name under which each polyline's GUID is written into XData and
        /// read back by GetGUIDFromEntity; it must be in the RegApp table before XData naming it is
        /// set, which EnsureApplicationRegistration takes care of.
        /// </summary>
        static string appName = "BT_ROOM_APP";
        
        /// <summary>
        /// Maps a polyline's session pointer (ObjectId.OldIdPtr) to the pointer of its area
        /// attribute. It is static, so every RoomManager instance and the static event handler
        /// share it. Pointers only hold for the open session, which is why the map is saved as
        /// handles and rebuilt on reload.
        /// </summary>
        static Dictionary<IntPtr, IntPtr> mCurveIdToTextRefId = new Dictionary<IntPtr, IntPtr>();
        /// <summary>
        /// Maps each room table created here to the tag references it lists; ObjectModified refills
        /// all of them whenever a tracked polyline changes.
        /// </summary>
        static Dictionary<ObjectId,TableData> mTables = new Dictionary<ObjectId, TableData>();


        public RoomManager(string roomBlock)
        {
            this.roomBlock = roomBlock;
            blockManager = new BlockManager();
        }

        public void InsertNewRoomTag(Document doc, ObjectId curveId, string blockName)
        {
        }

        /// <summary>
        /// Writes a fresh GUID as the polyline's XData under appName and returns it, so the caller
        /// can put the same text in the ID_KRIVKY attribute, where FindPolylineByGUID later matches
        /// it. The buffer carries the app name first, as XData requires, followed by the GUID
        /// string.
        /// </summary>
        public string AttachNewGUIDToPolyline(Polyline poly, Transaction tr)
        {
            EnsureApplicationRegistration(poly.Database);

            string guid = Guid.NewGuid().ToString();
            ResultBuffer resultBuffer = new ResultBuffer(
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, guid)
                );
            // The polyline may arrive opened for read, as InsertRoomTag opens it; XData can only
            // be set on an object open for write.
            if(!poly.IsWriteEnabled)
                poly.UpgradeOpen();
            
            poly.XData = resultBuffer;
            return guid;
        }
        /// <summary>
        /// Adds appName to the RegApp table when missing, in a transaction of its own; called from
        /// inside InsertRoomTag's transaction, it nests in that one. Calling it again changes
        /// nothing because Has short-circuits.
        /// </summary>
        public void EnsureApplicationRegistration(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                RegAppTable regAppTable = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (!regAppTable.Has(appName)){
                    regAppTable.UpgradeOpen();
                    RegAppTableRecord newRecord = new RegAppTableRecord();
                    newRecord.Name = appName;
                    regAppTable.Add(newRecord);
                    tr.AddNewlyCreatedDBObject(newRecord, true);
                }
                // Committing even when nothing was added ends the transaction normally; without it
                // a new record would be discarded on dispose.
                tr.Commit(); // Commit changes to the database
            }
        }

        /// <summary>
        /// Turns a closed polyline into a tagged room: it prompts for name and level, ensures the
        /// text style, layer and tag block, picks the next free number, inserts a reference with
        /// filled attributes, records the area link and lets a jig place it. Nothing is kept unless
        /// the jig returns OK, because only then is Commit reached.
        /// </summary>
        public void InsertRoomTag(Document doc, ObjectId curveId, string blockName)
        {
            Settings settings = Settings.Default;

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Create room tag: text and polyline
                
                Polyline pl = tr.GetObject(curveId, OpenMode.ForRead) as Polyline;

                // Only closed polylines are accepted; throwing here leaves the transaction
                // uncommitted, so the drawing is unchanged.
                if (!pl.Closed)
                    throw new Exception("\n" + LocalizationManager.GetString("ErrRoomTagCurveNotClosed"));
                // Room name prompt, defaulting to the localized Room text; spaces are allowed so
                // names of several words come through whole.
                PromptStringOptions pso =
                    new PromptStringOptions("\n" + MelroBex.LocalizationManager.GetString("PromptRoomNumber"));
                pso.AllowSpaces = true;
                pso.UseDefaultValue = true;
                pso.DefaultValue = MelroBex.LocalizationManager.GetString("Room");
                PromptResult roomNameRes = doc.Editor.GetString(pso);
                // Cancelling returns before Commit, so disposing the transaction discards
                // everything done so far.
                if (roomNameRes.Status != PromptStatus.OK) return;

                PromptStringOptions pso2 =
                    new PromptStringOptions("\n" + MelroBex.LocalizationManager.GetString("PromptLevelNumber"));
                pso2.UseDefaultValue = true;
                // App.roomLevel carries the last level entered, so tagging several rooms on one
                // level only needs Enter here.
                pso2.DefaultValue = App.roomLevel;
                PromptResult level = doc.Editor.GetString(pso2);
                if (level.Status != PromptStatus.OK) return;
                App.roomLevel = level.StringResult;

                

                StyleManager smgr = new StyleManager();
                // The style name and height follow the Scale setting: with Scale 100 the style is
                // BT_100 with text height 300.
                ObjectId textStyleId = smgr.CreateTextStyle(doc, $"BT_{settings.Scale}", settings.Scale*3, settings.Font,
                    false, false, settings.WidthFactor, 0);

                LayerManager lmgr = new LayerManager();
                ObjectId layerId = lmgr.CreateLayer(doc, "BT_" + MelroBex.LocalizationManager.GetString("RoomTagBlock"), 
                    Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 131), LineWeight.LineWeight015, false, false);

                BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Reuses the tag block named blockName_Scale, or builds it with all its attribute
                // definitions.
                ObjectId btrId = GetRoomTagBlockId(blockName, bt, tr, layerId, textStyleId);
                BlockTableRecord blockRec = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);

                // Picks the lowest number from 1 to 99 not yet used on this level among the
                // existing references of the block.
                int roomNumber = GetRoomNumber(level.StringResult, blockRec, tr);

                BlockTableRecord currentSpace = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);

                // The reference is appended to the current space, which may be model space or a
                // paper space layout.
                using (var blRec = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite))
                {
                    string plIntPtr = pl.Id.OldIdPtr.ToString();
                    double plarea = pl.Area;
                    // Removing first does nothing when the static handler is not attached, and it
                    // keeps the handler from being attached twice, which would run each update
                    // twice.
                    doc.Database.ObjectModified -= new ObjectEventHandler(ObjectModified); // listen once
                    doc.Database.ObjectModified +=
                        new ObjectEventHandler(ObjectModified);

                    // Inserted at the origin and moved into the current UCS; the jig below moves
                    // it to the picked point.
                    BlockReference blkRef = new BlockReference(new Point3d(), blockRec.ObjectId);
                    blkRef.TransformBy(doc.Editor.CurrentUserCoordinateSystem);
                    blRec.AppendEntity(blkRef);
                    tr.AddNewlyCreatedDBObject(blkRef, true);

                    // Annotative?
                    #region "Annotative"
                    if (blockRec.Annotative == AnnotativeStates.True)
                    {
                        // For an annotative block, the reference gets the drawing's current
                        // annotation scale as a context.
                        ObjectContextManager ocm = doc.Database.ObjectContextManager;
                        ObjectContextCollection occ = ocm.GetContextCollection(annoScalesDict);
                        blkRef.AddContext(occ.CurrentContext);
                    }
                    else
                    {
                        // scale (pg 28 of dev guide) factors (must be >0, and 
                        // if not uniform, rotation will be lost)  If the blockref 
                        // is in a paperspace viewport, skip this step - adjust text 
                        // sizes in the block def instead (see "text scaling" xref 
                        // below for another situation) 
                        // This entire step is probably optional since the block is inserted
                        // at 1.0 scale. Also,LibreCad and DWG Trueview do not follow the 
                        // Autocad Annotation spec and don't recognize the annotative tags.
                        blkRef.ScaleFactors = new Scale3d(1.0);
                        blkRef.Visible = false; // "when the block table record is annotative 
                                                // the block reference should not be shown 
                                                // itself, but overriden by the 
                                                // block reference context.
                    }
                    #endregion "Annotative"

                    // Now check the attributes
                    // When we insert a block reference with multiple
                    // attribute definitions, we need to tie them together
                    // as a group so they can be moved as one.

                    // BUT, we also need to associate the attribute with its definition,
                    // so we use a dictionary from attribute Id to attribute def Id
                    Dictionary<ObjectId, ObjectId> attIdsDict = new Dictionary<ObjectId, ObjectId>();

                    // if the block has attrib data, iterate thru them setting attribs
                    if (blockRec.HasAttributeDefinitions)
                    {
                        // Every entity of the definition is visited; only non-constant attribute
                        // definitions produce references, so constant texts stay in the
                        // definition.
                        foreach (ObjectId adId in blockRec)
                        {
                            DBObject obj = tr.GetObject(adId, OpenMode.ForRead);
                            AttributeDefinition ad = obj as AttributeDefinition;
                            if ((ad != null) && (ad.Constant == false))
                            {
                                // this is a non-constant attrib def -
                                // create an attribute reference
                                AttributeReference ar = new AttributeReference();
                                // Copies position, height and style from the definition and places
                                // them through the reference's transform, so the attribute sits
                                // where the definition sits relative to the inserted block.
                                ar.SetAttributeFromBlock(ad, blkRef.BlockTransform);

                                // check what tag we have
                                ar.TextString = ad.TextString;

                                // PLOCHA_MISTNOSTI gets the area divided by 1,000,000, so
                                // 12,500,000 becomes 12.50 m². CISLO_MISTNOSTI joins level and a
                                // two-digit number, so level 2 and number 5 give 2.05. ID_KRIVKY
                                // gets the GUID just written to the polyline, and other tags keep
                                // the definition's default text.
                                switch (ad.Tag)
                                {
                                    case "PLOCHA_MISTNOSTI":
                                        double areaSqr = pl.Area / 1000000;
                                        ar.TextString = areaSqr.ToString("N2") + " m²";
                                        break;
                                    case "NAZEV_MISTNOSTI":
                                        ar.TextString = roomNameRes.StringResult;
                                        break;
                                    case "CISLO_MISTNOSTI":
                                        ar.TextString = level.StringResult + "." + 
                                            (String.Format("{0:00}", roomNumber));
                                        break;
                                    case "ID_KRIVKY":
                                        string guid = AttachNewGUIDToPolyline(pl, tr);
                                        ar.TextString = guid;
                                        break;
                                    default:
                                        ar.TextString = ad.TextString;
                                        break;
                                }

                                // Appending to the reference gives ar the Id that the area link
                                // below records and that attIdsDict keys on.
                                ObjectId attAtCollection = blkRef.AttributeCollection.AppendAttribute(ar);
                                switch (ad.Tag)
                                {
                                    case "PLOCHA_MISTNOSTI":
                                        // Drops map entries whose objects no longer open, records
                                        // this polyline's area attribute, then saves both maps as
                                        // handle strings in model space's extension dictionary. A
                                        // polyline tagged twice keeps only its latest attribute,
                                        // because the indexer overwrites.
                                        CleanupDictionary(doc, tr);
                                        mCurveIdToTextRefId[pl.Id.OldIdPtr] = ar.Id.OldIdPtr;
                                        UpdateExtensionDictionary(doc, tr);
                                        break;
                                }
                                tr.AddNewlyCreatedDBObject(ar, true);
                                // Keyed by the attribute's Id in the reference and valued by its
                                // definition's Id, for BlockEntityJig.
                                attIdsDict.Add(attAtCollection, ad.ObjectId);
                            }
                        }
                    }
                    // the jig is used to position the new blockref
                    BlockEntityJig entJig = new BlockEntityJig(
                        doc.Editor.CurrentUserCoordinateSystem, tr,
                        blkRef, attIdsDict);

                    // Only OK reaches Commit below; otherwise the reference, its attributes and
                    // the GUID are discarded with the transaction.
                    PromptStatus ps = entJig.Run();

                    // This works regardless of jig status since Escape
                    // will only calcel the current execution of this
                    // function
                    if (ps != PromptStatus.OK)
                        return;
                }
                tr.Commit();
            }
        }

        #region "Room Table functions"
        /// <summary>
        /// Runs for every object modified in a database it is attached to, and filters by the
        /// session pointers of tracked polylines. For a tracked one it opens a separate
        /// transaction, refills every registered table and rewrites the linked area attribute; a
        /// room grown to 15,000,000 then reads 15.00 m². Any exception, such as a linked attribute
        /// that no longer opens, is printed to the console and swallowed.
        /// </summary>
        public static void ObjectModified(object sender, ObjectEventArgs args)
        {
            IntPtr plId = args.DBObject.Id.OldIdPtr;
            if (mCurveIdToTextRefId.ContainsKey(plId))
            {

                // Handles and messages for table filling go through the active document, not a
                // document derived from args.
                Document doc = Application.DocumentManager.MdiActiveDocument;
                IntPtr textId = mCurveIdToTextRefId[plId];

                try
                {
                    Polyline pl = args.DBObject as Polyline;
                    using (Transaction tr = args.DBObject.Database.TransactionManager.StartTransaction())
                    {
                        // All tables are refilled, not only those listing this polyline, since the
                        // map does not record which tables hold which curve.
                        if (mTables.Count > 0)
                        {
                            foreach (KeyValuePair<ObjectId, TableData> item in mTables)
                            {
                                Table table = tr.GetObject(item.Key, OpenMode.ForWrite) as Table;
                                TableData tableData = mTables[item.Key];
                                
                                List<TableColumn> columns = GetTableColumns();
                                // The refill writes rows from index 2 onward and then the total
                                // row; columns are read fresh from Settings on each call.
                                FillRoomTableData(appName, doc, tr, tableData.objIds, table, columns);
                            }
                        }
                        // Rebuilds an ObjectId from the stored pointer, which is only meaningful
                        // within the session that produced it.
                        ObjectId objId = new ObjectId(textId);
                        AttributeReference ar = tr.GetObject(objId, OpenMode.ForWrite) as AttributeReference;
                        double area = pl.Area / 1000000;
                        ar.TextString = area.ToString("N2") + " m²";

                        tr.Commit();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());

                }
            }
        }

        /// <summary>
        /// Rebuilds both static maps from the Xrecords saved in model space's extension dictionary
        /// and attaches ObjectModified to this document's database, so area and table updates
        /// resume for it. It uses the caller's transaction and locks the document itself. Errors
        /// are printed and swallowed, leaving the maps as far as they were filled.
        /// </summary>
        public static void ReloadExtensionDictionary(Document doc,Transaction tx)
        {
            doc.Database.ObjectModified -= new ObjectEventHandler(ObjectModified); // listen once
            doc.Database.ObjectModified +=
                                new ObjectEventHandler(ObjectModified);

            try
            {
                using (doc.LockDocument())
                {
                using (BlockTable bt = tx.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    // Model space is opened for write so that a missing extension dictionary can
                    // be created.
                    using (BlockTableRecord ms = (BlockTableRecord)bt[BlockTableRecord.ModelSpace].
                                                    GetObject(OpenMode.ForWrite))
                    {

                            // Creates an empty extension dictionary when none exists, so the
                            // lookups below find no keys instead of failing.
                            if (ms.ExtensionDictionary == ObjectId.Null)
                            {
                                try
                                {
                                    ms.UpgradeOpen();
                                    ms.CreateExtensionDictionary();
                                    ms.DowngradeOpen();
                                }
                                catch (System.Exception ex)
                                {
                                    System.Console.WriteLine(ex.ToString());
                                }
                            }
                            String sKeyNamePoly = "BT_ROOM_TAG_DICTIONARY";
                            DBDictionary tagDict = tx.GetObject(ms.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
                            if (tagDict.Contains(sKeyNamePoly))
                            {
                                
                                // We check for the name of the Xrecord in the dictionary.
                                ObjectId xrecOId = tagDict.GetAt(sKeyNamePoly);
                                Xrecord xRec = tx.GetObject(xrecOId, OpenMode.ForRead) as Xrecord;
                                using (ResultBuffer resultBuf = xRec.Data)
                                {
                                    // The whole map is one string in the first TypedValue, as
                                    // UpdateExtensionDictionary writes it.
                                    TypedValue tv = resultBuf.AsArray()[0];
                                    string mCurveIds = tv.Value as string;
                                    ProcessValueToDictionary(doc, mCurveIds);
                                }
                            }
                            
                            // Table registrations live under a second key of the same dictionary.
                            String sKeyNameTable = "BT_ROOM_TABLE_DICTIONARY";
                            DBDictionary tableDict = tx.GetObject(ms.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
                            if (tableDict.Contains(sKeyNameTable))
                            { 

                                ObjectId xrecOId = tableDict.GetAt(sKeyNameTable);
                                Xrecord xRec = tx.GetObject(xrecOId, OpenMode.ForRead) as Xrecord;
                                using (ResultBuffer resultBuf = xRec.Data)
                                {
                                    TypedValue tv = resultBuf.AsArray()[0];
                                    string value = tv.Value as string;
                                    ProcessValueToTableDictionary(doc, value);
                                }

                            }
                    }
                }
                }

                
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Parses the tag map string written by UpdateExtensionDictionary: pairs of decimal handles
        /// joined by '&gt;' and each ended by ';', such as "420&gt;421;500&gt;501;". Splitting
        /// yields a trailing empty item, which has no '&gt;' and is skipped. A pair whose handle
        /// lookup throws, or a repeated key that makes Add throw, is dropped, so the first
        /// occurrence of a key wins.
        /// </summary>
        private static void ProcessValueToDictionary(Document doc, string value)
        {
            // Clearing first makes a reload replace the current map rather than merge with it.
            mCurveIdToTextRefId.Clear();
            string[] result = value.Split(new char[] { ';' });
            foreach (string item in result)
            {
                if (item.Contains(">"))
                {
                    string[] ids = item.Split(new char[] { '>' });
                    Int64 k = Convert.ToInt64(ids[0]);
                    Int64 v = Convert.ToInt64(ids[1]);
                    try
                    {
                        IntPtr key = getObjectForHandle(doc, k);
                        IntPtr val = getObjectForHandle(doc, v);
                        mCurveIdToTextRefId.Add(key, val);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Parses the table string: each entry is a table handle, '&gt;', then member handles each
        /// followed by ',', and ends with ';', such as "500&gt;430,431,;". The trailing comma
        /// leaves an empty item that Convert.ToInt64 rejects; the inner catch skips it, as it skips
        /// any member whose lookup fails. An entry whose table handle fails is dropped whole.
        /// </summary>
        private static void ProcessValueToTableDictionary(Document doc, string value)
        {
            mTables.Clear();
            string[] result = value.Split(new char[] { ';' });
            foreach (string item in result)
            {
                if (item.Contains(">"))
                {
                    string[] kv = item.Split(new char[] { '>' });
                    try
                    {
                        Int64 k = Convert.ToInt64(kv[0]);
                        IntPtr key = getObjectForHandle(doc, k);
                        string[] ids = kv[1].Split(new char[] { ',' });
                        List<ObjectId> objects = new List<ObjectId>();
                        foreach (string oi in ids)
                        {
                            try
                            {
                                Int64 v = Convert.ToInt64(oi);
                                IntPtr val = getObjectForHandle(doc, v);
                                objects.Add(new ObjectId(val));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        TableData td = new TableData();
                        td.objIds = objects;
                        mTables.Add(new ObjectId(key),td);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Turns a saved handle into the session pointer the maps use; createIfNotFound is false,
        /// so an unknown handle does not make a new id.
        /// </summary>
        private static IntPtr getObjectForHandle(Document doc, Int64 val)
        {
            ObjectId ptr = doc.Database.GetObjectId(false, new Handle(val), 0);
            return ptr.OldIdPtr;  
        }

        /// <summary>
        /// Serializes both maps to handle strings and replaces the two Xrecords in model space's
        /// extension dictionary. Handles are used because the pointer keys change between sessions,
        /// while handles are saved with the drawing. Cleanup runs first, and any pair whose lookup
        /// still throws is removed from the map as well as left out of the string, so saved text
        /// and memory agree.
        /// </summary>
        private static void UpdateExtensionDictionary(Document doc, Transaction tx)
        {
            CleanupDictionary(doc,tx);
            string value = "";
            foreach (KeyValuePair<IntPtr, IntPtr> pair in mCurveIdToTextRefId.ToList()) // a copy: failed pairs are removed
            {
                try
                {
                    long aKey = getHandleForObject(doc, tx, pair.Key);
                    long aValue = getHandleForObject(doc, tx, pair.Value);
                    // A polyline with handle value 420 and its area attribute 421 append
                    // "420>421;".
                    value += aKey.ToString() + ">" + aValue.ToString() + ";";
                }
                catch(Exception e)
                {
                    mCurveIdToTextRefId.Remove(pair.Key);
                }
            }

            string tableValue = "";
            foreach (KeyValuePair<ObjectId, TableData> pair in mTables.ToList()) // a copy: failed tables are removed
            {
                try
                {
                    long aKey = getHandleForObject(doc, tx, pair.Key.OldIdPtr);
                    // A table with handle 500 listing tags 430 and 431 becomes "500>430,431,;";
                    // ProcessValueToTableDictionary skips the empty item after the last comma.
                    tableValue +=  aKey.ToString() + ">";
                    foreach (ObjectId objId in pair.Value.objIds)
                    {
                        long aValue = getHandleForObject(doc, tx, objId.OldIdPtr);
                        tableValue += aValue.ToString() + ",";
                    }
                    tableValue += ";";
                }
                catch (Exception e)
                {
                    mTables.Remove(pair.Key);
                }
            }

            using (BlockTable bt = tx.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
            {
                using (BlockTableRecord ms = (BlockTableRecord)bt[BlockTableRecord.ModelSpace].
                                                GetObject(OpenMode.ForWrite))
                {

                    if (ms.ExtensionDictionary == ObjectId.Null)
                    {
                            ms.UpgradeOpen();
                            ms.CreateExtensionDictionary();
                            ms.DowngradeOpen();
                    }
                    String sKeyName = "BT_ROOM_TAG_DICTIONARY";
                    DBDictionary tagDict = tx.GetObject(ms.ExtensionDictionary,
                                                         OpenMode.ForWrite) as DBDictionary;

                    // A new Xrecord is made on each save; SetAt puts it under the fixed key, so
                    // the key refers to the latest string.
                    using (Xrecord xRec = new Xrecord())
                    {
                        tagDict.UpgradeOpen();
                        using (ResultBuffer resultBuf = new ResultBuffer())
                        {
                            resultBuf.Add(new TypedValue((int)DxfCode.Text, value));
                            xRec.Data = resultBuf;
                            tagDict.SetAt(sKeyName, xRec);
                            tx.AddNewlyCreatedDBObject(xRec, true);
                        }
                    }

                    String sKeyNameTable = "BT_ROOM_TABLE_DICTIONARY";
                    DBDictionary tableDict = tx.GetObject(ms.ExtensionDictionary,
                                                         OpenMode.ForWrite) as DBDictionary;
                    using (Xrecord xRec = new Xrecord())
                    {
                        tableDict.UpgradeOpen();
                        using (ResultBuffer resultBuf = new ResultBuffer())
                        {
                            resultBuf.Add(new TypedValue((int)DxfCode.Text, tableValue));
                            xRec.Data = resultBuf;

                            tableDict.SetAt(sKeyNameTable, xRec);

                            tx.AddNewlyCreatedDBObject(xRec, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes map entries whose objects can no longer be opened in tx, for example erased
        /// polylines, attributes or tables. Removals are collected first and applied after each
        /// loop, because a Dictionary cannot change while it is enumerated. A table entry goes if
        /// its own id or any member id fails.
        /// </summary>
        private static void CleanupDictionary(Document doc, Transaction tx)
        {
            List<IntPtr> oidKeyRemove = new List<IntPtr>();
            foreach (KeyValuePair<IntPtr, IntPtr> pair in mCurveIdToTextRefId)
            {
                try
                {
                    long aKey = getHandleForObject(doc, tx, pair.Key);
                    long aValue = getHandleForObject(doc, tx, pair.Value);
                }
                catch (Exception e)
                {
                    oidKeyRemove.Add(pair.Key);
                }
            }
            foreach (IntPtr id in oidKeyRemove)
            {
                mCurveIdToTextRefId.Remove(id);
            }

            List<ObjectId> removedFromTables = new List<ObjectId>();
            foreach (KeyValuePair<ObjectId, TableData> pair in mTables)
            {
                try
                {
                    long aKey = getHandleForObject(doc, tx, pair.Key.OldIdPtr);
                    foreach (ObjectId objId in pair.Value.objIds)
                    {
                        long aValue = getHandleForObject(doc, tx, objId.OldIdPtr);
                    }
                }
                catch (Exception e)
                {
                    removedFromTables.Add(pair.Key);
                }
            }
            foreach (ObjectId id in removedFromTables)
            {
                mTables.Remove(id);
            }
        }

        /// <summary>
        /// Converts a session pointer back to an ObjectId, opens it and returns its handle value;
        /// when the object cannot be opened it throws, and the callers use that as their staleness
        /// test.
        /// </summary>
        private static long getHandleForObject(Document doc, Transaction tx, IntPtr value)
        {
            DBObject retObj = tx.GetObject(new ObjectId(value), OpenMode.ForRead);
            return retObj.Handle.Value;
        }

        /// <summary>
        /// Returns the tag block for the current scale, named blockName_Scale (ROOM with Scale 50
        /// gives ROOM_50), building it when absent. A new block gets visible number, name and area
        /// attributes stacked downward and five hidden ones below them, with heights and offsets
        /// scaled by Scale. A different Scale therefore makes a separate block instead of changing
        /// existing tags.
        /// </summary>
        ObjectId GetRoomTagBlockId(string blockName, BlockTable bt, Transaction tx, ObjectId layerId, ObjectId textStyleId)
        {
            Settings settings = Settings.Default;
            blockName = $"{blockName}_{settings.Scale}";
            ObjectId roomTagBlkRecId = ObjectId.Null;

            if (bt.Has(blockName))
            {
                roomTagBlkRecId = bt[blockName];
            }
            else
            {
                using (BlockTableRecord btr = new BlockTableRecord())
                {
                    btr.Name = blockName;

                    bt.UpgradeOpen();
                    // we need a blockrecid to create the attributes! 
                    roomTagBlkRecId = bt.Add(btr);
                    tx.AddNewlyCreatedDBObject(btr, true);

                    BlockAttribute ba = new BlockAttribute();
                    ba.Text = "000";
                    ba.Tag = "CISLO_MISTNOSTI";
                    ba.Prompt = MelroBex.LocalizationManager.GetString("RoomNumber");
                    // Heights are 4, 3 and 2 times Scale, and baselines sit at 0, -6 and -10.5
                    // times Scale; with Scale 100 the area line is at y -1050 with height 200.
                    ba.TextHeight = settings.Scale * 4;
                    ba.WidthFactor = settings.WidthFactor;
                    blockManager.CreateAttribute(btr, new Point3d(0, 0, 0), ba, layerId, textStyleId);

                    BlockAttribute ba2 = new BlockAttribute();
                    ba2.Text = MelroBex.LocalizationManager.GetString("Room");
                    ba2.Tag = "NAZEV_MISTNOSTI";
                    ba2.Prompt = MelroBex.LocalizationManager.GetString("RoomName");
                    ba2.TextHeight = settings.Scale * 3;
                    ba2.WidthFactor = settings.WidthFactor;
                    // Visibility of name and area follows RName and RArea when the block is first
                    // built; an existing block is returned as it is.
                    ba2.IsHidden = !settings.RName;
                    blockManager.CreateAttribute(btr, new Point3d(0, settings.Scale * -6, 0), ba2, layerId, textStyleId);

                    BlockAttribute ba3 = new BlockAttribute();
                    ba3.Text = "";
                    ba3.Tag = "PLOCHA_MISTNOSTI";
                    ba3.Prompt = MelroBex.LocalizationManager.GetString("RoomArea");
                    ba3.TextHeight = settings.Scale * 2;
                    ba3.WidthFactor = settings.WidthFactor;
                    ba3.IsHidden = !settings.RArea;
                    blockManager.CreateAttribute(btr, new Point3d(0, settings.Scale * -10.5, 0), ba3, layerId, textStyleId);
                    
                    List<BlockAttribute> blockAttributes = new List<BlockAttribute>();
                    // ID_KRIVKY holds the GUID that links the tag to its polyline for
                    // FillRoomTableData; it is created both hidden and AbsolutelyHidden.
                    blockAttributes.Add(new BlockAttribute
                    {Text = "",Tag = "ID_KRIVKY", Prompt = MelroBex.LocalizationManager.GetString("CurveId"),
                        TextHeight = settings.Scale, WidthFactor = 1.0, IsHidden = true, AbsolutelyHidden = true});

                    // These four tags back the optional table columns from GetTableColumns, and
                    // their names must match the AttrName values there.
                    blockAttributes.Add(new BlockAttribute
                    { Text = "", Tag = "PODLAHA", Prompt = MelroBex.LocalizationManager.GetString("Floor"),
                            TextHeight = settings.Scale, WidthFactor = 1.0, IsHidden = true
                    });
                    blockAttributes.Add(new BlockAttribute
                    {
                        Text = "",
                        Tag = "STENY",
                        Prompt = MelroBex.LocalizationManager.GetString("walls"),
                        TextHeight = settings.Scale,
                        WidthFactor = 1.0,
                        IsHidden = true
                    });
                    blockAttributes.Add(new BlockAttribute
                    {
                        Text = "",
                        Tag = "STROP",
                        Prompt = MelroBex.LocalizationManager.GetString("Ceiling"),
                        TextHeight = settings.Scale,
                        WidthFactor = 1.0,
                        IsHidden = true
                    });
                    blockAttributes.Add(new BlockAttribute
                    {
                        Text = "",
                        Tag = "POZNAMKA",
                        Prompt = MelroBex.LocalizationManager.GetString("note"),
                        TextHeight = settings.Scale,
                        WidthFactor = 1.0,
                        IsHidden = true
                    });
                    // Hidden attributes start at -13 times Scale and step down 1.5 times Scale
                    // each, so with Scale 100 they sit at -1300, -1450, -1600, -1750 and -1900 in
                    // list order.
                    double yOffset = -settings.Scale * 13;
                    foreach (BlockAttribute blockAttr in blockAttributes) {
                        blockManager.CreateAttribute(btr, new Point3d(0, yOffset, 0), blockAttr, layerId, textStyleId);
                        yOffset = yOffset - (settings.Scale * 1.5);
                    }
                }
            }
            return roomTagBlkRecId;
        }
        /// <summary>
        /// Builds a field that reads the polyline's Area through its session pointer and evaluates
        /// it once before returning it.
        /// </summary>
        Field GetAreaField(Polyline polyline)
        {
            string intptr = polyline.Id.OldIdPtr.ToString();
            Field areaField = new Field($@"%<\AcObjProp.16.2 Object(%<\_ObjId {intptr}>%).Area \f ""%lu2%pr2%ps[, m²]%ds44%ct8[1e-006]"">%");
            areaField.Evaluate();
            return areaField;
        }

        /// <summary>
        /// Collects the numbers already used on this level from every reference of the tag block
        /// and returns the lowest free one from 1 to 99. Only CISLO_MISTNOSTI texts starting with
        /// the level and a dot count, and the number is their last two digits: with level 2, texts
        /// 2.01 and 2.03 make the result 2. When all 99 are taken, FirstOrDefault yields 0.
        /// </summary>
        int GetRoomNumber(string level, BlockTableRecord block, Transaction tx)
        {
            HashSet<int> roomNumbers = new HashSet<int>();
            var blockRefs = block.GetBlockReferenceIds(true, true);

            foreach (ObjectId item in blockRefs)
            {
                using (var blockRef = tx.GetObject(item, OpenMode.ForRead) as BlockReference)
                {
                    foreach (ObjectId attrRef in blockRef.AttributeCollection)
                    {
                        using (var attreRef = tx.GetObject(attrRef, OpenMode.ForRead) as AttributeReference)
                        {
                            if (string.Equals(attreRef.Tag, "CISLO_MISTNOSTI"))
                            {
                                // The dot keeps level 1 from matching texts of level 12, since
                                // "12.04" does not start with "1.".
                                if (attreRef.TextString.StartsWith(level + "."))
                                {
                                    string roomNumber = Regex.Replace(attreRef.TextString, "^" + Regex.Escape(level) + "\\.", string.Empty);
                                    Match matchRoomNumber = Regex.Match(attreRef.TextString, @"\d{2}$");
                                    if (matchRoomNumber.Success)
                                    {
                                        // Texts not ending in two digits, like 2.7, are ignored
                                        // and do not block a number.
                                        roomNumbers.Add(Convert.ToInt16(matchRoomNumber.Groups[0].Value));
                                    }
                                }
                                // Only the first CISLO_MISTNOSTI of each reference is considered.
                                break;
                            }
                        }
                    }
                }
            }
            int firstUnused = Enumerable.Range(1, 99)
                      .Except(roomNumbers)
                      .OrderBy(x => x).FirstOrDefault();
            return firstUnused;
        }

        /// <summary>
        /// Asks for a level, gathers the references of the current-scale tag block whose number
        /// starts with that level, orders them by number text, and after a picked point builds the
        /// table. Without the block or any matching reference it writes a message and aborts.
        /// Cancelling the point prompt still commits the transaction, which by then has only read
        /// objects.
        /// </summary>
        public void CreateRoomTable(string roomBlockName)
        {
            Settings settings = Settings.Default;

            double roomHeight = settings.Scale * 3;
            double headerHeight = settings.Scale * 6;

            StyleManager smgr = new StyleManager();
            LayerManager lmgr = new LayerManager();

            Document doc = Application.DocumentManager.MdiActiveDocument;

            PromptStringOptions pso2 =
                new PromptStringOptions("\n" + MelroBex.LocalizationManager.GetString("PromptLevelNumber"));
            pso2.UseDefaultValue = true;
            pso2.DefaultValue = App.roomLevel;
            PromptResult level = doc.Editor.GetString(pso2);
            if (level.Status != PromptStatus.OK) return;
            string lvlString = level.StringResult;

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                string blockName = $"{roomBlockName}_{settings.Scale}";
                BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt.Has(blockName))
                {
                    var btr = tr.GetObject(bt[blockName], OpenMode.ForRead) as BlockTableRecord;
                    ObjectIdCollection oRefs = btr.GetBlockReferenceIds(true, false);
                    if(oRefs == null || oRefs.Count == 0)
                    {
                        doc.Editor.WriteMessage("\n" + LocalizationManager.GetString("RoomLabelNotFound"));
                        tr.Abort();
                        return;
                    }
                    Dictionary<ObjectId, string> filteredReferences = new Dictionary<ObjectId, string>();
                    foreach (ObjectId roomLabel in oRefs)
                    {

                        using (var br = tr.GetObject(roomLabel, OpenMode.ForRead) as BlockReference)
                        {

                            if (br.AttributeCollection.Count > 0)
                            {
                                foreach (ObjectId item in br.AttributeCollection)
                                {
                                    using (var blAtt = tr.GetObject(item, OpenMode.ForRead) as AttributeReference)
                                    {
                                        // The same level-plus-dot test as GetRoomNumber; the first
                                        // matching number tag decides, so each reference is added
                                        // once.
                                        if (string.Equals(blAtt.Tag, "CISLO_MISTNOSTI") 
                                            && blAtt.TextString.StartsWith(lvlString + "."))
                                        {
                                            // create collection - with short number and id
                                            filteredReferences.Add(roomLabel,blAtt.TextString);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Sorting is by the number text as a string, so with two-digit numbers 2.02
                    // comes before 2.10; this order becomes the row order that the table
                    // registers.
                    var sortedFilteredRefs = filteredReferences.OrderBy(x => x.Value).Select(v => v.Key).ToList();
                    if (sortedFilteredRefs.Count == 0)
                    {
                        doc.Editor.WriteMessage("\n" + string.Format(LocalizationManager.GetString("RoomLabelLevelNotFound"), lvlString));
                        tr.Abort();
                        return;
                    }
                    PromptPointResult pr = doc.Editor.GetPoint("\n" + LocalizationManager.GetString("PromptRoomTablePoint") + ": ");
                    if (pr.Status == PromptStatus.OK)
                    {
                        CreateRoomTableAtPoint(appName, settings, smgr, lmgr, doc, tr, bt, sortedFilteredRefs, pr);
                    }
                }
                else
                {
                    doc.Editor.WriteMessage("\n" + LocalizationManager.GetString("RoomLabelNotFound"));
                    tr.Abort();
                    return;
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Builds a table at the picked point with number, name and area columns plus the enabled
        /// optional ones, fills it from the sorted references, appends it to model space and
        /// registers it in mTables so later polyline edits refill it. Exceptions while shaping the
        /// table are written to the command line, and the table is still appended.
        /// </summary>
        static void CreateRoomTableAtPoint(string appName, Settings settings, StyleManager styleManager, LayerManager layerManager, Document doc,
            Transaction tx, BlockTable bt, List<ObjectId> sortedFilteredRefs, PromptPointResult pr)
        {
            double roomHeight = settings.Scale * 3;
            double headerHeight = settings.Scale * 6;
            using (var tb = new Table())
            {
                List<TableColumn> columns = GetTableColumns();
                try
                {
                    ObjectId textStyleId = styleManager.CreateTextStyle(doc, $"BT_{roomHeight}", roomHeight, settings.Font,
                        false, false, settings.WidthFactor, 0);

                    ObjectId roomTableLayerId = layerManager.CreateLayer(doc, "BT_" + LocalizationManager.GetString("RoomTableLayer"),
        Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 131), LineWeight.LineWeight015, false, false);
                    tb.TableStyle = styleManager.CreateTableStyle(doc, "BT_" + LocalizationManager.GetString("RoomTableStyle"));
                    tb.LayerId = roomTableLayerId;
                    tb.Position = pr.Value;
                    int rowI = 0;
                        
                    // Three fixed columns plus one per enabled option, each Scale*10 wide at
                    // first; final widths are set below.
                    tb.InsertColumns(0, settings.Scale * 10, columns.Count + 3);

                    // Header

                    // insert default rows
                    if (!(tb.Rows.Count > 0))
                    {
                        tb.InsertRows(0, headerHeight, 1);
                    }

                    int colOffset = 0;
                    
                    // Together with the insert above, this leaves at least two rows: row 0 is the
                    // header, and data starts at row 2 in FillRoomTableData.
                    tb.InsertRows(0, headerHeight, 1);
                    
                    // Fixed widths are 11 times Scale for number and name and 15 times Scale for
                    // area; optional columns get 30 times Scale at the index GetTableColumns gave
                    // them.
                    tb.Columns[0].Width = settings.Scale * 11;
                    tb.Columns[1].Width = settings.Scale * 11;
                    tb.Columns[2].Width = settings.Scale * 15;
                    foreach (TableColumn column in columns) {
                        tb.Columns[column.Index+colOffset].Width = settings.Scale * 30;
                    }

                    rowI = 0;
                    double areaSize = tb.Columns[1].Width;
                    tb.Rows[rowI].Height = headerHeight + settings.Scale * 2;
                    tb.Cells[rowI, 0].TextString = LocalizationManager.GetString("STR_NUMBER_SHORT"); 
                    tb.Cells[rowI, 1].TextString = LocalizationManager.GetString("name"); 
                    // The area header is two lines, the label above the unit.
                    string unit = LocalizationManager.GetString("AREA") + "\n\r" + "[m²]";
                    tb.Cells[rowI, 2].TextString = unit;
                    foreach (TableColumn column in columns)
                    {
                        tb.Cells[rowI, column.Index+colOffset].TextString = column.Header;
                    }

                    (tb.Rows[rowI] as CellRange).TextHeight = roomHeight;
                    // The final header height is headerHeight plus 3 times Scale, which is 900
                    // with Scale 100.
                    tb.Rows[rowI].Height = headerHeight + settings.Scale * 3;
                    (tb.Rows[rowI] as CellRange).IsMergeAllEnabled = false;
                    (tb.Rows[rowI] as CellRange).Alignment = CellAlignment.MiddleCenter;
                    (tb.Cells[rowI, 1] as CellRange).Alignment = CellAlignment.MiddleLeft;

                    // Fills the data rows and the total; the text style is applied afterwards, so
                    // it also covers rows this call inserted.
                    FillRoomTableData(appName, doc, tx, sortedFilteredRefs, tb, columns);
                    for (int k = 0; k < tb.Rows.Count; k++)
                    {
                        for (int j = 0; j < tb.Columns.Count; j++)
                        {
                            (tb.Cells[k, j] as CellRange).TextStyleId = textStyleId;
                        }
                    }
                    
                }
                catch(Exception e)
                {
                    doc.Editor.WriteMessage(e.Message + "\n");
                }

                // The table always goes to model space, wherever the room tags are.
                var currentSpace = tx.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                currentSpace.AppendEntity(tb);
                tx.AddNewlyCreatedDBObject(tb, true);
                tb.UpdateDataLink(UpdateDirection.SourceToData, UpdateOption.ForceFullSourceUpdate);
                // The layout is generated only after the table is in the database and filled.
                tb.GenerateLayout();
                tb.UpdateDataLink(UpdateDirection.SourceToData, UpdateOption.ForceFullSourceUpdate);

                TableData td = new TableData();
                td.objIds = sortedFilteredRefs;
                // Registered by the table's Id only once it is in the database, then saved as
                // handles so a reload can restore it.
                mTables.Add(tb.Id, td);
                UpdateExtensionDictionary(doc, tx);
            }
        }

        /// <summary>
        /// Lists the optional columns enabled in Settings, in the fixed order floor, walls,
        /// ceiling, note, giving each the next column index from 3; with only walls and note on,
        /// walls gets 3 and note 4. AttrName is the tag read from each reference and must match a
        /// tag of the block.
        /// </summary>
        static List<TableColumn> GetTableColumns()
        {
            int offset = 2;
            List<TableColumn> columns = new List<TableColumn>();
            Settings settings = Settings.Default;
            if (settings.RFloor)
            {
                offset++;
                columns.Add( new TableColumn {Index = offset, Header = LocalizationManager.GetString("Floor"), AttrName = "PODLAHA" });
            }
            if (settings.RWall)
            {
                offset++;
                columns.Add(new TableColumn { Index = offset, Header = LocalizationManager.GetString("walls"), AttrName = "STENY" });
            }
            if (settings.RCeiling)
            {
                offset++;
                columns.Add(new TableColumn { Index = offset, Header = LocalizationManager.GetString("Ceiling"), AttrName = "STROP" });
            }
            if (settings.RNote)
            {
                offset++;
                columns.Add(new TableColumn { Index = offset, Header = LocalizationManager.GetString("NoteShort"), AttrName = "POZNAMKA" });
            }
            return columns;
        }

        /// <summary>
        /// Returns the first ASCII string in the entity's XData for appName, which
        /// AttachNewGUIDToPolyline writes as the GUID, or null when there is none.
        /// </summary>
        static string GetGUIDFromEntity(string appName, Entity entity, Transaction tx)
        {
            ResultBuffer xdata = entity.GetXDataForApplication(appName);
            if (xdata != null)
            {
                ResultBufferEnumerator enumerator = xdata.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    TypedValue typedValue = enumerator.Current;
                    if (typedValue.TypeCode == (short)DxfCode.ExtendedDataAsciiString)
                        return typedValue.Value.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Scans every block table record, including model space, layouts and block definitions,
        /// and returns the first polyline whose stored GUID equals guid, or ObjectId.Null. Its cost
        /// grows with the whole drawing, and it runs once per table row that holds a GUID.
        /// </summary>
        static ObjectId FindPolylineByGUID(string appName, Document doc, string guid, Transaction tx)
        {
            BlockTable blockTable = (BlockTable)tx.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
            foreach (ObjectId btrId in blockTable)
            {
                BlockTableRecord btr = (BlockTableRecord)tx.GetObject(btrId, OpenMode.ForRead);
                foreach (ObjectId entId in btr)
                {
                    Entity entity = tx.GetObject(entId, OpenMode.ForRead) as Entity;
                    if (entity is Polyline)
                    {
                        string polyGuid = GetGUIDFromEntity(appName, entity, tx);
                        if (polyGuid == guid)
                            return entId;
                    }
                }
            }
            return ObjectId.Null;
        }

        /// <summary>
        /// Tells a handle stored as decimal text from a GUID; a GUID has hyphens, so it never
        /// parses as a long.
        /// </summary>
        static bool IsNumeric(string input)
        {
            long num;
            return long.TryParse(input, out num);
            
        }

        /// <summary>
        /// Writes one row per reference starting at row 2, then a total row. Number, name and
        /// optional cells are fields reading the attributes' TextString, and the area cell is a
        /// field on the polyline's Area, so these cells follow later edits when fields update. A
        /// row whose curve cannot be found, or whose reference lacks a needed tag, throws, is
        /// reported and is skipped without advancing i, so later rooms move up.
        /// </summary>
        static void FillRoomTableData(string appName, Document doc, Transaction tx, 
            List<ObjectId> sortedFilteredRefs, Table tb, List<TableColumn> columns)
        {
            Settings settings = Settings.Default;
            double roomHeight = settings.Scale * 3;
            double headerHeight = settings.Scale * 6;
            double totalArea = 0;
            int i = 2;
            foreach (var blockRefId in sortedFilteredRefs)
            {
                var blRef = tx.GetObject(blockRefId, OpenMode.ForRead) as BlockReference;

                // Maps tag to attribute id so that cells can be built by tag name.
                Dictionary<string, ObjectId> attrs = new Dictionary<string, ObjectId>();
                foreach (ObjectId item in blRef.AttributeCollection)
                {
                    var attr = tx.GetObject(item, OpenMode.ForRead) as AttributeReference;
                    attrs.Add(attr.Tag, attr.Id);
                }

                // Inserts row i only when the table is not yet that long, so a refill reuses
                // existing rows.
                if (!(tb.Rows.Count > i))
                {
                    tb.InsertRows(i, headerHeight, 1);
                }
                // number
                try
                {
                    ObjectId plineId;
                    string id = (tx.GetObject(attrs["ID_KRIVKY"], OpenMode.ForRead) as AttributeReference).TextString;
                    // ID_KRIVKY may hold a decimal handle or a GUID; a handle is resolved
                    // directly, a GUID by scanning the drawing.
                    if (IsNumeric(id))
                    {
                        // we have polyline IDS
                        Handle handle = new Handle(Convert.ToInt64(id));
                        plineId = doc.Database.GetObjectId(false, handle, 0);
                    }
                    else
                    {
                        plineId = FindPolylineByGUID(appName, doc, id, tx);
                    }
                    // If the curve was not found, plineId is Null, and opening it throws; the
                    // catch turns that into a message and a skipped row.
                    var plin = tx.GetObject(plineId, OpenMode.ForRead) as Polyline;
                    tb.Cells[i, 0].TextString = $@"%<\AcObjProp Object(%<\_ObjId {attrs["CISLO_MISTNOSTI"].OldIdPtr.ToString()}>%).TextString>%";
                    // name
                    tb.Cells[i, 1].TextString = $@"%<\AcObjProp Object(%<\_ObjId {attrs["NAZEV_MISTNOSTI"].OldIdPtr.ToString()}>%).TextString>%";
                    // area
                    tb.Cells[i, 2].TextString = $@"%<\AcObjProp.16.2 Object(%<\_ObjId {plineId.OldIdPtr.ToString()}>%).Area \f ""%lu2%pr2%ct8[1e-006]"">%";
                    // podlaha, steny, strop, poznamka 
                    foreach (TableColumn column in columns)
                    {
                        // Indexes come from GetTableColumns and line up with the widths set in
                        // CreateRoomTableAtPoint.
                        tb.Cells[i, column.Index].TextString = $@"%<\AcObjProp Object(%<\_ObjId {attrs[column.AttrName].OldIdPtr.ToString()}>%).TextString>%";
                    }
                    (tb.Rows[i] as CellRange).TextHeight = roomHeight;
                    tb.Rows[i].Height = headerHeight;
                    (tb.Rows[i] as CellRange).Alignment = CellAlignment.MiddleCenter;
                    (tb.Cells[i, 1] as CellRange).Alignment = CellAlignment.MiddleLeft;
                    totalArea += plin.Area; // the total sums the rows filled

                    i++;
                }
                catch (Exception e) { 
                    doc.Editor.WriteMessage(e.Message + "\n");
                }
            }

            // The total goes in the row after the last filled one: three filled rooms use rows 2
            // to 4, and the total lands in row 5.
            if (!(tb.Rows.Count > i))
            {
                tb.InsertRows(i, headerHeight, 1);
            }
            // The summed area is divided by 1,000,000 and written as static text, not a field:
            // rooms of 12,500,000 and 7,250,000 give 19.75, which only changes when the table is
            // refilled.
            tb.Cells[i, 2].TextString = (totalArea / 1000000).ToString("N2");
            (tb.Rows[i] as CellRange).TextHeight = roomHeight;
            tb.Rows[i].Height = headerHeight;
            (tb.Rows[i] as CellRange).Alignment = CellAlignment.MiddleCenter;
            tb.Cells[i, 1].TextString = LocalizationManager.GetString("TOTAL");
            (tb.Cells[i, 1] as CellRange).Alignment = CellAlignment.MiddleLeft;
        }
        #endregion 
    }
}
