using System.Globalization;
using System.Xml.Linq;

namespace Calretec.Imaging.Lensfun
{
    public partial class Camera
    {
        /// <summary>
        /// Reads a lensfun &lt;camera&gt; element: maker, model, mount and crop factor. Names
        /// given in several languages are read from the element without a language attribute.
        /// </summary>
        public Camera(XElement camera)
        {
            Maker = Untranslated(camera, "maker");
            Model = Untranslated(camera, "model");
            Mount = camera.Element("mount")?.Value;
            var cropFactor = camera.Element("cropfactor");
            if (cropFactor != null)
                CropFactor = double.Parse(cropFactor.Value, CultureInfo.InvariantCulture);
        }

        private static string Untranslated(XElement parent, string name)
        {
            XElement element = null;
            foreach (var candidate in parent.Elements(name))
            {
                if (candidate.Attribute("lang") == null)
                    return candidate.Value;
                element ??= candidate;
            }
            return element?.Value;
        }
    }
}
