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

          AttributeReference br1 = obj as AttributeReference;
          // If an AttributeReference
          if (br1 != null) {
            String s = br1.TextString;
            Field f = null;
            if (br1.HasFields)
              f = tx.GetObject(br1.GetField(), OpenMode.ForRead) as Field;

            br1.UpgradeOpen();
            // Get its AttributeDefinition
            ObjectId id1 = this.atts[br1.ObjectId];
            AttributeDefinition att = tx.GetObject(id1, OpenMode.ForRead) as AttributeDefinition;
            // Update its position and apply
            br1.SetAttributeFromBlock(att, br.BlockTransform);
            br1.Position = att.Position + br.Position.GetAsVector();
            br1.AdjustAlignment(Entity.Database);

            if (f != null) {
              Field f1 = new Field(f.GetFieldCode());
              f1.Evaluate();
              br1.SetField(f1);


            } else
              br1.TextString = s;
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
      Point3d pt = res.Value.TransformBy(this.ucs.Inverse());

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
