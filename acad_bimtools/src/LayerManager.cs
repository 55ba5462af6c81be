/*
 * Adds a layer to a document's layer table and returns its id, or returns the id of an existing
 * layer with that name.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace acad_bimtools
{
    public class LayerManager
    {
		public LayerManager()
		{
		}
		public ObjectId CreateLayer(Document doc, string name, ZwSoft.ZwCAD.Colors.Color color, LineWeight lineWeight, bool isHidden = false, bool isOff = false)
		{
			ObjectId layerId = ObjectId.Null;
			// The document is locked because the layer table is opened for write.
			using (doc.LockDocument())
			{
				using (Transaction ts = doc.Database.TransactionManager.StartTransaction())
				{
					LayerTable lTable = ts.GetObject(doc.Database.LayerTableId, OpenMode.ForWrite, false) as LayerTable;
					// For an existing name, the color, line weight and visibility arguments are
					// ignored. The transaction is aborted, so nothing is written.
					if (lTable.Has(name))
					{
						ObjectId id = lTable[name];
						ts.Abort();
						return id;
					}
					LayerTableRecord ltr = new LayerTableRecord();
					ltr.Name = name;
					ltr.Color = color;
					ltr.LineWeight = lineWeight;
					ltr.IsHidden = isHidden;
					ltr.IsOff = isOff;
					lTable.Add(ltr);
					ts.AddNewlyCreatedDBObject(ltr, true);
					layerId = ltr.ObjectId;
					ts.Commit();
				}
			}
			return layerId;
		}

	}
}
