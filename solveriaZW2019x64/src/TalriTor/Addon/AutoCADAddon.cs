/*
 * Connects the catalogue add-on framework to the CAD host and turns downloaded catalogue folders
 * into ExtractedFileArg events raised on the UI thread through ProcessAcad. OpenCatalogue stores
 * the chosen command before executing it, and ProcessFilesOfDirectory later branches on that
 * stored command. Each folder is first copied file by file into the hatch or files directory, and
 * only the copied paths are used to build events. Proxy credentials come from saved settings once
 * per instance and otherwise from a login dialog. The progress window that the base class asks for
 * is kept so that callers can reach its progress form.
 */
using acad_bimtools.Common;
using TalriTor.Catalogues.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using static MelroBex.Addon;
using acad_bimtools.Common.Controls;
using TalriTor.Common;
using System.Windows.Forms;
using MelroBex;

namespace TalriTor.Addon
{
    class AutoCADAddon : MelroBex.Addon
    {
        /// <summary>
        /// RaiseEvent invokes subscribers on the UI thread; with no subscriber the event is
        /// silently dropped.
        /// </summary>
        public event ExtractedFileHandler ProcessAcad;
        /// <summary>
        /// Holds the destination paths from the most recent PrepareExtractedFiles run and is
        /// replaced whole on each run, never appended to.
        /// </summary>
        List<string> iExtractedFiles = new List<string>();
        public IEnumerable<string> AdditionalFiles { get; set; }

        AddonCommand catalogue;
        /// <summary>
        /// Counts how often the saved proxy credentials have been offered; once it is nonzero, the
        /// saved pair is not offered again by this instance, so a rejected saved password leads to
        /// the dialog instead of being retried.
        /// </summary>
        int credentialsAttemptFromSettings = 0;
        ProgressWindow progressWindow;

        public AutoCADAddon(string configFile) :
            base(false, false, 10, new MelroBex.BTVersion() { major = 2, minor = 6, build = 5857 }, configFile)
        {
        }

        public void OpenCatalogue(AddonCommand catalogue)
        {
            // Stored before executing so ProcessFilesOfDirectory can pick the Sandwich, Cadastre
            // or Detail branch; any other value leaves files copied but raises no event.
            this.catalogue = catalogue;
            ExecuteAddonCommand(catalogue);
        }

        public void Init(string brand)
        {
            // The current process's main window handle, passed to InitAddon.
            var mainWindow = Process.GetCurrentProcess().MainWindowHandle;

            // app
            var app = "autocad";

            // ZwCAD
            app = "zwcad";
            // InitAddon always receives the application identifier "zwcad".
            InitAddon(mainWindow, app, brand, null, true);
            InitServer(24001, 100);
        }

        override protected MelroBex.Handlers.StatusHandler InitStatusHandler()
        {
            return new AddonStatusHandler();
        }

        override protected ProjectSettings CreateProjectSettings()
        {
            return ProjectSettingsCS.Instance;
        }

        /// <summary>
        /// The source is opened before the destination is deleted, so a missing source throws while
        /// the old destination is still intact. The delete is needed because File.OpenWrite does
        /// not truncate an existing file, and a shorter new file would otherwise keep trailing
        /// bytes of the old one. Flush(true) forces the data to disk before the stream is disposed.
        /// </summary>
        void FileCopy(string srcPath, string destPath)
        {
            using (System.IO.FileStream sourceStream = System.IO.File.OpenRead(srcPath))
            {
                // delete the target first    
                System.IO.File.Delete(destPath);
                using (FileStream destStream = File.OpenWrite(destPath))
                {
                    sourceStream.CopyTo(destStream);
                    sourceStream.Close();
                    destStream.Flush(true);
                }
            }
        }

        virtual protected IEnumerable<string> GetExtractedFiles()
        {
            return iExtractedFiles;
        }

        /// <summary>
        /// Copies downloaded files and records where they went: names ending in ".pat" go to
        /// HatchDir, names ending in ".vfk" are skipped, and all others go to FilesDir. The endings
        /// are compared case-sensitively, so "X.PAT" is copied to FilesDir. A failed copy is
        /// swallowed and that file is left out of the list. The recorded path joins the directory
        /// setting and the file name by plain concatenation, so it only matches the copied path
        /// when the setting ends with a separator.
        /// </summary>
        virtual protected void PrepareExtractedFiles(string downloadedFilePath)
        {
            // Cleared first, so an exception from EnumerateFiles, for example a missing folder,
            // leaves GetExtractedFiles empty instead of returning the previous run's files; that
            // exception propagates to ProcessFilesOfDirectory.
            iExtractedFiles = new List<string>(); List<string> extractedFiles = new List<string>();
            // The search is recursive but only the file name is kept and recombined with the
            // top-level folder, so "dl\sub\a.pat" becomes "dl\a.pat" as the copy source.
            foreach (var entry in Directory.EnumerateFiles(downloadedFilePath, "*", SearchOption.AllDirectories).Select(Path.GetFileName))
            {
                try
                {
                    if (entry.EndsWith(".pat"))
                    {
                        FileCopy(Path.Combine(downloadedFilePath, entry), Path.Combine(acad_bimtools.Settings.Instance.HatchDir, entry));
                        extractedFiles.Add(acad_bimtools.Settings.Instance.HatchDir + entry);
                    }
                    else if (!entry.EndsWith(".vfk"))
                    {
                        FileCopy(Path.Combine(downloadedFilePath, entry), Path.Combine(acad_bimtools.Settings.Instance.FilesDir, entry));
                        extractedFiles.Add(acad_bimtools.Settings.Instance.FilesDir + entry);
                    }
                }
                catch (Exception ) { }
            }
            iExtractedFiles = extractedFiles;
        }

