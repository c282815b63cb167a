namespace Calretec.Controls
{
    /// <summary>
    /// Tile2 类型
    /// </summary>
    public struct Tile2
    {
        /// <summary>
        /// _row 字段
        /// </summary>
        private int row;
        /// <summary>
        /// _column 字段
        /// </summary>

        private int column;
        /// <summary>
        /// Arguments are column, then row; chaining this() zeroes all fields before the property
        /// setters run.
        /// </summary>
        public Tile2(int column, int row): this()
        {
            this.Row = row;
            this.Column = column;
        }

        /// <summary>
        /// Row 属性
        /// </summary>
        public int Row
        {
            get
            {
                return row;
            }

            set
            {
                row = value;
            }
        }

        /// <summary>
        /// Column 属性
        /// </summary>
        public int Column
        {
            get
            {
                return column;
            }

            set
            {
                column = value;
            }
        }

        /// <summary>
        /// Row is printed first, so Tile2(3, 4) gives "4x3".
        /// </summary>
        public override string ToString()
        {
            return this.Row.ToString() + "x" + this.Column.ToString();
        }
    }
}
