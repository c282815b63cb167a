// Plain-named message strings the code throws with (English text from the key names).

namespace Calretec.Imaging.Memory
{
    internal static class DebugMessages
    {
        public const string ArgumentOutOfRange = "The value is out of range.";
        public const string BufferSize = "bufferSize";
        public const string BufferStride = "stride";
        public const string BufferTooSmall = "The buffer is too small: at least {0} bytes are needed.";
        public const string InputBufferSize = "inputBufferSize";
        public const string OutputBufferSise = "outputBufferSize";
    }
}

namespace Calretec.Imaging
{
    internal static class ErrorMessages
    {
        public const string MustBePositive = "The value must be positive.";
        public const string OnlyUpToAreAllowed = "Only values up to {0} are allowed.";
    }

    internal static class Language
    {
        public const string InvalidOperationExceptionIndexed8 = "The operation is not supported for Indexed8 bitmaps.";
    }
}

namespace Calretec.Imaging.BitmapSources
{
    internal static class Errors
    {
        public const string SourceRectOutOfBounds = "The source rectangle lies outside the bitmap.";
    }
}

namespace System.Windows.Media.Imaging
{
    internal static class AppSet
    {
        public const string i_Label__greaterThanZero = "The value must be greater than zero.";
        public const string i_FormatLabel__be_lessThanOrEqualTo = "The value must be less than or equal to {0}.";
    }
}
