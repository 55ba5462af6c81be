/*
 * Abstract base for generators that keep a layer manager, a style manager and extracted-file
 * arguments. Generate and ShowMessage do nothing here, so subclasses override them. Layer creation
 * goes through the held layer manager.
 */
using TalriTor.Common;
using MelroBex;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;

namespace acad_bimtools.Common.Generator
{
    public abstract class BaseGenerator : IGenerator
    {
        protected LayerManager layerManager;
        protected StyleManager styleManager;
        protected ExtractedFileArg fileArgs;

        /// <summary>
        /// Passing in existing managers lets several generators share one layer and style manager
        /// instance.
        /// </summary>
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

        /// <summary>
        /// This constructor leaves fileArgs null, so subclasses built this way must not read
        /// fileArgs.
        /// </summary>
        public BaseGenerator()
        {
            this.layerManager = new LayerManager();
            this.styleManager = new StyleManager();
        }

        public virtual void Generate(Document targetDoc, ProgressForm pf, Point2D transformPoint)
        {

        }
        public virtual void ShowMessage(Document targetDoc)
        {

        }
        /// <summary>
        /// Delegates to the layer manager and always passes false for its two trailing flags.
        /// </summary>
        public ObjectId CreateLayer(Document doc, string name, Color color, LineWeight lineWeight)
        {
            return layerManager.CreateLayer(doc, name, color, lineWeight, false, false);
        }
    }
}
