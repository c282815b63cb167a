// The usings this part's files rely on (ImplicitUsings is off, see README.md).
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Threading.Tasks;
global using System.IO;
global using System.Threading;
// ResourceStrings and ObservableCollectionEx (uCoreServices, namespace uPhoto) are used unqualified in many files.
global using uPhoto;