        /// <summary>
        /// Runs the handlers through the UI-thread marshaller; any exception that reaches here is
        /// shown in a message box and not rethrown, so the caller goes on to its next file and
        /// still reports success.
        /// </summary>
        protected void RaiseEvent(ExtractedFileArg fileArgs)
        {
            try
            {
                acad_bimtools.App.syncCtrl.InvokeOnUiThreadIfRequired(() =>
                {
                    if (ProcessAcad != null)
                    {
                        ProcessAcad(this, fileArgs);
                    }
                });

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.InnerException?.Message);
            }
        }

        /// <summary>
        /// The file must hold comma-separated numbers. With two parts they are X and Y, parsed with
        /// the current culture first; on failure '.' is replaced with ',' and they are parsed
        /// again, so "12.5,30.25" also parses under a comma-decimal culture. Any other part count
        /// is treated as at least six parts, and indexes 4 and 5 become X and Y with no fallback.
        /// With fewer than six parts, IndexOutOfRangeException propagates to the caller.
        /// </summary>
        MelroBex.Point2D ParseTransformation(string transformFile)
        {
            var transformation = File.ReadAllText(transformFile).Split(',');
            if (transformation.Length == 2)
            {
                var result = new MelroBex.Point2D();
                try
                {
                    result.X = double.Parse(transformation[0]);
                    result.Y = double.Parse(transformation[1]);
                }
                catch (Exception)
                {
                    result.X = double.Parse(transformation[0].Replace('.', ','));
                    result.Y = double.Parse(transformation[1].Replace('.', ','));
                }
                return result;
            }
            else
            {
                Console.WriteLine("ParseTransformation - 6 parts");
                return new MelroBex.Point2D() { X = double.Parse(transformation[4]), Y = double.Parse(transformation[5]) };
            }
        }

        /// <summary>
        /// Copies the folder's files, then raises events according to the stored catalogue command.
        /// Any exception aborts the rest of the folder and reports its message with -5; otherwise
        /// completion is reported with 0.
        /// </summary>
        override protected void ProcessFilesOfDirectory(string aPath, StringCompletedCallback callback)
        {
            try
            {
                PreprocessDirectory(aPath);
                PrepareExtractedFiles(aPath); ;

                // open svg, find corresponding xml and load it
                if (catalogue == AddonCommand.Sandwiches)
                {
                    // Takes the first copied .xml, or null when there is none; no drawing file is
                    // passed for this tool type.
                    var xml = GetExtractedFiles().Where(x => x.EndsWith(".xml")).FirstOrDefault<string>();
                    RaiseEvent(new ExtractedFileArg()
                    {
                        AppToolType = AppToolType.Sandwich,
                        DownloadFile = null,
                        XmlFile = xml
                    });
                }
                else if (catalogue == AddonCommand.Cadastre)
                {
                    var svgFiles = GetExtractedFiles().Where(x => x.EndsWith(".svg"));
                    var additionalFiles = GetExtractedFiles().Where(x => x.EndsWith(".png") || x.EndsWith(".jpg"));
                    // A list of pairs is used instead of a dictionary so that two SVGs of equal
                    // size do not collide on the key.
                    List<KeyValuePair<long, string>> dict = new List<KeyValuePair<long, string>>(); // two files may have one size
                    foreach (var currentSvgFile in svgFiles)
                    {
                        var fileInfo = new FileInfo(currentSvgFile);
                        var fileSize = fileInfo.Length;
                        dict.Add(new KeyValuePair<long, string>(fileSize, currentSvgFile));
                    }
                    int i = 0;
                    bool updateZoom = false;
                    // Largest SVG first, and UpdateZoom is set only on the last one raised; for
                    // sizes 900, 500 and 200 the flags are false, false and true.
                    foreach (var key in dict.OrderByDescending(key => key.Key))
                    {
                        updateZoom = ++i == dict.Count();
                        if (key.Value != null)
                        {
                            // Drops the last four characters (".svg") and any "_cropped";
                            // "C:\f\lot_cropped.svg" becomes "C:\f\lot".
                            var startName = key.Value.Substring(0, key.Value.Length - 4);
                            startName = startName.Replace("_cropped", "");
                            var fileBaseName = "";
                            // Substring matching on both the base name and ".transform", so the
                            // first copied path containing both wins.
                            var transformFile = GetExtractedFiles().Where(x => x.Contains(startName) && x.Contains(".transform")).FirstOrDefault<string>();
                            var transformPoint = new MelroBex.Point2D();
                            if (transformFile != null)
                            {
                                // Parsed before the base names are compared, so a malformed
                                // transform file aborts the whole folder even when it would not be
                                // used.
                                transformPoint = ParseTransformation(transformFile);
                                // Removes the ten characters of ".transform"; "C:\f\lot.transform"
                                // becomes "C:\f\lot".
                                fileBaseName = transformFile.Substring(0, transformFile.Length - 10);
                            }
                            // The parsed offset is used only when the transform file's base name
                            // equals the SVG's exactly; otherwise a new Point2D is sent.
                            if (startName == fileBaseName)
                            {
                                RaiseEvent(new ExtractedFileArg()
                                {
                                    AppToolType = AppToolType.Cadastre,
                                    DownloadFile = key.Value,
                                    AdditionalFiles = additionalFiles,
                                    TransformPoint = transformPoint,
                                    UpdateZoom = updateZoom
                                });
                            }
                            else
                            {
                                RaiseEvent(new ExtractedFileArg()
                                {
                                    AppToolType = AppToolType.Cadastre,
                                    DownloadFile = key.Value,
                                    AdditionalFiles = additionalFiles,
                                    TransformPoint = new MelroBex.Point2D(),
                                    UpdateZoom = updateZoom
                                });
                            }
                        }
                    }
                }
                else if (catalogue == AddonCommand.CADDetails)
                {
                    var outputFiles = GetExtractedFiles();
                    // Either path may be null when no such file was copied; zoom is always
                    // requested for details.
                    var dwgFile = outputFiles.Where(x => x.EndsWith(".dwg")).FirstOrDefault<string>();
                    var xmlFile = outputFiles.Where(x => x.EndsWith(".xml")).FirstOrDefault<string>();

                    RaiseEvent(new ExtractedFileArg() { AppToolType = AppToolType.Detail, DownloadFile = dwgFile, XmlFile = xmlFile, UpdateZoom = true });

                }
            }
            catch (Exception ex)
            {
                callback.Completed(ex.Message, -5);
                // Returning here keeps completion from being reported a second time with 0.
                return;
            }
            callback.Completed(0);
        }

