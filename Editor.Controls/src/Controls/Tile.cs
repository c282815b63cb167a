namespace Calretec.Controls
{
    /// <summary>
    /// Tile 类型
    /// </summary>
    public class Tile
    {
        /// <summary>
        /// _level 字段
        /// </summary>
        private int level;
        /// <summary>
        /// _row 字段
        /// </summary>
        private int row;
        /// <summary>
        /// _column 字段
        /// </summary>
        private int column;
        /// <summary>
        /// Arguments are level, column, row, but ToString prints level, row, column: Tile(2, 5, 7)
        /// prints "2x7x5".
        /// </summary>
        public Tile(int level, int column, int row)
        {
            this.Level = level;
            this.Row = row;
            this.Column = column;
        }

        /// <summary>
        /// Level 属性
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }

            set
            {
                level = value;
            }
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
        /// Parts are joined by a lowercase x with no padding; level 0, row 3, column 12 gives
        /// "0x3x12".
        /// </summary>
        public override string ToString()
        {
            return this.Level.ToString() + "x" + this.Row.ToString() + "x" + this.Column.ToString();
        }
    }
}
