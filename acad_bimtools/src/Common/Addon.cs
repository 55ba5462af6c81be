/*
 * Connects the MelroBex addon host to ZWCAD. Init passes the hosting process's main window to
 * InitAddon and starts the addon server, and OpenCatalogue records which catalogue is open before
 * running its command. The ProcessFilesOfDirectory override receives a downloaded folder and
 * copies its files into the hatch and file folders. It then chooses files by extension according
 * to the recorded catalogue and raises ProcessAcad on the UI thread with one ExtractedFileArg per
 * result. Proxy logins, the progress window, project settings and message pumping are supplied
 * through further overrides.
 */
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using MelroBex;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace acad_bimtools.Common
{
    /// <summary>
    /// Signature of ProcessAcad; the sender is the AutoCADAddon that raised it.
    /// </summary>
    public delegate void ExtractedFileHandler(object sender, ExtractedFileArg e);

    /// <summary>
    /// Kind of result carried in ExtractedFileArg; ProcessFilesOfDirectory here raises Sandwich,
    /// Cadastre and Detail.
    /// </summary>
    public enum AppToolType
    {
        Cadastre,
        Vfk,
        Detail,
        Sandwich,
        Update
    }
}

namespace TalriTor.Addon
{
    using ZWCAD;

    using acad_bimtools;
    using System.Windows.Forms;
    using MelroBex.Handlers;
    using ZwSoft.ZwCAD.DatabaseServices;
    using acad_bimtools.Common;
    using acad_bimtools.Common.Controls;

    internal class AutoCADAddon : MelroBex.Addon
    {
        /// <summary>
        /// Last catalogue passed to OpenCatalogue; ProcessFilesOfDirectory branches on it, and it
        /// holds its default value until the first call.
        /// </summary>
        private AddonCommand catalogue;
        /// <summary>
        /// Set only by CreateProgressWindow; until the base calls that override, GetProgressWindow
        /// returns null and GetProgressForm throws NullReferenceException.
        /// </summary>
        private ProgressWindow progressWindow;
        public event ExtractedFileHandler ProcessAcad;

        public IEnumerable<string> AdditionalFiles { get; set; }

        public AutoCADAddon(string configFile) : base(false, false, 10,
            new BTVersion()
            {
                major = 2,
                minor = 6,
                build = 5857
            },
            configFile)
        {
        }

        public void OpenCatalogue(AddonCommand catalogue)
        {
            // Stored first so that ProcessFilesOfDirectory sees this catalogue rather than the
            // previous one.
            this.catalogue = catalogue;

            ExecuteAddonCommand(catalogue);
        }

        public void Init(string brand)
        {
            // The main window of the hosting process becomes the window handle given to InitAddon.
            Process currentProcess = Process.GetCurrentProcess();

            IntPtr mainWindow = currentProcess.MainWindowHandle;

            string cadName = "zwcad";

            InitAddon(mainWindow, cadName, brand,
                null, true);

            InitServer(24001, 100);
        }

        protected override MelroBex.Handlers.StatusHandler InitStatusHandler()
        {
            return new AddonStatusHandler();
        }

        protected override ProjectSettings CreateProjectSettings()
        {
            return ProjectSettingsCS.Instance;
        }

        /// <summary>
        /// Copies by stream. The destination is deleted first because File.OpenWrite does not
        /// truncate, so a longer old file would otherwise keep its tail; File.Delete ignores a
        /// missing file. Flush(true) pushes the bytes to disk before the streams close, and any IO
        /// error propagates to the caller.
        /// </summary>
        private void FileCopy(string srcPath, string destPath)
        {
            using (FileStream fs = File.OpenRead(srcPath))
            {
                File.Delete(destPath);
                using (FileStream ds = File.OpenWrite(destPath)) //Open destination file for writing
                {
                    fs.CopyTo(ds);
                    fs.Close();
                    ds.Flush(true);
                }
            }
        }

        /// <summary>
        /// Destination paths from the latest PrepareExtractedFiles; starts empty and is returned by
        /// the virtual GetExtractedFiles.
        /// </summary>
        private IEnumerable<string> iExtractedFiles = new List<string>();

        protected virtual IEnumerable<string> GetExtractedFiles()
        {
            return iExtractedFiles;
        }

        /// <summary>
        /// Sends .pat files to the hatch directory, skips .vfk files and sends every other file to
        /// the files directory, recording destination paths; extension matching is case-sensitive,
        /// so 'A.PAT' counts as an ordinary file.
        /// </summary>
        protected virtual void PrepareExtractedFiles(string downloadedFilePath)
        {
            // Cleared first, so if enumeration throws, the previous folder's files are not
            // reported again.
            iExtractedFiles = new List<string>();

            List<string> finalFiles = new List<string>();

            // Recurses into subfolders but keeps only bare file names, which are then joined to
            // the top folder for copying.
            var fileNames = Directory.EnumerateFiles(downloadedFilePath, "*", SearchOption.AllDirectories).Select(Path.GetFileName);

            foreach (var file in fileNames)
            {
                // A file whose copy fails is left out of the result, and the loop continues with
                // the next file.
                try
                {
                    if (file.EndsWith(".pat"))
                    {
                        FileCopy(Path.Combine(downloadedFilePath, file), Path.Combine(Settings.Instance.HatchDir, file));
                        finalFiles.Add(Settings.Instance.HatchDir + file);
                    }
                    else if (!file.EndsWith(".vfk"))
                    {
                        FileCopy(Path.Combine(downloadedFilePath, file), Path.Combine(Settings.Instance.FilesDir, file));
                        finalFiles.Add(Settings.Instance.FilesDir + file);
                    }
                }
                catch (Exception)
                {
                }
            }

            iExtractedFiles = finalFiles;
        }

