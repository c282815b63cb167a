using Escher;
using Calretec.Engine.ViewModels;
using Calretec.Resources;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
}
