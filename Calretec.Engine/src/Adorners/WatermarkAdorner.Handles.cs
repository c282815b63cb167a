namespace Calretec.Engine.Adorners;

public partial class WatermarkAdorner
{
    // Icons of the selected text box's handles, in path markup; each is fitted into a 16 x 16 box
    // when drawn.

    /// <summary>A circular arrow.</summary>
    private const string PathData_RotateHandle = "M 8,2 A 6,6 0 1 1 2,8 L 0,8 L 3,4 L 6,8 L 4,8 A 4,4 0 1 0 8,4 Z";

    /// <summary>A double-headed arrow (turned 90 degrees when drawn).</summary>
    private const string PathData_ResizeHandle = "M 8,0 L 12,4 L 9,4 L 9,12 L 12,12 L 8,16 L 4,12 L 7,12 L 7,4 L 4,4 Z";

    /// <summary>A cross.</summary>
    private const string PathData_DeleteHandle = "M 2,0 L 8,6 L 14,0 L 16,2 L 10,8 L 16,14 L 14,16 L 8,10 L 2,16 L 0,14 L 6,8 L 0,2 Z";
}
