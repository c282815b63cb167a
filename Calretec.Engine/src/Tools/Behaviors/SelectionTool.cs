using Newtonsoft.Json;
using Editor.DesignSurface;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Models;
using Calretec.Engine.Views;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
}
