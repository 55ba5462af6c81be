/*
 * Contract for generators: Generate works on a target document with a progress form and a 2D
 * transform point, and ShowMessage takes the same document.
 */
using acad_bimtools;
using Newtonsoft.Json.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using MelroBex;
using TalriTor.Common;
using System;
using System.Windows.Forms;
using ZwSoft.ZwCAD.DatabaseServices;
using Version = MelroBex.BTVersion;

namespace acad_bimtools.Common.Generator
{
    interface IGenerator
    {
        void Generate(Document targetDoc, ProgressForm pf, Point2D transformPoint);
        void ShowMessage(Document targetDoc);
    }
}
