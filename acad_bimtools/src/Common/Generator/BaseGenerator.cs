/*
 * Base for generators that draw into a ZWCAD document. It holds a layer manager, a style manager
 * and the file arguments for subclasses, and its virtual Generate and ShowMessage do nothing
 * unless overridden. Constructors either receive the managers or create new ones, and the
 * parameterless constructor leaves fileArgs null.
 */
using ZwSoft.ZwCAD.ApplicationServices;

namespace acad_bimtools.Common.Generator
{
    public abstract class BaseGenerator : IGenerator
    {
        protected LayerManager layerManager;
        protected StyleManager styleManager;
        protected ExtractedFileArg fileArgs;
        public BaseGenerator(LayerManager layerManager, StyleManager styleManager, ExtractedFileArg fileArgs)
        {
            this.layerManager = layerManager;
            this.styleManager = styleManager;
            this.fileArgs = fileArgs;
        }
        public BaseGenerator(ExtractedFileArg fileArgs)
        {
            this.layerManager = new LayerManager();
            this.styleManager = new StyleManager();
            this.fileArgs = fileArgs;
        }
        public BaseGenerator()
        {
            this.layerManager = new LayerManager();
            this.styleManager = new StyleManager();
        }
        public virtual void Generate(Document targetDoc, TalriTor.Common.ProgressForm pf, MelroBex.Point2D transformPoint)
        {
        }
        public virtual void ShowMessage(Document targetDoc)
        {
            return;
        }
        /// <summary>
        /// Calls LayerManager.CreateLayer with both trailing boolean arguments set to false.
        /// </summary>
        public ZwSoft.ZwCAD.DatabaseServices.ObjectId CreateLayer(Document doc, string name, ZwSoft.ZwCAD.Colors.Color color, ZwSoft.ZwCAD.DatabaseServices.LineWeight lineWeight)
        {
            return this.layerManager.CreateLayer(doc, name, color, lineWeight, false, false);
        }
    }
}
