/*
 * Turns a downloaded DWG detail into a block in the active drawing and lets the user place it.
 * Generate reads the source file into a side database. It copies model-space entities, optionally
 * only those on layers listed in the detail XML, into a new uniquely named block whose origin is
 * the lower-left of their extents. It then prefixes the source layer names, clones the block into
 * the target database and runs an insertion jig. ImportBlock copies an existing named block
 * definition the same way, and AddLayerFilter builds a two-level layer filter tree that matches
 * the prefixed layer names.
 */
using acad_bimtools.Common;
using acad_bimtools.Common.Generator;
using acad_bimtools.Detail.Objects;
using TalriTor.Common;
using MelroBex;
using System;
using System.Collections.Generic;
using System.IO;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.LayerManager;
using ZwSoft.ZwCAD.DatabaseServices;

namespace acad_bimtools.Detail
{
    public class DetailGenerator : BaseGenerator
    {
        /// <summary>
        /// Prefix added to imported layer names and the name of the top-level layer filter; both
        /// filter expressions match on it.
        /// </summary>
        private const string CAD_DETAIL = "CADdetail";
        /// <summary>
        /// Layer 0 keeps its name during import, as the default layer cannot be renamed.
        /// </summary>
        private const string LAYER_0 = "0";

        public DetailGenerator(ExtractedFileArg fileArgs) : base(fileArgs) { }

        /// <summary>
        /// Copies the block definition named blockName from fileName into targetDoc and returns the
        /// target's record id for that name. With DuplicateRecordCloning.Ignore, a block already in
        /// the target under that name is kept, and that existing definition is what the final
        /// lookup returns.
        /// </summary>
        private ObjectId ImportBlock(ZwSoft.ZwCAD.ApplicationServices.Document targetDoc, string fileName, string blockName)
        {
            ObjectId blkId = ObjectId.Null;
            if (!File.Exists(fileName))
            {
                throw new Exception("\n" + LocalizationManager.GetString("DwgNotExists"));
            }

            // The side database is built without a default drawing and is disposed after cloning;
            // the source file is only read here.
            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(fileName, FileShare.ReadWrite, true, "");
                using (ObjectIdCollection idsToClone = new ObjectIdCollection())
                {
                    using (Transaction tx = db.TransactionManager.StartTransaction())
                    {
                        using (BlockTable bt = tx.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable)
                        {
                            // If the source lacks the block, nothing is cloned, and the result
                            // depends only on whether the target already holds that name.
                            if (bt.Has(blockName))
                            {
                                idsToClone.Add(bt[blockName]);
                            }
                            tx.Commit();
                        }
                    }

                    if (idsToClone.Count > 0)
                    {
                        using (IdMapping mapping = new IdMapping())
                        {
                            targetDoc.Database.WblockCloneObjects(idsToClone, targetDoc.Database.BlockTableId,mapping, DuplicateRecordCloning.Ignore, false);
                        }
                    }
                }
            }
            // A separate transaction on the target looks the block up by name, since the clone
            // gives it a new id in the target database.
            using (Transaction tx2 = targetDoc.Database.TransactionManager.StartTransaction())
            {
                using (BlockTable bt2 = tx2.GetObject(targetDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    blkId = bt2[blockName];
                    using (tx2.GetObject(blkId, OpenMode.ForRead) as BlockTableRecord) { }
                    tx2.Commit();
                }
            }
            return blkId;
        }

        /// <summary>
        /// Ensures a root-level filter named CADdetail that matches every layer starting with that
        /// prefix, with a nested filter per detail beneath it. For detailId "D12" the nested
        /// expression becomes NAME == "CADdetail_D12*". Existing filters are found by exact name
        /// and reused, so repeated calls add no duplicates.
        /// </summary>
        private void AddLayerFilter(ZwSoft.ZwCAD.ApplicationServices.Document targetDoc, string detailId) {
            LayerFilterTree lfTree = targetDoc.Database.LayerFilters;
            LayerFilterCollection lfc = lfTree.Root.NestedFilters;
            bool missing_at_level1 = true;
            LayerFilter lf_level1 = null;

            foreach (LayerFilter lf in lfc) {
                if (lf.Name.Equals(CAD_DETAIL)) {
                    missing_at_level1 = false;
                    lf_level1 = lf;
                    break;
                }
            }

            // Created only when no root-level filter has that name; otherwise the found filter
            // becomes the parent of the nested one.
            if (missing_at_level1) {
                lf_level1 = new LayerFilter();
                lf_level1.Name = CAD_DETAIL;
                lf_level1.FilterExpression = string.Format("NAME == \"{0}*\"", CAD_DETAIL);
                lfc.Add(lf_level1);
            }

            bool missing_at_level2 = true;
            LayerFilterCollection lfc_2 = lf_level1.NestedFilters;
            foreach (LayerFilter filter in lfc_2) {
                if (filter.Name.Equals(detailId)) {
                    missing_at_level2 = false;
                    break;
                }
            }
                       
            if (missing_at_level2) {
                LayerFilter lf_level2 = new LayerFilter();
                lf_level2.Name = detailId;
                lf_level2.FilterExpression = string.Format("NAME == \"{0}_{1}*\"", CAD_DETAIL, detailId);
                lfc_2.Add(lf_level2);
            }
            // Assigning the tree back to the database is what applies the added filters to the
            // drawing.
            targetDoc.Database.LayerFilters = lfTree;
        }

