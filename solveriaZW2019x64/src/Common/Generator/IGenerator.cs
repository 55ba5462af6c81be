/*
 * Defines a contract for generating content into a target drawing with progress reporting and a
 * follow-up message.
 */
using TalriTor.Common;
using MelroBex;
using ZwSoft.ZwCAD.ApplicationServices;

namespace acad_bimtools.Common.Generator
{
    interface IGenerator
    {
        void Generate(Document targetDoc, ProgressForm pf, Point2D transformPoint);
        void ShowMessage(Document targetDoc);
    }
}
