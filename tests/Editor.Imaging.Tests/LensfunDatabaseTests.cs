/*
 * Writes a small lensfun XML database with one camera and one lens into a temporary folder and
 * loads it through the static LensfunDatabase.Init. It then checks the parsed camera, the lens
 * calibration and the maker list. The folder is removed in a finally block even when an assertion
 * fails.
 */
using System.IO;
using System.Linq;
using Calretec.Imaging.Lensfun;
using Xunit;

namespace Editor.Imaging.Tests;

public class LensfunDatabaseTests
{
    [Fact]
    public void InitReadsCamerasLensesAndMakers()
    {
        string dir = Path.Combine(Path.GetTempPath(), "lensfun-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "test.xml"), @"<lensdatabase>
  <camera>
    <maker>Acme</maker>
    <maker lang=""de"">Akme</maker>
    <model>Shooter 1</model>
    <mount>AcmeMount</mount>
    <cropfactor>1.5</cropfactor>
  </camera>
  <lens>
    <maker>Acme</maker>
    <model>Acme 35mm f/2</model>
    <mount>AcmeMount</mount>
    <cropfactor>1.5</cropfactor>
    <calibration>
      <distortion model=""poly3"" focal=""35"" k1=""-0.01""/>
    </calibration>
  </lens>
</lensdatabase>");
        try
        {
            // Init takes a folder, not a file, and the results are read back from static
            // collections.
            LensfunDatabase.Init(dir);

            Camera camera = LensfunDatabase.Cameras.Single(c => c.Model == "Shooter 1");
            // The camera has a plain maker and a lang="de" variant, and Maker is expected to give
            // the plain "Acme".
            Assert.Equal("Acme", camera.Maker);
            Assert.Equal("AcmeMount", camera.Mount);
            Assert.Equal(1.5, camera.CropFactor, 6);

            Lens lens = LensfunDatabase.Lenses.Single(l => l.Model == "Acme 35mm f/2");
            Assert.Equal(DistortionModel.Poly3, lens.DistortionCalibrations.Single().Model);
            Assert.Contains(LensfunDatabase.Makers, m => m.Name == "Acme");
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
