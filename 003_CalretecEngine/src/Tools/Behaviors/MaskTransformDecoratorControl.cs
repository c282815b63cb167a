using Calretec.Engine.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Engine.Tools.Behaviors
{
}
