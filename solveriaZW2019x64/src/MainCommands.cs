/*
 * Defines the plugin's CAD commands. The catalogue commands subscribe GeneratorHandler to the
 * add-on's ProcessAcad event and then open the matching catalogue, so the event must be wired
 * before the catalogue can deliver a downloaded file. GeneratorHandler picks a generator from the
 * tool type and runs it under a document lock. It then always closes the progress form and deletes
 * the temporary download, XML and converted SVG files. Other commands look up a selected parcel on
 * the public cadastre web viewer, open the settings, and insert room tags or a room table, mostly
 * after switching the thread culture to App.lang.
 */
using acad_bimtools.Cadastre;
using acad_bimtools.Common;
using acad_bimtools.Common.Generator;
using acad_bimtools.Detail;
using acad_bimtools.Room;
using acad_bimtools.Sandwich;
using acad_bimtools.Setting;
using MelroBex;
using static MelroBex.Addon;
using TalriTor.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Windows;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Exception = System.Exception;

namespace acad_bimtools
{
    public class MainCommands
    {
        #region COMMANDS

        [CommandMethod("BTSANDWICHES", CommandFlags.Session)]
        public void Sandwich()
        {
            SandwichCommon();
            // The handler must be attached before the catalogue opens, because the catalogue
            // raises ProcessAcad when the user picks an item.
            RegisterHandler();
            App.addon.OpenCatalogue(AddonCommand.Sandwiches);
        }
        #region SANDWICH

        private void SandwichCommon()
        {
            
        }

        #endregion

        // Module signing
        [CommandMethod("BTELECTRONICSIGNATURE", CommandFlags.Session)]
        public void ElectronicSignature()
        {
            RegisterHandler();
            App.addon.OpenCatalogue(AddonCommand.SigningTool);
        }

        // CADASTRE
        [CommandMethod("BTCADASTRE", CommandFlags.Session)]
        public void Cadastre()
        {
            RegisterHandler();
            App.addon.OpenCatalogue(AddonCommand.Cadastre);
        }

        // DETAILS
        [CommandMethod("BTDETAILS", CommandFlags.Session)]
        public void CadDetail()
        {
            RegisterHandler();
            App.addon.OpenCatalogue(AddonCommand.CADDetails);
        }

        public static async Task CallCommandAsync(string cmd)
        {

        }

        #region INTERNAL HANDLERS
        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription, however many times
        /// the catalogue commands run. Without the removal, each run would add another handler, and
        /// one event would generate the content several times.
        /// </summary>
        private void RegisterHandler()
        {
            App.addon.ProcessAcad -= GeneratorHandler;
            App.addon.ProcessAcad += GeneratorHandler;
        }
        /// <summary>
        /// Runs once per ProcessAcad event, against whichever document is active when the event
        /// fires. Any error is reported on the command line and is not rethrown, so a failed
        /// generation never reaches the caller.
        /// </summary>
        public void GeneratorHandler(object sender, ExtractedFileArg e)
        {
            ProgressForm progress = null;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            IGenerator generator = null;
            try
            {
                switch (e.AppToolType)
                {
                    case AppToolType.Cadastre:
                    {
                        generator = new MapGenerator(e);
                        // Only the cadastre and VFK branches create a progress form. Detail and
                        // sandwich generators receive null as progress.
                        progress = new ProgressForm(LocalizationManager.GetString("GenProgress"), 100, "SolveRia Tools");
                        break;
                    }
                    case AppToolType.Vfk:
                    {
                        // VFK data is first converted to an SVG beside the download, and the map
                        // generator then reads that SVG. A failed conversion aborts the whole
                        // generation before any drawing is touched.
                        bool generated = (new VfkParser()).CreateSvg(e);
                        if (!generated)
                            throw new FileNotFoundException("\n" + LocalizationManager.GetString("ErrCadastreDataNotGenerated"));
                        progress = new ProgressForm(LocalizationManager.GetString("GenProgress"), 100, "SolveRia Tools");
                        generator = new MapGenerator(e)
                        {
                            SvgFromVfkFile = e.DownloadFile.Replace(".vfk", ".svg")
                        };
                        break;
                    }
                    case AppToolType.Detail:
                    {
                        generator = new DetailGenerator(e);
                        break;
                    }
                    case AppToolType.Sandwich:
                    {
                        generator = new SandwichGenerator(e);
                        break;
                    }
                    default:
                        throw new NotSupportedException(e.AppToolType.ToString());
                }
                // The lock is required because the commands that trigger this handler run in
                // session context, where the drawing may only be modified while locked.
                using (doc.LockDocument())
                {
                    generator.Generate(doc, progress, e.TransformPoint);
                    // The generator's message is shown only when the event asks for a zoom update.
                    if (e.UpdateZoom)
                    {
                        generator.ShowMessage(doc);
                    }
                }
            }
            catch (Exception ex)
            {
                // Message, stack trace and full exception text are all written, so the command
                // line is the only place the failure is recorded.
                doc.Editor.WriteMessage(LocalizationManager.GetString("ErrDuringGen") + ":\n" + ex.Message + "\nStack:" + ex.StackTrace + "\nToString:" + ex.ToString() + "\n");
            }
            finally
            {
                if (progress != null)
                {
                    progress.CloseForm();
                }
                // Cleanup errors are swallowed so that a file still in use cannot hide the
                // generation result or throw out of the event.
                try
                {
                    if (e.DownloadFile != null && System.IO.File.Exists(e.DownloadFile))
                    {
                        System.IO.File.Delete(e.DownloadFile);
                    }
                    if (e.XmlFile != null && System.IO.File.Exists(e.XmlFile))
                    {
                        System.IO.File.Delete(e.XmlFile);
                    }
                    // The check covers every MapGenerator, including plain cadastre runs where no
                    // SVG path was set. File.Exists returns false for a null path, so nothing is
                    // deleted in that case.
                    if (generator != null && generator is MapGenerator)//tmp vfk->svg file
                    {
                        string svgPath = (generator as MapGenerator).SvgFromVfkFile;
                        if (File.Exists(svgPath))
                            File.Delete(svgPath);
                    }
                }
                catch { }
            }
        }

