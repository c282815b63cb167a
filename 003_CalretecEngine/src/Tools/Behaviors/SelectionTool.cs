using Editor.DesignSurface.Services;
using Escher;
using Newtonsoft.Json;
using Editor.DesignSurface;
using Editor.DesignSurface.Tools;
using Editor.DesignSurface.Utilities;
using Calretec.Engine.Decorators;
using Calretec.Engine.Models;
using Calretec.Engine.Resources.Commands;
using Calretec.Engine.Resources.Commands.Interpreters;
using Calretec.Engine.Resources.Commands.Panels;
using Calretec.Engine.Services;
using Calretec.Engine.ViewContext.ViewModels;
using Calretec.Engine.Views;
using Calretec.Resources;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
}
