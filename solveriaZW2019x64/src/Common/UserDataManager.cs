/*
 * Stores and reads one typed value per named Xrecord in an entity's extension dictionary, through
 * a single lazily created instance. WriteData creates the extension dictionary and the Xrecord
 * when they are missing, and otherwise overwrites the record's data. ReadData returns the first
 * value whose DXF code matches, or null. Both methods open every object through the caller's
 * transaction.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace acad_bimtools.Common
{
    public class UserDataManager
    {
        /// <summary>
        /// The default Lazy&lt;T&gt; mode builds the instance once, in a thread-safe way, on the
        /// first access to Instance.
        /// </summary>
        private static readonly Lazy<UserDataManager> lazy = new Lazy<UserDataManager>(() => { return new UserDataManager(); });

        public static UserDataManager Instance { get { return lazy.Value; } }

        private UserDataManager() { }

        public void WriteData(Transaction tx, string name, ObjectId entId, DxfCode dxfCode, object value)
        {
            using (var ent = tx.GetObject(entId, OpenMode.ForRead))
            {
                // The entity is open for read, so it is briefly upgraded to write to create the
                // dictionary, then downgraded again.
                if (ent.ExtensionDictionary == ObjectId.Null)
                {
                    ent.UpgradeOpen();
                    ent.CreateExtensionDictionary();
                    ent.DowngradeOpen();
                }
                using (var dict = tx.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary)
                {
                    if (dict.Contains(name))
                    {
                        // Replacing Data removes every other typed value the existing record held,
                        // so only the new value remains.
                        using (Xrecord xrec = (Xrecord)tx.GetObject(dict.GetAt(name), OpenMode.ForWrite))
                        {
                            using (var resBuff = new ResultBuffer())
                            {
                                dict.UpgradeOpen();
                                resBuff.Add(new TypedValue((int)dxfCode, value));
                                xrec.Data = resBuff;
                            }
                        }
                    }
                    else
                    {
                        using (Xrecord xrec = new Xrecord())
                        {
                            using (var resBuff = new ResultBuffer())
                            {
                                dict.UpgradeOpen();
                                resBuff.Add(new TypedValue((int)dxfCode, value));
                                xrec.Data = resBuff;
                                // SetAt makes the dictionary the new Xrecord's owner.
                                // AddNewlyCreatedDBObject then has the transaction track the
                                // record.
                                dict.SetAt(name, xrec);
                                tx.AddNewlyCreatedDBObject(xrec, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null if there is no extension dictionary, no record under name, or no value with
        /// dxfCode. If a record holds two values with the same code, the first one is returned.
        /// </summary>
        public object ReadData(Transaction tx, string name, ObjectId entId, DxfCode dxfCode)
        {
            object obj = null;
            using (var ent = tx.GetObject(entId, OpenMode.ForRead))
            {
                if (ent.ExtensionDictionary != ObjectId.Null)
                {
                    using (var dict = tx.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary)
                    {
                        if (dict.Contains(name))
                        {
                            var objId = dict.GetAt(name);
                            using (var xrec = tx.GetObject(objId, OpenMode.ForRead) as Xrecord)
                            {
                                var buffEnum = xrec.Data.GetEnumerator();
                                while (buffEnum.MoveNext())
                                {
                                    var typedValue = buffEnum.Current;
                                    if (typedValue.TypeCode == (short)dxfCode)
                                    {
                                        obj = typedValue.Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return obj;
        }
    }
}
