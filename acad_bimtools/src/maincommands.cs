/*
 * Registers the plugin's drawing commands. Catalogue commands subscribe GeneratorHandler to the
 * add-on's ProcessAcad event and then open a catalogue. When the add-on later raises that event
 * with an extracted file, the handler picks a generator by tool type, runs it on the active
 * drawing and deletes the temporary files. Other commands open a parcel web page, show settings,
 * or insert room tags and tables through a room manager, after first switching the thread culture
 * to the configured language.
 */
using MelroBex;
using MelroBex.Addon;
using System;
using Newtonsoft.Json;
using TalriTor.Common;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Text;
using acad_bimtools.Common;
using acad_bimtools.Common.Generator;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;

namespace acad_bimtools {
    public class MainCommands {
        /// <summary>
        /// Session-flagged commands run in application context; the drawing work they lead to is
        /// done in GeneratorHandler, which locks the document itself.
        /// </summary>
        [CommandMethod("BTELECTRONICSIGNATURE", CommandFlags.Session)]
        public void ElectronicSignature() {
            RegisterHandler();
            App.addon.OpenCatalogue(AddonCommand.SigningTool);
        }
        [CommandMethod("BTCADASTRE", CommandFlags.Session)]
        public void Cadastre() {
            RegisterHandler();
            App.addon.OpenCatalogue(AddonCommand.Cadastre);
        }
        [CommandMethod("BTDETAILS", CommandFlags.Session)]
        public void CadDetail() {
            RegisterHandler();
            App.addon.OpenCatalogue(AddonCommand.CADDetails);
        }

        public static async Task CallCommandAsync(string cmd) {

        }

        [CommandMethod("BTSANDWICHES", CommandFlags.Session)]
        public void Sandwich() {
            SandwichCommon();
            RegisterHandler();
            App.addon.OpenCatalogue(AddonCommand.Sandwiches);
        }

        private void SandwichCommon() {
        }

        /// <summary>
        /// Removing before adding keeps a single subscription however often the commands run, so
        /// each event triggers one generation. Removing a handler that is not subscribed does
        /// nothing.
        /// </summary>
        private void RegisterHandler() {
            App.addon.ProcessAcad -= new ExtractedFileHandler(GeneratorHandler);
            App.addon.ProcessAcad += new ExtractedFileHandler(GeneratorHandler);
        }

        /// <summary>
        /// Cadastre and Vfk get a progress form, while Detail and Sandwich pass null to Generate.
        /// Any other tool type throws NotSupportedException, which is caught and printed like any
        /// other generation error.
        /// </summary>
        public void GeneratorHandler(object sender, ExtractedFileArg e) {
            ProgressForm progressFrm = null;
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            IGenerator generator = null;
            try {
                switch (e.AppToolType) {
                    case AppToolType.Cadastre:
                        generator = new acad_bimtools.Cadastre.MapGenerator(e);
                        progressFrm = new ProgressForm(LocalizationManager.GetString("GenProgress"), 100, "SolveRia Tools");
                        break;
                    case AppToolType.Vfk:
                        // Vfk data is first converted to SVG; a false result stops before any
                        // generator is built.
                        bool available = new acad_bimtools.Cadastre.VfkParser().CreateSvg(e);
                        if (!available)
                            throw new FileNotFoundException("\n" + LocalizationManager.GetString("ErrCadastreDataNotGenerated"));
                        progressFrm = new ProgressForm(LocalizationManager.GetString("GenProgress"), 100, "SolveRia Tools");
                        // Every ".vfk" in the download path is replaced with ".svg"; for example,
                        // C:\tmp\data.vfk becomes C:\tmp\data.svg.
                        generator = new acad_bimtools.Cadastre.MapGenerator(e) { SvgFromVfkFile = e.DownloadFile.Replace(".vfk", ".svg") };
                        break;
                    case AppToolType.Detail:
                        generator = new acad_bimtools.Detail.DetailGenerator(e);
                        break;
                    case AppToolType.Sandwich:
                        generator = new acad_bimtools.Sandwich.SandwichGenerator(e);
                        break;
                    default:
                        throw new NotSupportedException();
                }
                using (doc.LockDocument()) {
                    generator.Generate(doc, progressFrm, e.TransformPoint);
                    // ShowMessage runs only when the event asks for a zoom update.
                    if (e.UpdateZoom)
                        generator.ShowMessage(doc);
                }
            } catch (System.Exception ex) {
                doc.Editor.WriteMessage(LocalizationManager.GetString("ErrDuringGen") + ":\n" +
                         ex.Message + "\nStack:" + ex.StackTrace + "\nToString:" + ex.ToString() + "\n");
            } finally {
                // Cleanup runs whether generation succeeded or not. Deletion errors are swallowed,
                // so they cannot hide an earlier error or reach the caller.
                if (progressFrm != null)
                    progressFrm.CloseForm();
                try {
                    if (e.DownloadFile != null && File.Exists(e.DownloadFile))
                        File.Delete(e.DownloadFile);
                    if (e.XmlFile != null && File.Exists(e.XmlFile))
                        File.Delete(e.XmlFile);
                }
                catch { }
            }
        }

