using Escher;
using Calretec.Engine.ViewModels;
using Calretec.Texts;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Engine.Tools.Behaviors
{
}