        /// <summary>
        /// Throws before opening any database if the DWG is missing or if the XML exists but does
        /// not deserialize.
        /// </summary>
        public override void Generate(ZwSoft.ZwCAD.ApplicationServices.Document targetDoc, ProgressForm pf = null, Point2D transformPoint = default(Point2D))
        {
            ObjectId newBtrId = ObjectId.Null;
            ObjectIdCollection idsToClone = new ObjectIdCollection();
            // The GUID-based name keeps the new block from matching any block already in the
            // target, which the Ignore cloning mode would otherwise keep instead.
            string blockname = "BT_" + Guid.NewGuid().ToString();

            if (!File.Exists(fileArgs.DownloadFile)) {
                throw new Exception("\n"+LocalizationManager.GetString("DwgNotExists"));
            }

            Objects.Detail d = null;
            // A missing XML file is allowed and leaves d null, so no layer filtering happens and
            // every model-space entity is copied.
            if (fileArgs.XmlFile != null && File.Exists(fileArgs.XmlFile)) {
                d = XmlParser.DeserializeElement<Objects.Detail>(fileArgs.XmlFile);
                if (d == null) {
                    throw new Exception("\n"+LocalizationManager.GetString("DetailIdNotFound"));
                }
            }

            //************************** add new Block ************************************

            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(fileArgs.DownloadFile, FileShare.ReadWrite, true, "");
                using (Transaction tx = db.TransactionManager.StartTransaction())
                {

                    List<ObjectId> newLayerIds = null;
                    // Only listed layers that exist in the source are collected, and unknown names
                    // are skipped. If none exist, the list stays empty, no entity passes the check
                    // below, and the block is created empty.
                    if (d != null && d.Layers != null && d.Layers.Count > 0) {
                        newLayerIds = new List<ObjectId>();
                        using (LayerTable lt = tx.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable) {
                            foreach (string layer in d.Layers) {
                                if (lt.Has(layer)) {
                                    ObjectId oid = lt[layer];
                                    newLayerIds.Add(oid);
                                }
                            }
                        }
                    }

                    using (BlockTable bt = tx.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable)
                    {
                        using (BlockTableRecord modelSpace = tx.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord)
                        {
                            using (BlockTableRecord btr = new BlockTableRecord())
                            {
                                btr.Name = blockname;


                                // Add the block to the block table record and table
                                bt.UpgradeOpen();
                                // The record is added to the source database's block table, so the
                                // block is built there and carried over later by the clone.
                                newBtrId = bt.Add(btr);
                                tx.AddNewlyCreatedDBObject(btr, true);

                                // Start values that any real extents minimum replaces; they stay
                                // above 1e14 only when no copied entity yielded extents.
                                double minX = 1e16;
                                double minY = 1e16;

                                // Each model-space entity on an accepted layer, or on any layer
                                // when newLayerIds is null, is measured and then cloned into the
                                // new block.
                                foreach (ObjectId objId in modelSpace) {
                                    using (Entity ent = objId.GetObject(OpenMode.ForRead) as Entity)
                                    {
                                        if(newLayerIds == null ||newLayerIds.Contains(ent.LayerId)) { 

                                        if (ent == null) { throw new Exception("\n" + LocalizationManager.GetString("ErrDetailEntityLoad")); }
                                        try { 
                                                // Entities whose extents cannot be computed throw
                                                // here; the empty catch leaves them out of the
                                                // origin calculation but still lets them be cloned
                                                // below.
                                                Point3d pMin = ent.GeometricExtents.MinPoint;
                                                if (pMin.X < minX) { minX = pMin.X; }
                                                if (pMin.Y < minY) { minY = pMin.Y; }
                                        }
                                        catch (Exception ex) { }

                                        try {
                                            // The in-memory copy becomes owned by the new block. A
                                            // failure is written to the target editor, and the
                                            // loop moves on to the next entity.
                                            Entity myent = ent.Clone() as Entity;
                                            btr.AppendEntity(myent);
                                            tx.AddNewlyCreatedDBObject(myent, true);
                                        }
                                        catch (Exception ex) {
                                            targetDoc.Editor.WriteMessage(LocalizationManager.GetString("ErrDuringGen") + ":\n" + ex.Message + "\nStack:"+ex.StackTrace+"\nToString:"+ex.ToString()+"\n");
                                        }

                                        }
                                    }
                                }

                                // With no extents found the origin falls back to (0,0). Example:
                                // minima of (5,10) and (2,20) give origin (2,10), so the block's
                                // base point is the lower-left corner of the copied geometry.
                                if (minX > 1e14) {
                                    minX = 0;
                                    minY = 0;
                                }

                                btr.Origin = new Point3d(minX, minY, 0d);
                                idsToClone.Add(newBtrId);
                            }
                        }
                    }

                    // Commit the transaction
                    tx.Commit();
                }
                // Runs after the block is committed and before the clone, so the cloned entities
                // bring their layers under prefixed names. For example, a layer named Walls
                // becomes CADdetail_Walls and is switched on, while layer 0 is left alone.
                using (Transaction tx = db.TransactionManager.StartTransaction()) {
                    using (LayerTable lt = tx.GetObject(db.LayerTableId, OpenMode.ForWrite, false) as LayerTable)
                    {
                        foreach (ObjectId id in lt)
                        {
                            using (LayerTableRecord ltr = tx.GetObject(id, OpenMode.ForWrite) as LayerTableRecord)
                            {
                                if (ltr.Name != LAYER_0)
                                {
                                    ltr.Name = string.Format("{0}_{1}", CAD_DETAIL, ltr.Name);
                                    ltr.IsOff = false;
                                }
                            }
                        }
                    }
                    tx.Commit();
                }

                // Clone the block table record into the current drawing's database
                if (idsToClone.Count > 0)
                {
                    using (IdMapping mapping = new IdMapping())
                    {
                        // Clones the new block into the target's block table; the layers its
                        // entities refer to come along with it.
                        targetDoc.Database.WblockCloneObjects(idsToClone, targetDoc.Database.BlockTableId, mapping, DuplicateRecordCloning.Ignore, false);
                    }
                }
                else throw new Exception("\n" + LocalizationManager.GetString("ErrDetailImportFailed"));
            }

