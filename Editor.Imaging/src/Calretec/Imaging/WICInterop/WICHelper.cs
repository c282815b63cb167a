/*
 * Lazily lists the installed WIC components of the given types, disabled ones included, by asking
 * a new imaging factory's enumerator for one component at a time.
 */
using System.Runtime.InteropServices;


namespace Calretec.Imaging.WICInterop;

public static partial class WicHelper
{
    public static IEnumerable<IWICComponentInfo> GetComponents(WICComponentType componentTypes) {
        var factory = (IWICImagingFactory)new WICImagingFactory();
        object[] components = [null];
        var enumerator = factory.CreateComponentEnumerator(componentTypes,
            WICComponentEnumerateOptions.WICComponentEnumerateDisabled
            | WICComponentEnumerateOptions.WICComponentEnumerateRefresh);

        int hr;
        do {
            uint fetched = 0;
            // A failing HRESULT throws. Any other success code than S_OK, such as S_FALSE when
            // nothing more comes back, ends the loop after the check below.
            hr = enumerator.Next(1, components, ref fetched);
            Marshal.ThrowExceptionForHR(hr);
            if (fetched == 1) yield return (IWICComponentInfo)components[0];
        } while (hr == 0);
    }
}
