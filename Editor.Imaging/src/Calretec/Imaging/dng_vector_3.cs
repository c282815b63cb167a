/*
 * Fixed three-entry vector: every constructor produces Count 3, and the copy constructor rejects a
 * source of any other length with ArgumentException.
 */
using System;

namespace Calretec.Imaging;

public class dng_vector_3 : dng_vector
{
    public dng_vector_3() : base(3)
    {
    }

    public dng_vector_3(dng_vector v) : base(v)
    {
        if (Count != 3)
        {
            throw new ArgumentException(Localizer.GetString(1699755015));
        }
    }

    public dng_vector_3(double a0, double a1, double a2) : base(3)
    {
        fData[0] = a0;
        fData[1] = a1;
        fData[2] = a2;
    }
}
