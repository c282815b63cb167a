/*
 * Compares a bound integer with an integer parameter, using the operation chosen by CompareMode.
 * It returns Visible when the comparison holds and Collapsed otherwise. Both sides accept int,
 * uint and their nullable forms, and the parameter may also be a string. Any other type, including
 * null, counts as 0. The default mode is NotEqual, so with no parameter the element is visible for
 * any nonzero value.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class IntToVisibilityConverter : ValueConverterBase
{
    private CompareMode compareMode;

    public IntToVisibilityConverter()
    {
        this.CompareMode = CompareMode.NotEqual;
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        int i2;
        var visible = false;
        var i = 0;
        if (value is int)
        {
            i = (int)value;
        }
        else if (value is int?)
        {
            i = ((int?)value).Value;
        }
        else if (value is uint)
        {
            i = (int)(uint)value;
        }
        else if (value is uint?)
        {
            i = (int)((uint?)value).Value;
        }
        
        i2 = 0;
        if (parameter is int)
        {
            i2 = (int)parameter;
        }
        else if (parameter is int?)
        {
            i2 = ((int?)parameter).Value;
        }
        else if (parameter is uint)
        {
            i2 = (int)(uint)parameter;
        }
        else if (parameter is uint?)
        {
            i2 = (int)((uint?)parameter).Value;
        }
        else if (parameter is string)
        {
            // A string parameter goes through int.Parse with the current culture, so text that is
            // not a number throws.
            i2 = int.Parse((string)parameter);
        }

        switch (this.CompareMode)
        {
            case CompareMode.Equal:
                visible = i == i2;
                break;

            case CompareMode.NotEqual:
                visible = i != i2;
                break;

            case CompareMode.Greater:
                visible = i > i2;
                break;

            case CompareMode.GreaterOrEqual:
                visible = i >= i2;
                break;

            case CompareMode.Less:
                visible = i < i2;
                break;

            case CompareMode.LessOrEqual:
                visible = i <= i2;
                break;

            // AndEqual needs every parameter bit in the value: value 6 with parameter 4 gives 4,
            // which equals 4, so the element is visible. AndNotZero needs only one shared bit:
            // value 6 with parameter 9 gives 0, so it is collapsed.
            case CompareMode.AndEqual:
                visible = (i & i2) == i2;
                break;

            case CompareMode.AndNotZero:
                visible = (i & i2) != 0;
                break;
        }
        return visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public CompareMode CompareMode
    {
        get
        {
            return this.compareMode;
        }
        set
        {
            this.compareMode = value;
        }
    }
}
