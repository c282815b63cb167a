using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Imaging
{
    /// <summary>
    /// A SuperResizedBitmap with the factor fixed at 0.5.
    /// </summary>
    public class DownScaledBitmap : SuperResizedBitmap
    {
        /// <summary>
        /// 다운 스케일 변환을 수행할 BitmapSource의 새 인스턴스를 초기화합니다. 
        /// </summary>
        /// <param name="source">다운 스케일에 포함할 원본 이미지</param>
        public DownScaledBitmap(BitmapSource source)
            : base(source, 0.5)
        {

        }
    }
}
