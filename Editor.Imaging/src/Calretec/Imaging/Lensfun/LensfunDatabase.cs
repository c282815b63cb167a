/*
 * Loads lens and camera records from every XML file in a directory into static lists shared by the
 * whole process, then groups them by maker name. Init must run before the lists hold anything, and
 * when the directory is missing the lists keep what they had. Each file is loaded once, and lenses
 * and cameras are extracted from it in separate guarded steps. The makers list is rebuilt from the
 * lenses at the end.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Calretec.Imaging.Lensfun
{ 
    /// <summary>
    /// Process-wide lens store. Init replaces the lists with what the directory holds.
    /// </summary>
    public class LensfunDatabase
    { 
        /// <summary>
        /// Init clears and refills these same list objects, so references taken earlier from the
        /// properties see the new contents.
        /// </summary>
        private static List<Lens> _Lenses = new List<Lens>();
        private static List<Camera> _Cameras = new List<Camera>();
        private static List<Maker> _Makers = new List<Maker>();

        public LensfunDatabase()
        {

        }

        public static List<Lens> Lenses
        {
            get
            {
                return _Lenses; 
            }
        }

        public static List<Camera> Cameras
        {
            get
            {
                return _Cameras;
            }
        }

        public static List<Maker> Makers
        {
            get
            {
                return _Makers;
            }
        }

        public static void Init(string lensfunDirectory)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            if (Directory.Exists(lensfunDirectory))
            {
                _Lenses.Clear();
                _Cameras.Clear();
                _Makers.Clear();
                foreach (var xmlFile in Directory.GetFiles(lensfunDirectory, "*.xml"))
                {
                    XDocument doc;
                    // Load sits outside the try blocks, so an unreadable file ends Init with only
                    // the earlier files loaded.
                    doc = XDocument.Load(xmlFile);
                    try
                    {
                        // ToList runs inside the try, so one bad lens element drops every lens of
                        // that file but not its cameras.
                        var lenses = doc.Descendants("lens").Select(x => new Lens(x)).ToList();
                        _Lenses.AddRange(lenses);
                    }
                    catch (System.Exception e)
                    {
                    }
                    try
                    {
                        // AddRange enumerates the lazy Select inside the try, so Camera
                        // constructor failures are caught here too.
                        var cameras = doc.Descendants("camera").Select(x => new Camera(x));
                        _Cameras.AddRange(cameras);
                    }
                    catch (System.Exception e)
                    {
                    }
                } 

                // Creates one Maker per distinct lens maker string and matches cameras to it by
                // exact string equality; a camera maker with no lens gets no entry.
                foreach (var maker in _Lenses.Select(l=> l.Maker).Distinct().ToList())
                {
                    _Makers.Add(new Maker()
                    {
                        Name = maker,
                        Lenses = _Lenses.Where(l => l.Maker == maker).ToList(),
                        Cameras = _Cameras.Where(l => l.Maker == maker).ToList()
                    });
                }
            } 

            sw.Stop();
        }
    }
}
