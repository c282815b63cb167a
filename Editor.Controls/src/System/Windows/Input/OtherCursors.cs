/*
 * Supplies custom cursors loaded from cursor files embedded in the assembly. It also maps a
 * direction or angle to one of sixteen rotation cursors, or to a standard resize cursor. Every
 * named property and both rotation helpers go through GetCursor, which builds each cursor once and
 * keeps it in a static cache, so repeated reads return the same Cursor instance.
 */
namespace System.Windows.Input
{
    using System.Linq;
    using System.Windows.Media;
    using System.Collections.Generic;

    public class OtherCursors
    {


        /// <summary>
        /// Keyed by short cursor name; this class adds entries but never removes them.
        /// </summary>
        static Dictionary<string, Cursor> cache = new Dictionary<string, Cursor>();

        public static Cursor CreateText
        {
            get { return GetCursor("create-text"); }
        }


        public static Cursor Pen
        {
            get { return GetCursor("pen"); }
        }

        public static Cursor PenNew
        {
            get { return GetCursor("pen-new"); }
        }

        public static Cursor PenPlus
        {
            get { return GetCursor("pen-plus"); }
        }

        public static Cursor PenLink
        {
            get { return GetCursor("pen-link"); }
        }

        public static Cursor PenTrace
        {
            get { return GetCursor("pen-trace"); }
        }

        public static Cursor PenArrow
        {
            get { return GetCursor("pen-arrow"); }
        }

        public static Cursor PenDelete
        {
            get { return GetCursor("pen-delete"); }
        }

        public static Cursor PenClose
        {
            get { return GetCursor("pen-close"); }
        }

        public static Cursor Grab { get { return GetCursor("grab"); } }
        public static Cursor Grabbing { get { return GetCursor("grabbing"); } }

        public static Cursor Level { get { return GetCursor("level"); } }
        public static Cursor LevelInvert { get { return GetCursor("level-invert"); } }
        public static Cursor Rotation { get { return GetCursor("rotation"); } }

        /// <summary>
        /// Splits the circle into numRegions equal sectors and picks the sector direction with the
        /// largest positive dot product against a, which is the sector nearest in angle. If no dot
        /// product is above zero, as with a zero vector, index stays -1. Because the comparison is
        /// strict, a tie keeps the lower index.
        /// </summary>
        static Vector DetermineRotationDirection(Vector a, int numRegions, out int index)
        {
            var max = 0.0;
            var result = a;
            index = -1;
            for (var i = 0; i < numRegions; i++)
            {
                // With 16 regions the step is 22.5 degrees; for example, i = 4 gives angle π/2 and
                // test (0, 1).
                var angle = 2 * Math.PI * i / numRegions;
                var test = new Vector(Math.Cos(angle), Math.Sin(angle));
                // In WPF, multiplying two Vectors gives their dot product as a double.
                var v = a * test;
                if (v > max)
                {
                    max = v;
                    result = test * v;
                    index = i;
                }
            }

            return result;
        }

        /// <summary>
        /// Matrix.Rotate takes degrees. Rotating (1, 0) by 90 gives about (0, 1), which falls in
        /// region 4 and loads rotate-5.
        /// </summary>
        public static Cursor GetRotation(double angle)
        {
            var mat = Matrix.Identity;
            mat.Rotate(angle);
            return GetRotation(mat.Transform(new Vector(1,0)));
        }

        public static Cursor GetRotation(Vector direction)
        {
            int rotationDirection;
            DetermineRotationDirection(direction, 16, out rotationDirection);

            // Regions 0 to 15 map to the names rotate-1 through rotate-16. A direction with no
            // positive match returns null instead of a cursor.
            return (rotationDirection == -1) 
                ? null 
                : GetCursor($"rotate-{rotationDirection+1}");
        }

        /// <summary>
        /// First folds the angle into [0, 360): -90 becomes 270 through the modulo, and the loop
        /// fixes angles below -360, which stay negative after %. Each 45-degree band centred on a
        /// multiple of 45 then maps to a resize cursor, and opposite bands share one; for example,
        /// 45 gives SizeNESW and 270 gives SizeWE.
        /// </summary>
        public static Cursor GetSize(double angle)
        {
            angle = (angle + 360) % 360;

            while (angle < 0)
            {
                angle += 360;
            }

            if (angle >= -22.5 && angle < 22.5)
                return (Cursors.SizeNS);

            if (angle >= 22.5 && angle < 67.5)
                return (Cursors.SizeNESW);

            if (angle >= 67.5 && angle < 112.5)
                return (Cursors.SizeWE);

            if (angle >= 112.5 && angle < 157.5)
                return (Cursors.SizeNWSE);

            if (angle >= 157.5 && angle < 202.5)
                return (Cursors.SizeNS);

            if (angle >= 202.5 && angle < 247.5)
                return (Cursors.SizeNESW);

            if (angle >= 247.5 && angle < 292.5)
                return (Cursors.SizeWE);

            if (angle >= 292.5 && angle < 337.5)
                return (Cursors.SizeNWSE);

            // Reached for angles from 337.5 up to 360, which wrap round to the vertical band.
            return Cursors.SizeNS;
        }

        public static Cursor GetSize(Vector direction)
        {
            // AngleBetween measures signed degrees from straight up (0, -1). Direction (1, 0)
            // gives 90, which yields SizeWE.
            var angle = Vector.AngleBetween(new Vector(0, -1), direction);
            return GetSize(angle);
        }

        /// <summary>
        /// Returns the cached cursor if there is one. Otherwise it finds the first manifest
        /// resource whose name contains Resources.Cursors.{name}.cur, builds the cursor from that
        /// stream, disposes the stream and caches the result. The .cur suffix stops "pen" from
        /// matching "pen-new". If no resource matches, First throws InvalidOperationException and
        /// nothing is cached.
        /// </summary>
        internal static Cursor GetCursor(string name)
        {
            Cursor result;
            if (cache.TryGetValue(name, out result)) return result;

            var assembly = typeof(OtherCursors).Assembly;
            var resName = assembly.GetManifestResourceNames().First(_ => _.Contains($"Resources.Cursors.{name}.cur"));
            using (var stream = assembly.GetManifestResourceStream(resName))
            {
                result = new Cursor(stream);
            }
            cache.Add(name, result);
            return result;
        }
    }
}
