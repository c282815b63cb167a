/*
 * Gives a visibility from whether the bound value is a sequence with at least one element. Null
 * and non-sequence values count as empty, while a non-empty string counts as a sequence. The
 * result comes from ConverterHelper.GetConditionalVisibility with the parameter.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class NonEmptyListToVisibilityConverter : ValueConverterBase
{
    public NonEmptyListToVisibilityConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        var enumerable = value as IEnumerable;
        var hasValue = false;
        if (enumerable == null)
        {
            return ConverterHelper.GetConditionalVisibility(hasValue, parameter, false);
        }

        var enumerator = enumerable.GetEnumerator();
        try
        {
            // Only one MoveNext call is needed, so a long or lazy sequence is never walked
            // further. The enumerator is disposed when it supports that.
            if (enumerator.MoveNext())
            {
                _ = enumerator.Current;
                hasValue = true;
            }
        }
        finally { (enumerator as IDisposable)?.Dispose(); }

        return ConverterHelper.GetConditionalVisibility(hasValue, parameter, false);
    }
}
