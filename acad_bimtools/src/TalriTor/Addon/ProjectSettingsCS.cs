/*
 * Stores the addon's project settings inside the active drawing. ReadSystemProperties and
 * WriteSystemProperties each run on the UI thread, lock the active document and open a
 * transaction. They then read or write a JSON string kept through UserDataManager under one key on
 * the block table. Both report through the callback: 0 on success, and -1 when no document is open
 * or an exception is caught here. The class is a lazily created singleton reached through
 * Instance, and it always reports a zero coordinate-system offset.
 */
using MelroBex;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using ZwSoft.ZwCAD.DatabaseServices;
using acad_bimtools.Common.Controls;

namespace TalriTor.Addon
{

    class ProjectSettingsCS : ProjectSettings
    {
        public static string SavingSettingsTransactionName = "TalriTor - saving settings";

        private const string KEY_NAME = "project_settings";

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the single instance on first access even when
        /// several threads ask at once; the private constructor stops other code from making more
        /// instances.
        /// </summary>
        private static readonly Lazy<ProjectSettingsCS> initializer = new Lazy<ProjectSettingsCS>(() => new ProjectSettingsCS());

        public static ProjectSettingsCS Instance => initializer.Value;


        private ProjectSettingsCS() : base()
        {
        }


        public override bool GetCoordinateSystemOffset(out TPoint3D offset)
        {
            offset = new TPoint3D();
            return true;
        }

        public override void ReadSystemProperties(JsonCompletedCallback callback)
        {
            try
            {

                acad_bimtools.App.syncCtrl.InvokeOnUiThreadIfRequired(() =>
                {
             
                ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

                if (null != doc)
                {
                    using (ZwSoft.ZwCAD.ApplicationServices.DocumentLock dl = (doc.LockDocument()))
                    {
                        using (ZwSoft.ZwCAD.DatabaseServices.Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                        {
                            // Open a Block table for read (General Drawing Info can be accesible via Model Space Block)
                            using (ZwSoft.ZwCAD.DatabaseServices.BlockTable acBlkTbl = acTrans.GetObject(doc.Database.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.BlockTable)
                            {
                                // Reads the text stored under KEY_NAME on the block table object;
                                // the cast requires the stored value to be a string or null.
                                string lastProjectSettingsStr = (string)acad_bimtools.Common.UserDataManager.Instance.ReadData(acTrans, KEY_NAME, acBlkTbl.ObjectId, DxfCode.Text);

                                // Nothing stored yet completes with 0 and no JSON; malformed text
                                // makes JObject.Parse throw.
                                if (string.IsNullOrEmpty(lastProjectSettingsStr))
                                {
                                  callback.Completed( 0);
                                }
                                else
                                {
                                    callback.Completed(JObject.Parse(lastProjectSettingsStr), 0);
                         
                                }
                                    
                            }

                            acTrans.Commit();

                        }
                    }
                    

                }
                else
                {
                    callback.Completed(-1);
                }
                });
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + ex.InnerException?.Message);
                // Completes with -1 only if the callback is not already completed, so a failure
                // after success was reported does not complete it twice.
                if (!callback.IsCompleted) callback.Completed(-1);
            }
        }

        public override void WriteSystemProperties(JObject properties, IntCompletedCallback callback)
        {
            try
                {

            acad_bimtools.App.syncCtrl.InvokeOnUiThreadIfRequired(() =>
            {
                ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

                if (null != doc)
                {
                    using (ZwSoft.ZwCAD.ApplicationServices.DocumentLock dl = (doc.LockDocument()))
                    {
                        using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                        {
                            // Open a Block table for read (General Drawing Info can be accesible via Model Space Block)
                            using (ZwSoft.ZwCAD.DatabaseServices.BlockTable acBlkTbl = acTrans.GetObject(doc.Database.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.BlockTable)
                            {

                                    // properties.ToString() writes indented JSON, which
                                    // ReadSystemProperties parses back with JObject.Parse.
                                    acad_bimtools.Common.UserDataManager.Instance.WriteData(acTrans, KEY_NAME, acBlkTbl.ObjectId, DxfCode.Text, properties.ToString());

                                }

                            acTrans.Commit();
                        }
                    }

                    // Success is reported only after the commit, so a commit that throws never
                    // reports 0.
                    callback.Completed(0);
                }
                else
                {
                    callback.Completed(-1);
                }

           
            });
           }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + ex.InnerException?.Message);
                if (!callback.IsCompleted) callback.Completed(-1);
            }
            }
    }
}