            // The clone is found by its unique name in the target, and the jig then lets the user
            // pick an insertion point.
            using (Transaction tx = targetDoc.Database.TransactionManager.StartTransaction()) {
                using (BlockTable bt = tx.GetObject(targetDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    newBtrId = bt[blockname];
                    using (BlockTableRecord br = tx.GetObject(newBtrId, OpenMode.ForRead) as BlockTableRecord)
                    {
                        if (br != null)
                        {
                            // Create a new jig and pass it the block
                            InsertBlockJig jig = new InsertBlockJig();
                            Point3d ptIns;
                            // If the user cancels the jig, no reference is added, but the block
                            // definition stays in the target because the transaction still
                            // commits.
                            if (jig.DragMe(br.ObjectId, out ptIns).Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                            {
                                using (BlockTableRecord btr = tx.GetObject(targetDoc.Database.CurrentSpaceId,
                                                OpenMode.ForWrite) as BlockTableRecord)
                                {
                                    // The reference is placed in the current space with the block
                                    // origin at the picked point, so the lower-left corner of the
                                    // copied geometry lands there.
                                    using (BlockReference br2 = new BlockReference(ptIns, br.ObjectId))
                                    {
                                        btr.AppendEntity(br2);
                                        tx.AddNewlyCreatedDBObject(br2, true);
                                    }
                                }
                            }
                        }
                        else { throw new Exception("\n" + LocalizationManager.GetString("ErrImportedDetailNotFound")); }
                    }
                }
                tx.Commit();
            }
        }

        public override void ShowMessage(ZwSoft.ZwCAD.ApplicationServices.Document targetDoc)
        {
           // Generating a detail reports nothing afterward; the method returns without output.
           return;
        }
    }
}
