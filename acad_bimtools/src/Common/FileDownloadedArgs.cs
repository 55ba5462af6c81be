/*
 * Event data carrying a downloaded archive's path, the tool type it belongs to and its request
 * parameters.
 */
using System;

namespace acad_bimtools.Common
{
    public class FileDownloadedArgs : EventArgs
    {
        public string DownloadedZip { get; set; }
        public AppToolType AppToolType { get; set; }
        public System.Collections.Specialized.NameValueCollection Parameters { get; set; }
    }
}
