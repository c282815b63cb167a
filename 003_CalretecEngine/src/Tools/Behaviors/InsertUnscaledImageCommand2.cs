using Calretec.Engine.Models;
using Calretec.Engine.ViewModels;
using Calretec.Engine.Views;

namespace Calretec.Engine.Tools.Behaviors

{
}
