/*
 * A paint-brush mask filter made of an observable list of strokes, plus a flag that inverts the
 * mask.
 */
using System.Collections.ObjectModel;

namespace Calretec.Engine.Models
{
    public class PaintFilterInfo : AdjustmentsLayerInfo
    {
        private ObservableCollection<StrokeInfo> _strokes;
        private bool _invertMask = false;


        public PaintFilterInfo()
        {
            _strokes = [];
        }

        /// <summary>
        /// Rejects a null start stroke, so a filter built this way begins with exactly one stroke.
        /// </summary>
        public PaintFilterInfo(StrokeInfo startPoint)
        {
            if (startPoint is null)
            {
                throw new ArgumentNullException(nameof(startPoint));
            }
            _strokes = [startPoint];
        }

        public ObservableCollection<StrokeInfo> Strokes => _strokes;

        public bool InvertMask
        {
            get => _invertMask;
            set => SetAndRaisePropertyChanged(ref _invertMask, value);
        }
    }
}