        [CommandMethod("BTPARCEL", CommandFlags.Modal)]
        public void CadastralInfo() {
            this.SetLocaleCulture();
            var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var entityOptions = new PromptEntityOptions("\n" + LocalizationManager.GetString("PromptSelectCadastreEntity"));
            entityOptions.AllowNone = false;
            var resEntity = ed.GetEntity(entityOptions);
            if (resEntity.Status != PromptStatus.OK)
                return;
            acad_bimtools.Cadastre.MapGenerator generator = new acad_bimtools.Cadastre.MapGenerator(null);
            // Reads the id stored under the "parcel" key of the picked entity's extension
            // dictionary; the generator is created with null only for this lookup. An id of 0
            // opens nothing.
            long refParcelId = Convert.ToInt64(generator.GetExtensionDict(doc, "parcel", resEntity.ObjectId, DxfCode.Text));
            // A non-zero id opens the public cadastral parcel page for that id in the default
            // browser through shell execution.
            if (refParcelId != 0)
                System.Diagnostics.Process.Start(
                    new System.Diagnostics.ProcessStartInfo(
                        String.Format("http://nahlizenidokn.cuzk.cz/ZobrazObjekt.aspx?&typ=parcela&id={0}", refParcelId))
                        { UseShellExecute = true });
        }

        [CommandMethod("BTSETTINGS", CommandFlags.Session)]
        public void Setting() {
            App.addon.OpenCatalogue(AddonCommand.Settings);
        }

        [CommandMethod("BTSETTINGS_LOCAL", CommandFlags.Modal)]
        public void SettingLocal() {
            this.SetLocaleCulture();
            using (var s = new acad_bimtools.Setting.SettingForm())
                ZwSoft.ZwCAD.ApplicationServices.Application.ShowModalDialog(ZwSoft.ZwCAD.ApplicationServices.Application.MainWindow.Handle, s);
        }

        /// <summary>
        /// Block name given to both room commands, whose managers load the same block drawing from
        /// the configured blocks directory.
        /// </summary>
        private string roomBlockName = "BT_mistnost_popisek";

        [CommandMethod("BTROOMTAG", CommandFlags.Modal)]
        public void Room() {
            this.RoomInternal();
        }
        [CommandMethod("BTTABROOM", CommandFlags.Modal)]
        public void RoomTable() {
            this.RoomTableInternal();
        }

        public void RoomInternal() {
            this.SetLocaleCulture();
            var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var options = new PromptEntityOptions("\n" + LocalizationManager.GetString("PromptRoomCurve"));
            options.SetRejectMessage("\n" + LocalizationManager.GetString("ErrRoomCurveNotSelected"));
            // Only polylines are accepted; picking another entity shows the reject message and the
            // prompt repeats.
            options.AddAllowedClass(typeof(Polyline), true);
            var result = doc.Editor.GetEntity(options);
            if (result.Status != PromptStatus.OK)
                return;
            var rm = new acad_bimtools.Room.RoomManager(Settings.Instance.BlocksDir + "popiska_mistnosti.dwg");
            try {
                rm.InsertRoomTag(doc, result.ObjectId, roomBlockName);
            } catch (System.Exception e) {
                doc.Editor.WriteMessage(e.Message);
            }
        }

        public void RoomTableInternal() {
            this.SetLocaleCulture();
            var rm = new acad_bimtools.Room.RoomManager(Settings.Instance.BlocksDir + "popiska_mistnosti.dwg");
            rm.CreateRoomTable(roomBlockName);
        }
        
        /// <summary>
        /// Sets the formatting culture from App.lang and the UI culture through
        /// CreateSpecificCulture, which turns a neutral name such as "en" into "en-US". An active
        /// document is required because the chosen culture is echoed to its editor.
        /// </summary>
        private void SetLocaleCulture() {
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(App.lang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(App.lang);
            ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nCurrent UI culture is {0}.",
                System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
