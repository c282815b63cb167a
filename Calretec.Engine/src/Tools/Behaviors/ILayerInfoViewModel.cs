/*
 * Exposes a layer's active flag and name with change notification, alongside its ILayerInfo model.
 */
using Newtonsoft.Json;
using Calretec.Engine.Models;
using System.ComponentModel;
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
    public interface ILayerInfoViewModel : INotifyPropertyChanged
    {
        bool IsActive { get; set; }

        ILayerInfo Model { get; }

        string Name { get; set; }
    }
}
