/*
 * Contracts for the designer host. A context exposes the service provider, tool manager, snapping
 * engine and active view, and a service creates documents that are empty, built from a file name,
 * or read from a stream.
 */
using System;
using System.IO;
using Editor.DesignSurface.Tools;
using Calretec.DesignSurface.Views;
using Calretec.Documents;

namespace Calretec.DesignSurface
{
    public interface IDesignerContext
    {
        IServiceProvider ServiceProvider { get; }
        ToolManager ToolManager { get; }
        ISnappingEngine SnappingEngine { get; }
        SceneView ActiveView { get; }
        bool HasWatermark { get; set; }
    }

    public interface IDesignerService
    {
        IServiceProvider ServiceProvider { get; }

        IDocument CreateDocument();

        ToolManager ToolManager { get; }

        IDocument CreateDocumentWithFileName(string fileName, bool copy);
        IDocument CreateDocumentWithStream(Stream stream, string fileName);
    }
}
