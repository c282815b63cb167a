/*
 * A named layer with an active flag, both raising change notifications. Default names come from a
 * counter shared by all instances, so layers get Layer 1, Layer 2 and so on in creation order.
 */
namespace Calretec.Engine.Models
{
    using Calretec.Core.MVVM;

    public class LayerInfo : NotificationObject, ILayerInfo
    {
        public LayerInfo()
        {
            nameIndex++;
            _name = GetDefaultName();
        }

        protected virtual string GetDefaultName() =>
            string.Format("Layer {0}", nameIndex);

        public virtual string Name
        {
            get => _name;
            set => SetAndRaisePropertyChanged(ref _name, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => SetAndRaisePropertyChanged(ref _isActive, value);
        }

        private static int nameIndex;
        private string _name;
        private bool _isActive = true;
    }
}
