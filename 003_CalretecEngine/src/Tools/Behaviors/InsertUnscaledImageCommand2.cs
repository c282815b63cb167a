using Escher;
using Calretec.Engine.Decorators;
using Calretec.Engine.Edit.Commands;
using Calretec.Engine.Models;
using Calretec.Engine.Resources.Commands;
using Calretec.Engine.ViewModels;
using Calretec.Engine.Views;
using Calretec.Texts;

namespace Calretec.Engine.Tools.Behaviors

{
}
