using Calretec.DesignSurface.Models;

using Calretec.Engine.ViewModels;
using Calretec.Engine.Tools;
using Calretec.Engine.Properties;
using Calretec.Engine.Views;

namespace Calretec.Engine.Commands;

/// <summary>
/// Base class for engine commands. Its helpers use the null-forgiving operator, so they throw when
/// the view model is not an EngineViewModel.
/// </summary>
public class EngineBaseCommand : SceneCommand
{
    public EngineBaseCommand(EngineViewModel vm) : base(vm)
    {
    }

    protected new EngineViewModel? ViewModel => base.ViewModel as EngineViewModel;

    protected EngineView View { get => (this.ViewModel!.DefaultView as EngineView)!; }

    protected bool IsInCropTool => this.ViewModel!.DesignerContext.ToolManager.ActiveTool is CropTool;

    protected bool IsInPhotoMontageTool => this.ViewModel!.DesignerContext.ToolManager.ActiveTool is PhotoMontageTool;

    /// <summary>
    /// The undo label strips "Command" from the type name and looks up that command's text, e.g.
    /// FlipXCommand looks up Command.FlipX.Text, falling back to "FlipX".
    /// </summary>
    /// <summary>
    /// The command class for a routed command name: the class is named after the routed command
    /// with "Command" appended, e.g. "ZoomIn" gives Calretec.Engine.Commands.ZoomInCommand; null
    /// when there is no such class.
    /// </summary>
    public static Type GetCommandType(string commandName) =>
        Type.GetType(typeof(EngineBaseCommand).FullName!.Replace(nameof(EngineBaseCommand), commandName + "Command"));

    protected string UndoString => StringTable.ResourceManager.GetString($"Command.{ this.GetType().Name.Replace("Command", string.Empty)}.Text")
        ?? this.GetType().Name.Replace("Command", string.Empty);
}
