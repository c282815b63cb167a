namespace Calretec.Imaging.Helpers
{
    /// <summary>
    /// Represents an array of lookup values.
    /// </summary>
    public class Lut
    {
        private byte[] matrix;

        /// <summary>
        /// Constructs as a new instance of the class. Values stored in this class are from 0-255 including borders.
        /// </summary>
        /// <param name="lut"></param>
        public Lut(byte[] lut)
        {
            this.matrix = lut;
        }

        /// <summary>
        /// Gets the value from Lut at column x and row y.
        /// </summary>
        public byte Get(byte x, byte y)
        {
            // Shifting left by 8 multiplies by 256, so each y selects a row of 256 bytes. Example:
            // x=3, y=2 reads index 515.
            return matrix[x + (y << 8)];
        }
    }
}
