// Namespaces the files import but take no type from.
namespace ClearXaml.Resources { }
namespace Calretec.Internal { }
namespace Calretec.Core.Shell { }
namespace Calretec.Core.Shell.Interop { }
namespace Calretec.Core.Controls { }
namespace Calretec.Editor.Model.Drawing { }
namespace Calretec.Editor.Model.Imaging { }
namespace Calretec.Controls.Common.Drawing.Imaging { }
