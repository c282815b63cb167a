using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Engine.Tools.Behaviors;

public partial class NoiseEstimationBehavior
{
    /// <summary>
    /// Estimates the noise in the sample rectangle (StartPoint to EndPoint) of the full-size
    /// source: the standard deviation of the noise by Immerkær's method (the mean absolute
    /// response to a 3 x 3 Laplacian difference kernel) for the luminance (Sigma) and averaged
    /// over the red, green and blue channels (SigmaColor); SNR and SNRColor are the signal to noise
    /// ratios in decibels (mean over sigma). The results go to the denoise settings.
    /// </summary>
    private void EstimateNoise()
    {
        BitmapSource source = ActiveViewModel.RenderingEngine.ImagePyramid.Last();
        Point a = ActiveViewModel.PointToNormalizedPoint(StartPoint);
        Point b = ActiveViewModel.PointToNormalizedPoint(EndPoint);
        int x0 = (int)System.Math.Clamp(System.Math.Min(a.X, b.X) * source.PixelWidth, 0, source.PixelWidth);
        int y0 = (int)System.Math.Clamp(System.Math.Min(a.Y, b.Y) * source.PixelHeight, 0, source.PixelHeight);
        int x1 = (int)System.Math.Clamp(System.Math.Max(a.X, b.X) * source.PixelWidth, 0, source.PixelWidth);
        int y1 = (int)System.Math.Clamp(System.Math.Max(a.Y, b.Y) * source.PixelHeight, 0, source.PixelHeight);
        int width = x1 - x0, height = y1 - y0;
        if (width < 3 || height < 3)
            return;

        var rgb = new FormatConvertedBitmap(source, PixelFormats.Rgb128Float, null, 0);
        var pixels = new float[width * height * 4];
        rgb.CopyPixels(new Int32Rect(x0, y0, width, height), pixels, width * 16, 0);

        float Channel(int x, int y, int c) => c < 3
            ? pixels[(y * width + x) * 4 + c]
            : 0.2126f * pixels[(y * width + x) * 4] + 0.7152f * pixels[(y * width + x) * 4 + 1] + 0.0722f * pixels[(y * width + x) * 4 + 2];

        double Estimate(int c, out double mean)
        {
            double sum = 0, total = 0;
            for (int y = 1; y < height - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    double v = Channel(x - 1, y - 1, c) - 2 * Channel(x, y - 1, c) + Channel(x + 1, y - 1, c)
                             - 2 * Channel(x - 1, y, c) + 4 * Channel(x, y, c) - 2 * Channel(x + 1, y, c)
                             + Channel(x - 1, y + 1, c) - 2 * Channel(x, y + 1, c) + Channel(x + 1, y + 1, c);
                    sum += System.Math.Abs(v);
                    total += Channel(x, y, c);
                }
            }
            int n = (width - 2) * (height - 2);
            mean = total / n;
            return System.Math.Sqrt(System.Math.PI / 2) * sum / (6.0 * n);
        }

        double Snr(double mean, double sigma) => sigma > 0 ? 20 * System.Math.Log10(mean / sigma) : 0;

        double sigma = Estimate(3, out double luminance);
        double sigmaColor = 0, meanColor = 0;
        for (int c = 0; c < 3; c++)
        {
            sigmaColor += Estimate(c, out double m) / 3;
            meanColor += m / 3;
        }

        Sigma = sigma;
        SigmaColor = sigmaColor;
        SNR = Snr(luminance, sigma);
        SNRColor = Snr(meanColor, sigmaColor);
    }
}
