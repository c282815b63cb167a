using Calretec.Engine.Models;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
}
