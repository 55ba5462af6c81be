/*
 * Stores project settings as JSON text in the active drawing. A single lazily created instance
 * reads and writes the text under one key attached to the block table object. Each call switches
 * to the UI thread, locks the document and works inside a transaction. Callbacks receive 0 on
 * success and -1 when no drawing is active or an exception is caught. The coordinate offset is
 * never read from the drawing.
 */
using acad_bimtools;
using acad_bimtools.Common;
using acad_bimtools.Common.Controls;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using static MelroBex.DefineC;

namespace TalriTor.Addon
{
    class ProjectSettingsCS : MelroBex.ProjectSettings
    {
        public static string SavingSettingsTransactionName = "TalriTor - saving settings";
        /// <summary>
        /// Read and write both use this key, so changing it in one place orphans settings already
        /// stored in drawings.
        /// </summary>
        private const string KEY_NAME = "project_settings";

        /// <summary>
        /// Lazy creates the single instance on first access of Instance, and the private
        /// constructor prevents any other instance.
        /// </summary>
        private static readonly Lazy<ProjectSettingsCS> initializer = new Lazy<ProjectSettingsCS>(() => new ProjectSettingsCS());
        public static ProjectSettingsCS Instance { get { return initializer.Value; } }

        private ProjectSettingsCS() : base() { }

        public override bool GetCoordinateSystemOffset(out MelroBex.TPoint3D offset)
        {
            // Always returns a newly constructed point and true, whatever drawing is open.
            offset = new MelroBex.TPoint3D();
            return true;
        }

        override public void ReadSystemProperties(MelroBex.JsonCompletedCallback callback)
        {
            try
            {
                App.syncCtrl.InvokeOnUiThreadIfRequired(() =>
                {
                    // Null when no drawing is open, which leads to completion with -1.
                    Document activeDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    if (null != activeDoc)
                    {
                        // The document lock is held for the whole transaction and released only
                        // after Commit.
                        using (activeDoc.LockDocument())
                        {
                            using (Transaction transaction = activeDoc.Database.TransactionManager.StartTransaction())
                            {
                                using (var blockTable = transaction.GetObject(activeDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
                                {
                                    var strJson = (string)UserDataManager.Instance.ReadData(transaction, KEY_NAME, blockTable.ObjectId, DxfCode.Text);
                                    // An absent or empty stored value completes with 0 and no JSON
                                    // object.
                                    if (string.IsNullOrEmpty(strJson))
                                    {
                                        callback.Completed(0);
                                    }
                                    else
                                    {
                                        // Malformed stored text makes JObject.Parse throw, which
                                        // skips Commit and goes to the error handling.
                                        var jsonProperties = JObject.Parse(strJson);
                                        callback.Completed(jsonProperties, 0);
                                    }
                                }
                                transaction.Commit();
                            }
                        }
                    }
                    else
                    {
                        callback.Completed(-1);
                    }
                });

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.InnerException?.Message);
                // Guards against completing twice when the exception was thrown after the callback
                // had already been completed, for example by Commit.
                if (!callback.IsCompleted)
                {
                    callback.Completed(-1);
                }
            }
        }

        override public void WriteSystemProperties(JObject properties, MelroBex.IntCompletedCallback callback)
        {
            try
            {
                App.syncCtrl.InvokeOnUiThreadIfRequired(() =>
                {
                    Document activeDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    if (null != activeDoc)
                    {
                        using (activeDoc.LockDocument())
                        {
                            using (Transaction transaction = activeDoc.Database.TransactionManager.StartTransaction())
                            {

                                using (var blockTable = transaction.GetObject(activeDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
                                {
                                    // properties.ToString() writes the JSON as indented text,
                                    // replacing any previous value under the key.
                                    UserDataManager.Instance.WriteData(
                                        transaction, KEY_NAME,
                                        blockTable.ObjectId, DxfCode.Text, properties.ToString());
                                }
                                transaction.Commit();
                            }
                        }
                        // Reported only after the transaction has committed and the lock has been
                        // released.
                        callback.Completed(0);
                    }
                    else
                    {
                        callback.Completed(-1);
                    }
                });
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.InnerException?.Message);
                if (!callback.IsCompleted)
                {
                    callback.Completed(-1);
                }
            }
        }

    }
}
