/*
 * Copies the model-space entities of a downloaded drawing into a new, uniquely named block,
 * keeping only entities on the layers listed in an optional XML detail description. The block is
 * then cloned into the target drawing, and the user places a reference to it by dragging. Generate
 * reads the source into a side database, builds the block there, prefixes every layer name except
 * "0", and wblock-clones the block so the renamed layers come along. ImportBlock pulls an existing
 * named block from a file. AddLayerFilter builds layer filters that match the prefixed layer
 * names.
 */
using acad_bimtools.Common;
using acad_bimtools.Common.Generator;
using acad_bimtools.Common.Style;
using MelroBex;
using System;
using System.IO;
using System.Linq;
using TalriTor.Common;
using acad_bimtools.Detail.Objects;
using System.Collections.Generic;
using System.Xml.Serialization;
using acad_bimtools.Common.Entity;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.LayerManager;
using ZwException = ZwSoft.ZwCAD.Runtime.Exception;
using ZwApp = ZwSoft.ZwCAD.ApplicationServices.Application;


namespace acad_bimtools.Detail
{
    /// <summary>
    /// Only for single standard dwg block file
    /// </summary>
    public class DetailGenerator : BaseGenerator
    {
        /// <summary>
        /// Prefix that Generate puts on renamed layers. AddLayerFilter's filter expressions match
        /// the "{prefix}_{name}" form, so the two must stay in step.
        /// </summary>
        private const string CAD_DETAIL = "CADdetail";
        /// <summary>
        /// The rename step leaves this layer alone, so entities on it land on the target's own
        /// layer "0" after cloning.
        /// </summary>
        private const string LAYER_0 = "0";

        public DetailGenerator(ExtractedFileArg fileArgs) : base(fileArgs) { }

