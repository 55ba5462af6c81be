/*
 * Event data for a finished download: the zip file path, the tool type it belongs to and extra
 * name/value parameters.
 */
using System;
using System.Collections.Specialized;

namespace acad_bimtools.Common
{
    public class FileDownloadedArgs : EventArgs
    {
        public string DownloadedZip { get; set; }
        public AppToolType AppToolType { get; set; }
        public NameValueCollection Parameters { get; set; }
    }
}