        /// <summary>
        /// Saved credentials are offered only when the requested URI equals the saved proxy
        /// address, both saved fields are non-empty and they have not been offered before.
        /// Otherwise a modal login dialog is shown; OK completes with the entered pair and cancel
        /// completes with -1.
        /// </summary>
        override protected void GetCredentialsForRealm(string aResourceURI, bool aIsProxy, string aRealm, int aLastError, StringsCompletedCallback callback)
        {
            var inputData = aResourceURI;

            // Use saved proxy credentials
            if (inputData == acad_bimtools.Properties.Settings.Default.ProxyAddress &&
                !string.IsNullOrEmpty(acad_bimtools.Properties.Settings.Default.ProxyUsername) &&
                !string.IsNullOrEmpty(acad_bimtools.Properties.Settings.Default.ProxyPassword) &&
                credentialsAttemptFromSettings == 0)
            {
                // Incremented before completing, so a repeat request after a rejection goes to the
                // dialog.
                credentialsAttemptFromSettings++;
                callback.Completed(acad_bimtools.Properties.Settings.Default.ProxyUsername, acad_bimtools.Properties.Settings.Default.ProxyPassword, 0);
                return;
            }

            var form = new ProxyLoginForm(inputData);
            var result = form.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (form.Remember)
                {
                    // The requested URI is stored as the address, so the saved pair is later
                    // reused only for that exact URI.
                    acad_bimtools.Properties.Settings.Default.ProxyAddress = inputData;
                    acad_bimtools.Properties.Settings.Default.ProxyUsername = form.Username;
                    acad_bimtools.Properties.Settings.Default.ProxyPassword = form.Password;
                    acad_bimtools.Properties.Settings.Default.Save();
                }
                callback.Completed(form.Username, form.Password, 0);
                return;
            }

            // Retval >= 0 for success, < 0 for fail
            callback.Completed(-1);
        }

        /// <summary>
        /// The reference is kept for GetProgressWindow and GetProgressForm; until this runs both
        /// see null, and GetProgressForm would throw NullReferenceException.
        /// </summary>
        override protected ProgressWindow CreateProgressWindow(IntPtr mainWindow)
        {
            progressWindow = new ProgressWindow();
            return progressWindow;
        }

        public ProgressWindow GetProgressWindow()
        {
            return progressWindow;
        }

        protected override bool OnDoEvents()
        {
            // Pumps the pending Windows messages and always reports true.
            Application.DoEvents();
            return true;
        }

        public ProgressForm GetProgressForm()
        {
            return this.progressWindow.ProgressForm;
        }
    }
}