        [CommandMethod("BTPARCEL", CommandFlags.Modal)]
        public void CadastralInfo()
        {
            SetLocaleCulture();

            //select lot or building part and open its page at nahlizenidokn.cuzk.cz
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptEntityOptions peo = new PromptEntityOptions("\n" + LocalizationManager.GetString("PromptSelectCadastreEntity"));
            peo.AllowNone = false;
            PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status != PromptStatus.OK)
                return;
            MapGenerator md = new MapGenerator(null);
            // The parcel id comes from the entity's extension dictionary entry "parcel". An entity
            // without that value converts to 0, and nothing is opened.
            long cuzkId = Convert.ToInt64(md.GetExtensionDict(doc, "parcel", per.ObjectId, DxfCode.Text));
            if (cuzkId != 0)
            {
                string uri = string.Format("http://nahlizenidokn.cuzk.cz/ZobrazObjekt.aspx?&typ=parcela&id={0}", cuzkId);
                Process p = new Process();
                p.StartInfo = new ProcessStartInfo(uri) { UseShellExecute = true };
                // On Unix the URI is handed to xdg-open as a quoted argument instead of going
                // through shell execute.
                if (Environment.OSVersion.Platform == PlatformID.Unix) // Mono's shell execute does not reach xdg-open
                    p.StartInfo = new ProcessStartInfo("xdg-open", "\"" + uri + "\"") { UseShellExecute = false };
                p.Start();
            }
        }
        #endregion






        // SETTING
        [CommandMethod("BTSETTINGS", CommandFlags.Session)]
        public void Setting()
        {
            App.addon.OpenCatalogue(AddonCommand.Settings);
        }

        [CommandMethod("BTSETTINGS_LOCAL", CommandFlags.Modal)]
        public void SettingLocal()
        {
            SetLocaleCulture();
            using (SettingForm setForm = new SettingForm())
            {
                // Passing the main window handle makes the dialog modal to the CAD window. The
                // using block disposes the form once it closes.
                Application.ShowModalDialog(Application.MainWindow.Handle, setForm);
            }
        }

        #region ROOM
        /// <summary>
        /// Name of the tag block definition, taken from the block drawing that both room commands
        /// load.
        /// </summary>
        private readonly string roomBlockName = "BT_mistnost_popisek";

        [CommandMethod("BTROOMTAG", CommandFlags.Modal)]
        public void Room()
        {
            RoomInternal();
        }

        [CommandMethod("BTTABROOM", CommandFlags.Modal)]
        public void RoomTable()
        {
            RoomTableInternal();
        }

        public void RoomInternal()
        {
            SetLocaleCulture();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            PromptEntityOptions prEntOpts = new PromptEntityOptions("\n" + LocalizationManager.GetString("PromptRoomCurve"));
            prEntOpts.SetRejectMessage("\n" + LocalizationManager.GetString("ErrRoomCurveNotSelected"));
            // Only polylines can be picked. Exact matching also rejects classes derived from
            // Polyline, and any other entity shows the reject message.
            prEntOpts.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult prEntRes = doc.Editor.GetEntity(prEntOpts);
            if (prEntRes.Status != PromptStatus.OK)
                return;

            // The block library path is the settings blocks directory concatenated directly with
            // the file name, so BlocksDir must end with a separator.
            RoomManager roomMgr = new RoomManager(Settings.Instance.BlocksDir + "popiska_mistnosti.dwg");
            try
            {
                roomMgr.InsertRoomTag(doc, prEntRes.ObjectId, roomBlockName);
            }
            catch (Exception ex)
            {
                // Insert failures are reported by message only, and the command ends normally.
                doc.Editor.WriteMessage(ex.Message);
            }
        }

        public void RoomTableInternal()
        {
            SetLocaleCulture();
            RoomManager roomMgr = new RoomManager(Settings.Instance.BlocksDir + "popiska_mistnosti.dwg");
            // This path has no try block, so exceptions from table creation propagate to the CAD
            // command host.
            roomMgr.CreateRoomTable(roomBlockName);
        }
        #endregion ROOM

        #endregion

        /// <summary>
        /// CurrentCulture uses the name as given, while CreateSpecificCulture turns a neutral
        /// language name into a specific culture for UI resources.
        /// </summary>
        private void SetLocaleCulture()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(App.lang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(App.lang);
        }
    }
}
