/*
 * Fixed four-entry vector: every constructor produces Count 4, and the copy constructor rejects a
 * source of any other length with ArgumentException.
 */
using System;

namespace Calretec.Imaging;

public class dng_vector_4 : dng_vector
{
    public dng_vector_4() : base(4)
    {
    }

    public dng_vector_4(dng_vector v) : base(v)
    {
        if (Count != 4)
        {
            throw new ArgumentException(Localizer.GetString(1699755068));
        }
    }

    public dng_vector_4(double a0, double a1, double a2, double a3) : base(4)
    {
        fData[0] = a0;
        fData[1] = a1;
        fData[2] = a2;
        fData[3] = a3;
    }
}