        /// <summary>
        /// Delivers one result to ProcessAcad subscribers on the UI thread. With no subscribers
        /// nothing happens, and an exception caught here is shown in a message box with its inner
        /// message rather than passed on.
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
                System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + ex.InnerException?.Message);
            }
        }

        /// <summary>
        /// Reads an X,Y offset from a .transform file split on commas; with any field count other
        /// than two it reads the fifth and sixth fields, and fewer than six fields throws
        /// IndexOutOfRangeException.
        /// </summary>
        private Point2D ParseTransformation(string transformFile)
        {
            string text = File.ReadAllText(transformFile);
            string[] parts = text.Split(',');

            if (parts.Length == 2)
            {
                Point2D point = new Point2D();

                try
                {
                    point.X = double.Parse(parts[0]);
                    point.Y = double.Parse(parts[1]);
                }
                catch (Exception)
                {
                    // Retry for cultures whose decimal separator is a comma: '12.5' becomes
                    // '12,5'; a second failure throws to the caller.
                    point.X = double.Parse(parts[0].Replace('.', ','));
                    point.Y = double.Parse(parts[1].Replace('.', ','));
                }

                return point;
            }
            else
            {
                Console.WriteLine("ParseTransformation - 6 parts");

                Point2D point = new Point2D();
                point.X = double.Parse(parts[4]);
                point.Y = double.Parse(parts[5]);

                return point;
            }
        }

        /// <summary>
        /// Runs PreprocessDirectory and PrepareExtractedFiles, then the branch for the stored
        /// catalogue. Any exception ends processing with its message and code -5; otherwise the
        /// callback gets 0, including for a catalogue that matches no branch and raises nothing.
        /// </summary>
        protected override void ProcessFilesOfDirectory(string aPath, StringCompletedCallback callback)
        {
            try
            {
                PreprocessDirectory(aPath);

                PrepareExtractedFiles(aPath);
                
                if (catalogue == AddonCommand.Sandwiches)
                {
                    IEnumerable<string> extractedFiles = GetExtractedFiles();

                    // First extracted .xml, or null if none; Sandwich results carry no drawing
                    // file.
                    string xmlPath = extractedFiles.Where(x => x.EndsWith(".xml")).FirstOrDefault();

                    RaiseEvent(new ExtractedFileArg()
                    {
                        AppToolType = AppToolType.Sandwich,
                        DownloadFile = null,
                        XmlFile = xmlPath
                    });
                }
                else if (catalogue == AddonCommand.Cadastre)
                {
                    // The .png and .jpg files go unchanged as AdditionalFiles with every SVG
                    // result.
                    IEnumerable<string> svgs = GetExtractedFiles().Where(x => x.EndsWith(".svg"));
                    IEnumerable<string> imgs = GetExtractedFiles().Where(x => x.EndsWith(".png") || x.EndsWith(".jpg"));

                    List<KeyValuePair<long, string>> fileSizes = new List<KeyValuePair<long, string>>(); // two files may have one size
                    foreach (var svgPath in svgs)
                    {
                        FileInfo fi = new FileInfo(svgPath);
                        long fileSize = fi.Length;

                        fileSizes.Add(new KeyValuePair<long, string>(fileSize, svgPath));
                    }

                    int counter = 0;
                    bool updateZoom = false;

                    // SVGs are raised largest first, and only the last gets updateZoom. For
                    // example, sizes 900, 500 and 200 bytes give counter values 1, 2 and 3, so
                    // only the 200-byte file asks for a zoom update.
                    foreach (var val in fileSizes.OrderByDescending(key => key.Key))
                    {
                        updateZoom = (++counter) == fileSizes.Count();

                        if (val.Value != null)
                        {
                            string svgPath = val.Value;
                            // Drops the four-character extension and any '_cropped', so
                            // 'C:\d\map_cropped.svg' gives 'C:\d\map'.
                            string startName = svgPath.Substring(0, val.Value.Length - 4);
                            startName = startName.Replace("_cropped", "");

                            string cadToolSvgUrlPath = "";
                            // First extracted path containing both the base name and '.transform'.
                            // This is a substring match, so 'map2.transform' also matches the base
                            // 'map'.
                            string transformPath = GetExtractedFiles().Where(x => x.Contains(startName) && x.Contains(".transform")).FirstOrDefault();
                            Point2D cadastreTransformPoint = new Point2D();

                            if (transformPath != null)
                            {
                                // A parse failure here throws to the outer catch, and the whole
                                // folder then ends with -5.
                                cadastreTransformPoint = ParseTransformation(transformPath);
                                cadToolSvgUrlPath = transformPath.Substring(0, transformPath.Length - ".transform".Length);
                            }

                            // The parsed offset is sent only when the transform path without
                            // '.transform' equals the base name exactly. 'C:\d\map2.transform'
                            // against 'C:\d\map' fails this test and sends a zero point, as does
                            // having no transform file, which leaves cadToolSvgUrlPath empty.
                            if (startName == cadToolSvgUrlPath)
                            {
                                RaiseEvent(new ExtractedFileArg()
                                {
                                    AppToolType = AppToolType.Cadastre,
                                    DownloadFile = val.Value,
                                    AdditionalFiles = imgs,
                                    TransformPoint = cadastreTransformPoint,
                                    UpdateZoom = updateZoom
                                });
                            }
                            else RaiseEvent(new ExtractedFileArg()
                            {
                                AppToolType = AppToolType.Cadastre,
                                DownloadFile = val.Value,
                                AdditionalFiles = imgs,
                                TransformPoint = new Point2D(),
                                UpdateZoom = updateZoom
                            });
                        }
                    }
                }
                else if (catalogue == AddonCommand.CADDetails)
                {
                    IEnumerable<string> extractedFiles = GetExtractedFiles();

                    // DWG and XML are each the first of their extension, chosen independently, so
                    // either may be null; Detail results always ask for a zoom update.
                    string dwgPath = extractedFiles.Where(x => x.EndsWith(".dwg")).FirstOrDefault();
                    string xmlPath = extractedFiles.Where(x => x.EndsWith(".xml")).FirstOrDefault();

                    RaiseEvent(new ExtractedFileArg()
                    {
                        AppToolType = AppToolType.Detail,
                        DownloadFile = dwgPath,
                        XmlFile = xmlPath,
                        UpdateZoom = true
                    });
                }
            }
            catch (Exception e)
            {
                // The return skips the success completion below, so the callback completes exactly
                // once.
                callback.Completed(e.Message, -5);
                return;
            }

            callback.Completed(0);
        }

        /// <summary>
        /// Counts uses of the saved proxy credentials; nothing resets it, so they are offered at
        /// most once per addon instance, and later requests show the login form.
        /// </summary>
        int credentialsAttemptFromSettings = 0;

        /// <summary>
        /// Returns the saved username and password only when the URI equals the saved proxy
        /// address, both values are non-empty and they have not been offered before. Otherwise the
        /// login form asks, and cancelling completes with -1.
        /// </summary>
        protected override void GetCredentialsForRealm(string aResourceURI, bool aIsProxy, string aRealm, int aLastError, StringsCompletedCallback callback)
        {
            string sourceAddress = aResourceURI;

            if (sourceAddress == acad_bimtools.Properties.Settings.Default.ProxyAddress
                && !string.IsNullOrEmpty(acad_bimtools.Properties.Settings.Default.ProxyUsername)
                && !string.IsNullOrEmpty(acad_bimtools.Properties.Settings.Default.ProxyPassword)
                && credentialsAttemptFromSettings == 0)
            {
                credentialsAttemptFromSettings++;

                callback.Completed(acad_bimtools.Properties.Settings.Default.ProxyUsername, acad_bimtools.Properties.Settings.Default.ProxyPassword, 0);
            }
            else
            {
                TalriTor.Catalogues.Forms.ProxyLoginForm form = new TalriTor.Catalogues.Forms.ProxyLoginForm(sourceAddress);

                DialogResult dr = form.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    // With Remember ticked, the address and both credentials are saved to user
                    // settings, so a request in a later session can be answered without the form.
                    if (form.Remember)
                    {
                        acad_bimtools.Properties.Settings.Default.ProxyAddress = sourceAddress;
                        acad_bimtools.Properties.Settings.Default.ProxyUsername = form.Username;
                        acad_bimtools.Properties.Settings.Default.ProxyPassword = form.Password;
                        acad_bimtools.Properties.Settings.Default.Save();
                    }

                    callback.Completed(form.Username, form.Password, 0);
                }
                else
                {
                    callback.Completed(-1);
                }
            }
        }

        protected override MelroBex.ProgressWindow CreateProgressWindow(IntPtr mainWindow)
        {
            progressWindow = new ProgressWindow();

            return progressWindow;
        }

        public MelroBex.ProgressWindow GetProgressWindow()
        {
            return progressWindow;
        }

        /// <summary>
        /// Pumps pending Windows Forms messages when the base asks, and always returns true.
        /// </summary>
        protected override bool OnDoEvents()
        {
            System.Windows.Forms.Application.DoEvents();

            return true;
        }

        public Common.ProgressForm GetProgressForm()
        {
            return (progressWindow).ProgressForm;
        }
    }
}
