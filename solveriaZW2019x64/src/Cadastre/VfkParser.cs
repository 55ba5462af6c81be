/*
 * Sends a downloaded VFK file path to a native parsing function and returns that function's
 * boolean result. It takes the units and origin options from the file's parameters when they are
 * present.
 */
using acad_bimtools.Common;
using TalriTor.Common;
using System.Runtime.InteropServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
namespace acad_bimtools.Cadastre
{
    public class VfkParser
    {
        [DllImport("SolveRia_Common.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool CadastreTools_ParseVfk([MarshalAs(UnmanagedType.LPWStr)] string aVfkFileFullPath, int aUnits = 1, bool aOriginAtCentre = false);

        public bool CreateSvg(ExtractedFileArg vfkFile)
        {
            var vfkPath = vfkFile.DownloadFile;
            var unit = 1;
            var moveOrigin = false;
            if (vfkFile.Parameters != null)
            {
                // TryParse sets unit to 0 when it fails, so the value is reset to 1. For example,
                // "abc" gives unit 1.
                if (!int.TryParse(vfkFile.Parameters["units"], out unit))
                {
                    unit = 1;
                }
                // Only the exact string "1" turns on moving the origin. Any other value leaves it
                // false.
                moveOrigin = vfkFile.Parameters["origin"] == "1";
            }

            return CadastreTools_ParseVfk(vfkPath, unit, moveOrigin);
        }
    }
}
