/*
 * Groups the lenses and cameras that share one maker name. LensfunDatabase.Init creates these
 * objects and fills all three properties, and ToString returns the name for display.
 */
using System.Collections.Generic;

namespace Calretec.Imaging.Lensfun
{
    public class Maker
    {
        private string _name; 

        /// <summary>
        /// Holds the same Lens objects as LensfunDatabase.Lenses, not copies.
        /// </summary>
        private List<Lens> _lenses;

        private List<Camera> _cameras;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public List<Lens> Lenses
        {
            get
            {
                return _lenses;
            }
            set
            {
                _lenses = value;
            }
        }

        public List<Camera> Cameras
        {
            get
            {
                return _cameras;
            }
            set
            {
                _cameras = value;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
