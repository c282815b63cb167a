/*
 * Builds the designer session: one DesignerContext, one ToolContext wrapping it, and the editing
 * tools registered in the context's ToolManager. Documents are created as EngineDocument objects
 * bound to that same context, so they share its tools, presets and services. The remaining
 * properties pass through to the context and keep no state of their own.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using Calretec.Engine.Tools;
using Calretec.Core;
using Calretec.DesignSurface;
using Calretec.Documents;
using System;
using System.IO;

namespace Calretec.Engine
{
    public class DesignerService : IDesignerService
    {
        public DesignerService(IServiceProvider serviceProvider)
        {
            this.designerContext = new DesignerContext(serviceProvider);
            // The ToolContext has to exist before any tool, since each tool below is built with
            // this same instance and so they all share one context.
            this.toolContext = new ToolContext(this.designerContext);

            // Tools are added through the ToolManager property, which forwards to the context's
            // manager, so these registrations land in the DesignerContext built above.
            this.ToolManager.Add(new DummyTool(this.toolContext));
            this.ToolManager.Add(new CropTool(this.toolContext));

            this.ToolManager.Add(new GraduatedFilterTool(this.toolContext));
            this.ToolManager.Add(new RadialFilterTool(this.toolContext));
            

            this.ToolManager.Add(new PaintFilterTool(this.toolContext));
            this.ToolManager.Add(new TiltShiftTool(this.toolContext));

            this.ToolManager.Add(new WatermarkTool(this.toolContext));

            // The tools the tool commands and the editor's palettes switch to.
            this.ToolManager.Add(new DustTool(this.toolContext));
            this.ToolManager.Add(new KeystoneTool(this.toolContext));
            this.ToolManager.Add(new MaskTool(this.toolContext));
            this.ToolManager.Add(new RedEyeCorrectionTool(this.toolContext));
            this.ToolManager.Add(new DeblurTool(this.toolContext));
            this.ToolManager.Add(new LuminosityMaskTool(this.toolContext));
            this.ToolManager.Add(new InfoTool(this.toolContext));
            this.ToolManager.Add(new DesaturateTool(this.toolContext));

            // The tools whose settings groups name them; the editor's palettes switch to them.
            // Grab-cut and photo montage are not registered: they need RenderingEngineCutter8,
            // an engine the editor never creates.
            this.ToolManager.Add(new BlackAndWhiteTool(this.toolContext));
            this.ToolManager.Add(new ClusterMaskTool(this.toolContext));
            this.ToolManager.Add(new ColorRangeFilterTool(this.toolContext));
            this.ToolManager.Add(new HSLTool(this.toolContext));
            this.ToolManager.Add(new NoiseEstimationTool(this.toolContext));
            this.ToolManager.Add(new WhiteBalanceTool(this.toolContext));
            this.ToolManager.Add(new GeometryFilterTool(this.toolContext));
        }

        /// <summary>
        /// Creates a document with no file or stream behind it, bound to the shared context.
        /// </summary>
        public IDocument CreateDocument()
        {
            return new EngineDocument(this.designerContext);
        }

        public IDocument CreateDocumentWithFileName(string fileName, bool copy)
        {
            // The file name is handed to the constructor and then also stored as the document's
            // Path.
            var n = new EngineDocument(this.designerContext, fileName);
            n.Path = fileName;
            return n;
        }

        public IDocument CreateDocumentWithStream(Stream stream, string fileName = null)
        {
            var n = new EngineDocument(this.designerContext, stream);
            // fileName defaults to null, so a document opened from a stream without a name has a
            // null Path.
            n.Path = fileName;
            return n;
        }

        public IServiceProvider ServiceProvider
        {
            get
            {
                return this.designerContext.ServiceProvider;
            }
        }

        public ToolManager ToolManager
        {
            get
            {
                return this.designerContext.ToolManager;
            }
        }

        public IDesignerContext DesignerContext
        {
            get
            {
                return this.designerContext;
            }
        }

        public PresetManager PresetManager
        {
            get
            {
                // The as-cast cannot yield null here, because the constructor always stores a
                // DesignerContext in this field, which is typed only as the interface.
                return (this.designerContext as DesignerContext).PresetManager;
            }
        }

        private IDesignerContext designerContext;

        private ToolContext toolContext;
    }
}
