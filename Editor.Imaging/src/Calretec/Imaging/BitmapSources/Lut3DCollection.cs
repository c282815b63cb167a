/*
 * A plain list of Lut3D tables with no members of its own.
 */
using System.Collections.Generic;

namespace Calretec.Imaging.BitmapSources;

public class Lut3DCollection : List<Lut3D> {
}
