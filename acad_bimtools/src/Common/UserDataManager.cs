/*
 * Stores and reads single typed values in named Xrecords under an entity's extension dictionary,
 * through one lazily created shared instance. Both methods work inside the caller's Transaction.
 * WriteData creates the extension dictionary and the named Xrecord when absent, and otherwise
 * replaces the record's data. ReadData returns the first value with the matching DXF code, or
 * null.
 */
using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace acad_bimtools.Common
{
    /// <summary>
    /// The class to manage Dictionary Extension Dictionary (EDICT).
    /// </summary>
    public class UserDataManager
    {
        #region Singleton Pattern Implementation
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance only once, even when several
        /// threads ask for it at the same time.
        /// </summary>
        private static readonly Lazy<UserDataManager> lazy = new Lazy<UserDataManager>(() => new UserDataManager());

        public static UserDataManager Instance
        {
            get { return lazy.Value; }
        }

        private UserDataManager()
        {
        }
        #endregion

        /// <summary>
        /// Write a UserData into entity EDICT XRecord with specific name and DxfCode.
        /// The new XRecord will be created if the entity does not contain it yet.
        /// </summary>
        /// <param name="entId">object id of entity</param>
        public void WriteData(Transaction tx, string name, ObjectId entId, DxfCode dxfCode, object value)
        {
            using (var dbObj = tx.GetObject(entId, OpenMode.ForRead))
            {
                // The entity is opened for read and upgraded only when its extension dictionary
                // must be created. It is then downgraded again, so later steps see it in read
                // mode.
                if (dbObj.ExtensionDictionary == ObjectId.Null)
                {
                    dbObj.UpgradeOpen();
                    dbObj.CreateExtensionDictionary();
                    dbObj.DowngradeOpen();
                }
                using (var edict = tx.GetObject(dbObj.ExtensionDictionary, OpenMode.ForRead) as DBDictionary)
                {
                    if (edict.Contains(name))
                    {
                        using (var xRecord = tx.GetObject(edict.GetAt(name), OpenMode.ForWrite) as Xrecord)
                        {
                            using (ResultBuffer data = new ResultBuffer())
                            {
                                edict.UpgradeOpen();
                                data.Add(new TypedValue((int)dxfCode, value));
                                // Assigning Data replaces the record's whole contents. A record
                                // holding a string and an integer keeps only the new single value
                                // afterwards.
                                xRecord.Data = data;
                            }
                        }
                    }
                    else
                    {
                        using (Xrecord xRecord = new Xrecord())
                        {
                            using (ResultBuffer data = new ResultBuffer())
                            {
                                // Write mode on the dictionary is required here because SetAt adds
                                // a new entry to it.
                                edict.UpgradeOpen();
                                data.Add(new TypedValue((int)dxfCode, value));
                                xRecord.Data = data;
                                edict.SetAt(name, xRecord);
                                // Registering the new Xrecord with the transaction makes it commit
                                // or roll back together with the rest of the transaction.
                                tx.AddNewlyCreatedDBObject(xRecord, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read UserData saved in Xrecord with specific name and DxfCode of an entity.
        /// </summary>
        /// <param name="entId">object id of entity</param>
        public object ReadData(Transaction tx, string name, ObjectId entId, DxfCode dxfCode)
        {
            object value = null;
            using (var dbObj = tx.GetObject(entId, OpenMode.ForRead))
            {
                if (dbObj.ExtensionDictionary != ObjectId.Null)
                {
                    using (var edict = tx.GetObject(dbObj.ExtensionDictionary, OpenMode.ForRead) as DBDictionary)
                    {
                        if (edict.Contains(name))
                        {
                            var xRecordId = edict.GetAt(name);
                            using (var xRecord = tx.GetObject(xRecordId, OpenMode.ForRead) as Xrecord)
                            {
                                // Only the first typed value whose code matches is returned. If
                                // none matches, or the name or dictionary is absent, value stays
                                // null.
                                foreach (TypedValue typedValue in xRecord.Data)
                                {
                                    if (typedValue.TypeCode == (short)dxfCode)
                                    {
                                        value = typedValue.Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return value;
        }
    }

}