       /// <summary>
       /// Returns the id of blockName in the target's block table. If the source file has no block
       /// of that name, nothing is cloned, and the final lookup only succeeds when the target
       /// already holds such a block.
       /// </summary>
       private ObjectId ImportBlock(Document targetDoc, string fileName, string blockName)
       {
           ObjectId cloneId = ObjectId.Null;

           if (!File.Exists(fileName))
               throw new Exception("\n" + LocalizationManager.GetString("DwgNotExists", '\n'));

           // An empty database with no document, used only as a side copy to read the file into.
           using (Database sourceDb = new Database(false, true))
           {
               // FileShare.ReadWrite lets the file be read even while another process has it open.
               // The empty string is the password argument.
               sourceDb.ReadDwgFile(fileName, System.IO.FileShare.ReadWrite, true, "");
               using (ObjectIdCollection blockIds = new ObjectIdCollection())
               {
                   using (var tr = sourceDb.TransactionManager.StartTransaction())
                   {
                       using (BlockTable bt = tr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable)
                       {
                           if (bt.Has(blockName))
                               blockIds.Add(bt[blockName]);
                           tr.Commit();
                       }
                   }
                   if (blockIds.Count > 0)
                   {
                       using (IdMapping iMap = new IdMapping())
                       {
                           // With Replace, an existing block of the same name in the target is
                           // overwritten by the source definition.
                           targetDoc.Database.WblockCloneObjects(blockIds, targetDoc.Database.BlockTableId, iMap, DuplicateRecordCloning.Replace, false);
                       }
                   }
               }
           }
           // just for Find
           using (var tr = targetDoc.Database.TransactionManager.StartTransaction())
           {
               using (BlockTable bt = tr.GetObject(targetDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
               {
                   cloneId = bt[blockName];
                   using (BlockTableRecord btr = tr.GetObject(cloneId, OpenMode.ForRead) as BlockTableRecord)
                   { }
                   tr.Commit();
               }
           }
           return cloneId;
       }


        /// <summary>
        /// Keeps a top-level filter named CAD_DETAIL that matches every prefixed layer, with one
        /// nested filter per detailId below it. Filters are looked up by exact name first, so
        /// repeated calls add no duplicates. Example: detailId "A12" gives the expression NAME ==
        /// "CADdetail_A12*".
        /// </summary>
        private void AddLayerFilter(Document targetDoc, string detailId)
        {
            // This is for add Filter and Group.
            LayerFilterTree lfTree = targetDoc.Database.LayerFilters;
            LayerFilterCollection lfc = lfTree.Root.NestedFilters;

            bool bNewFilter = true;
            LayerFilter detailGroup = null;
            foreach (LayerFilter lf in lfc)
            {
                if (lf.Name.Equals(CAD_DETAIL))
                {
                    bNewFilter = false;
                    detailGroup = lf;
                    break;
                }
            }
            if (bNewFilter)
            {
                detailGroup = new LayerFilter();
                detailGroup.Name = CAD_DETAIL;
                detailGroup.FilterExpression = $"NAME == \"{CAD_DETAIL}*\"";
                lfc.Add(detailGroup);
            }

            bool bDetailId = true;
            LayerFilterCollection lfcDetail = detailGroup.NestedFilters;
            foreach (LayerFilter lf in lfcDetail)
            {
                if (lf.Name.Equals(detailId))
                {
                    bDetailId = false;
                    break;
                }
            }
            if (bDetailId)
            {
                LayerFilter detail = new LayerFilter();
                detail.Name = detailId;
                detail.FilterExpression = $"NAME == \"{CAD_DETAIL}_{detailId}*\"";
                lfcDetail.Add(detail);
            }
            // The edited tree has to be assigned back for the new filters to be stored in the
            // database.
            targetDoc.Database.LayerFilters = lfTree;
        }


        /// <summary>
        /// API. Generate Detail from XML for CADzw.
        /// Main compose function will be call from CADsy Api
        /// </summary>
        /// <param name="targetDoc"></param>
        /// <param name="pf"></param>
        public override void Generate(Document targetDoc, ProgressForm pf = null, Point2D transformPoint = new Point2D())
        {
            ObjectId cloneId = ObjectId.Null;
            ObjectIdCollection blockIds = new ObjectIdCollection();
            // A fresh GUID-based name cannot clash with blocks already in the target, so the
            // Replace clone below never overwrites another detail.
            string blockName = "BT_" + Guid.NewGuid().ToString();

            if (!File.Exists(fileArgs.DownloadFile))
                throw new Exception("\n" + LocalizationManager.GetString("DwgNotExists", '\n'));

            Detail.Objects.Detail dtl = null;
            // The XML is optional: without it, every model-space entity is copied. If the file
            // exists but yields null, generation stops.
            if (fileArgs.XmlFile != null && File.Exists(fileArgs.XmlFile))
            {
                dtl = XmlParser.DeserializeElement<Detail.Objects.Detail>(fileArgs.XmlFile);

                if (dtl == null)
                    throw new Exception("\n" + LocalizationManager.GetString("DetailIdNotFound", '\n'));
            }

            using (Database sourceDb = new Database(false, true))
            {
                sourceDb.ReadDwgFile(fileArgs.DownloadFile, System.IO.FileShare.ReadWrite, true, "");
                using (Transaction tx = sourceDb.TransactionManager.StartTransaction())
                {
                    // A null list means no layer filter. Layer names in the XML that the source
                    // lacks are dropped. If none of them exist, the list is empty, nothing is
                    // copied, and an empty block is still imported.
                    List<ObjectId> allowedLayerIds = null;
                    // Filter layers
                    if (dtl != null && dtl.Layers != null && dtl.Layers.Count > 0)
                    {
                        allowedLayerIds = new List<ObjectId>();
                        using (LayerTable lt = tx.GetObject(sourceDb.LayerTableId, OpenMode.ForRead) as LayerTable)
                        {
                            foreach (var layer in dtl.Layers)
                            {
                                if (lt.Has(layer))
                                {
                                    ObjectId objId = lt[layer];
                                    allowedLayerIds.Add(objId);
                                }
                            }
                        }
                    }

                    // Create block by filter from XML
                    using (BlockTable bt = tx.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable)
                    using (BlockTableRecord ms = tx.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord)
                    {
                        using (BlockTableRecord btr = new BlockTableRecord())
                        {
                            btr.Name = blockName;
                            bt.UpgradeOpen();
                            // The new block record is added to the source database, not the
                            // target, so entity clones can be appended within the same database.
                            cloneId = bt.Add(btr);
                            tx.AddNewlyCreatedDBObject(btr, true);

                            // 1e16 is a sentinel, replaced by the smallest lower-left X and Y
                            // found among the copied entities' extents.
                            double minX = 1e16;
                            double minY = 1e16;

                            foreach (ObjectId id in ms)
                            {
                                using (Entity ena = id.GetObject(OpenMode.ForRead) as Entity)
                                {
                                    if (allowedLayerIds == null ||
                                        allowedLayerIds.Contains(ena.LayerId))
                                    {
                                        if (ena == null)
                                            throw new Exception("\n" + LocalizationManager.GetString("ErrDetailEntityLoad", '\n'));

                                        try
                                        {
                                            // Entities whose extents cannot be computed throw
                                            // here. They are left out of the minimum but are still
                                            // copied by the separate try below.
                                            Point3d minPoint = ena.GeometricExtents.MinPoint;
                                            if (minPoint.X < minX) minX = minPoint.X;
                                            if (minPoint.Y < minY) minY = minPoint.Y;
                                        }
                                        catch (Exception e)
                                        { }
                                        try
                                        {
                                            // completely clone it
                                            Entity clone = ena.Clone() as Entity;
                                            btr.AppendEntity(clone);
                                            tx.AddNewlyCreatedDBObject(clone, true);
                                        }
                                        catch (Exception e)
                                        {
                                            targetDoc.Editor.WriteMessage(LocalizationManager.GetString("ErrDuringGen", '\n') + ":\n" + e.Message +
                                                                          "\nStack:" + e.StackTrace + "\nToString:" + e.ToString() + "\n");
                                        }
                                    }
                                }
                            }
                            // If no extent was found, the sentinel is still above 1e14, and the
                            // base point falls back to the origin.
                            if (minX > 1e14)
                            {
                                minX = 0;
                                minY = 0;
                            }
                            
                            // X and Y minima can come from different entities. Example: extents
                            // starting at (120,45) and (80,60) give base point (80,45), so the
                            // insertion point lands at the lower-left corner of the copied
                            // geometry.
                            btr.Origin = new Point3d(minX, minY, 0);
                            blockIds.Add(cloneId);
                        }
                    }
                    // Committing here is what keeps the new block before the rename transaction
                    // starts.
                    tx.Commit();
                }

                
                // Rename Layers with Detail name and ..On
                using (Transaction tx = sourceDb.TransactionManager.StartTransaction())
                using (LayerTable lt = tx.GetObject(sourceDb.LayerTableId, OpenMode.ForWrite, false) as LayerTable)
                {
                    // Every layer is renamed and turned on, not only the allowed ones. Example:
                    // "Walls" becomes "CADdetail_Walls". Renaming before the clone keeps the
                    // cloned layers from merging with same-named layers in the target.
                    foreach (ObjectId loi in lt)
                    {
                        using (LayerTableRecord ltr = tx.GetObject(loi, OpenMode.ForWrite) as LayerTableRecord)
                        {
                            if (ltr.Name != LAYER_0)
                            {
                                ltr.Name = string.Format("{0}_{1}", CAD_DETAIL, ltr.Name);
                                ltr.IsOff = false;
                            }
                        }
                    }
                    tx.Commit();
                }


                if (blockIds.Count > 0)
                {
                    using (IdMapping iMap = new IdMapping())
                    {
                        // This clone has to run inside the using block, before the side database
                        // is disposed. It brings the block together with the prefixed layers its
                        // entities use.
                        targetDoc.Database.WblockCloneObjects(blockIds, targetDoc.Database.BlockTableId, iMap, DuplicateRecordCloning.Replace, false);
                    }
                }
                else
                    throw new Exception("\n" + LocalizationManager.GetString("ErrDetailImportFailed", '\n'));
            }
            // just call insert block job
            using (var tr = targetDoc.Database.TransactionManager.StartTransaction())
            {
                using (BlockTable bt = tr.GetObject(targetDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    // The block is found by the same GUID name, since the clone gives it a new id
                    // in the target.
                    cloneId = bt[blockName];
                    using (BlockTableRecord btr = tr.GetObject(cloneId, OpenMode.ForRead) as BlockTableRecord)
                    {
                        if (btr != null)
                        {
                            InsertBlockJig insBLockJig = new InsertBlockJig();
                            Point3d pinsert;
                            // A reference is created only when the drag returns OK. On cancel, the
                            // commit below still keeps the imported definition without a
                            // reference.
                            PromptResult pr = insBLockJig.DragMe(btr.ObjectId, out pinsert);
                            if (pr.Status == PromptStatus.OK)
                            {
                                // CurrentSpaceId places the reference in whichever space is
                                // current, model or a layout.
                                using (BlockTableRecord msr = tr.GetObject(targetDoc.Database.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord)
                                {
                                    using (BlockReference blkRef = new BlockReference(pinsert, btr.ObjectId))
                                    {
                                        msr.AppendEntity(blkRef);
                                        tr.AddNewlyCreatedDBObject(blkRef, true);
                                    }
                                }
                            }
                        }
                        else
                            throw new Exception("\n" + LocalizationManager.GetString("ErrImportedDetailNotFound", '\n'));
                    }
                }                
                tr.Commit();
            }
        }

        /// <summary>
        /// Overridden to do nothing, so this generator shows no message.
        /// </summary>
        public override void ShowMessage(Document targetDoc) { }
    }
}
