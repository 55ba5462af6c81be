/*
 * Drags a block reference to a point the user picks and keeps its attributes in step as it moves.
 * Sampler stores each cursor point in UCS coordinates. Update maps that point back through the UCS
 * matrix onto the block and re-applies every attribute from its definition. Run starts the drag.
 * The caller supplies the open transaction and the map from reference ids to definition ids, and
 * every Update call uses both.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using System.Collections.Generic;
using System;
using MelroBex;

namespace acad_bimtools.Room {
  public class RoomJig : EntityJig {
    private Matrix3d ucs;
    private Point3d pos;
    /// <summary>
    /// Maps each attribute reference id on the block to its definition id; a reference missing from
    /// the map makes Update throw KeyNotFoundException.
    /// </summary>
    private Dictionary<ObjectId, ObjectId> atts;
    private Transaction tx;

    public RoomJig(Matrix3d ucs, Transaction tx, BlockReference br, Dictionary<ObjectId, ObjectId> atts) : base(br) {
      this.ucs = ucs;
      pos = br.Position;
      this.atts = atts;
      this.tx = tx;
    }

    protected override bool Update() {
      BlockReference br = Entity as BlockReference;
      br.Position = pos.TransformBy(this.ucs);

      if (br.AttributeCollection.Count > 0) {
        foreach (ObjectId id in br.AttributeCollection) {
          DBObject obj = tx.GetObject(id, OpenMode.ForRead);

          AttributeReference attRef = obj as AttributeReference;
          // If an AttributeReference
          if (attRef != null) {
            // Text and field are read before SetAttributeFromBlock overwrites the reference from
            // its definition, so the existing value can be put back afterwards.
            String s = attRef.TextString;
            Field f = null;
            if (attRef.HasFields)
              f = tx.GetObject(attRef.GetField(), OpenMode.ForRead) as Field;

            attRef.UpgradeOpen();
            // Get its AttributeDefinition
            ObjectId id1 = this.atts[attRef.ObjectId];
            AttributeDefinition att = tx.GetObject(id1, OpenMode.ForRead) as AttributeDefinition;
            // Update its position and apply
            attRef.SetAttributeFromBlock(att, br.BlockTransform);
            // Example: a definition at (10,5,0) on a block at (100,200,0) places the attribute at
            // (110,205,0).
            attRef.Position = att.Position + br.Position.GetAsVector();
            attRef.AdjustAlignment(Entity.Database);

            if (f != null) {
              // A fresh field is built from the old field's code and evaluated, instead of
              // reattaching the old field object.
              Field f1 = new Field(f.GetFieldCode());
              f1.Evaluate();
              attRef.SetField(f1);


            } else
              attRef.TextString = s;
          }
        }
      }

      return true;
    }

    protected override SamplerStatus Sampler(JigPrompts prompts) {
      string listMsg = LocalizationManager.GetString("PromptInsertPoint");
      JigPromptPointOptions opt = new JigPromptPointOptions("\n" + listMsg);
      opt.BasePoint = Point3d.Origin;
      opt.UserInputControls = UserInputControls.NoZeroResponseAccepted;

      PromptPointResult res = prompts.AcquirePoint(opt);
      if (res.Status != PromptStatus.OK)
        return SamplerStatus.Cancel;
      // Converted to UCS so it compares directly with pos, which Update maps back to world
      // coordinates.
      Point3d pt = res.Value.TransformBy(this.ucs.Inverse());

      // NoChange for an unmoved cursor skips a redundant Update.
      if (pos == pt)
        return SamplerStatus.NoChange;
      else {
        pos = pt;
        return SamplerStatus.OK;
      }
    }

    public PromptStatus Run(Document doc) {
      if (doc == null)
        return PromptStatus.Error;
      return doc.Editor.Drag(this).Status;
    }
  }
}
