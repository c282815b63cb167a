using Calretec.Engine.ViewModels;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
}
