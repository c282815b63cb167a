/*
 * Holds the state one editing session shares: the service provider, the view service taken from
 * it, one ToolManager, the preset manager and a watermark flag. The constructor builds all of
 * these once and also loads the lensfun lens database, so creating it reads folders under the app
 * directory. The properties only hand out these objects. HasWatermark is the one value that
 * changes, and it notifies listeners through PropertyChanged.
 */
using Editor.DesignSurface.Tools;
using Calretec.Core;
using Calretec.Engine.Models;
using Calretec.DesignSurface;
using Calretec.Documents;
using Calretec.Imaging.Lensfun;
using System;
using System.ComponentModel;
using System.IO;

namespace Calretec.Engine
{
    public class DesignerContext : IDesignerContext, INotifyPropertyChanged
    {
        public DesignerContext(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            // The view service has to be resolved here, before the ToolManager below, which is
            // built around it; ActiveView also reads it later.
            this.viewService = (IViewService)this.serviceProvider.GetService(typeof(IViewService));

            toolManager = new ToolManager(this.viewService);

            // Presets are read from the Previews folder when it exists, and from the Presets
            // folder in the app directory otherwise.
            string dirPath = Path.Combine(AppUtil.AppDirectory, "Previews");
            if (!Directory.Exists(dirPath))
            {
                dirPath = Path.Combine(AppUtil.AppDirectory, "Presets");
            }
            this.presetManager = new PresetManager(dirPath,  AppUtil.RenderPresetDirectory, true);

            // The lens profiles (lensfun XML files) the lens corrections list by maker and model.
            LensfunDatabase.Init(Path.Combine(AppUtil.AppDirectory, EngineContants.AssetsFolder, EngineContants.LensfunFolder));
        }

        public IServiceProvider ServiceProvider
        {
            get
            {
                return this.serviceProvider;
            }
        }

        public ToolManager ToolManager
        {
            get
            {
                return toolManager;
            }
        }


        public Calretec.DesignSurface.Views.SceneView ActiveView
        {
            get
            {
                // The as-cast yields null when no view is active or the active view is not a
                // SceneView, so callers must check the result.
                return viewService.ActiveView as Calretec.DesignSurface.Views.SceneView;
            }
        }



        public Calretec.Engine.Models.PresetManager PresetManager
        {
            get
            {
                return this.presetManager;
            }
        }

        public Editor.DesignSurface.Tools.ISnappingEngine SnappingEngine
        {
            get
            {
                // Always null, so tools get no snapping engine from this context.
                return null;
            }
        }

        public bool HasWatermark
        {
            get
            {
                return this.hasWatermark;
            }

            set
            {
                // Assigning the current value returns here, so setting true twice raises one
                // HasWatermark notification, not two.
                if (this.hasWatermark == value) return;
                this.hasWatermark = value;
                this.RaisePropertyChanged("HasWatermark");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate if a listener unsubscribes in between.
            var eh = this.PropertyChanged;
            if (eh != null)
            {
                eh(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        private IServiceProvider serviceProvider;

        private ToolManager toolManager;

        private IViewService viewService;

        private Calretec.Engine.Models.PresetManager presetManager;

        private bool hasWatermark;
    }
}
