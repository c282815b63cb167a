/*
 * Finds color profiles in a color directory, which falls back to OS.ColorDirectory when none is
 * given, and builds paths to a few named profiles. GuessColorContext matches a context against
 * every file by comparing raw profile bytes. GetColorContextes and GetColorProfiles list the files
 * whose path matches Text.Profile, and any file that fails to load is skipped. The sRGB path
 * points into the color directory, while the Adobe RGB and ProPhoto paths point into the entry
 * assembly's folder.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.IO;
using System.Reflection;
using System.Colorimetry;

namespace Calretec.Imaging.ColorProfiles
{
  /// <summary>
  /// カラープロファイルのライブラリ
  /// </summary>
  public class ColorProfileLibrary
  {
    private string _colorDirectory;
    private string _currentDirectory;

    public ColorProfileLibrary(string colorDirectory = null)
    {
      _colorDirectory = string.IsNullOrEmpty(colorDirectory) ? OS.ColorDirectory : colorDirectory;
      // This is the folder of the entry assembly's file, used only for the Adobe RGB and ProPhoto
      // paths below.
      _currentDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
    }

    public string GuessColorContext(ColorContext ctx)
    {
      int i;
      var profile = ctx.GetProfileBytes();
      // Every file is tried here, not only files matching Text.Profile; a file that cannot be
      // loaded as a profile throws and the empty catch moves on to the next one.
      foreach (var path in Directory.GetFiles(_colorDirectory))
      {
        try
        {
          var candidate = new ColorContext(new Uri(path)).GetProfileBytes();
          // Profiles of a different size are ruled out before the byte-by-byte loop; the first
          // file with identical bytes wins.
          if (candidate.Length == profile.Length)
          {
            bool isMatch = true;
            for (i = 0; i < candidate.Length; i++)
            {
              if (candidate[i] != profile[i])
              {
                isMatch = false;
                break;
              }
            }

            if (isMatch)
            {
              return path;
            }
          }
        }
        catch (Exception)
        {
        }
      }
      // null when no file has identical bytes, including when the directory is empty.
      return null;
    }

    public IEnumerable<ColorContext> GetColorContextes()
    {
      var regex = new Regex(Text.Profile);

      var contexts = new List<ColorContext>();
      foreach (var path in Directory.GetFiles(_colorDirectory))
      {
        // The pattern is tested against the full path returned by Directory.GetFiles, not just the
        // file name.
        if (regex.IsMatch(path))
        {
          try
          {
            var context = new ColorContext(new Uri(path));
            contexts.Add(context);
          }
          catch (Exception)
          {
          }
        }
      }

      return contexts;
    }

    public IEnumerable<ICCProfile> GetColorProfiles(DeviceClassEnum deviceClass)
    {
      var regex = new Regex(Text.Profile);

      var profiles = new List<ICCProfile>();
      foreach (var path in Directory.GetFiles(_colorDirectory))
      {
        if (regex.IsMatch(path))
        {
          try
          {
            var profile = new ICCProfile(path);
            // Only profiles in the RGB color space with the requested device class are kept;
            // others load successfully but are dropped.
            if (profile.DeviceClass == deviceClass && profile.ColorSpace == ColorSpaceSignature.rgbData)
            {
              profiles.Add(profile);
            }
          }
          catch (Exception)
          {
          }
        }
      }

      return profiles;
    }

    public string ColorDirectory
    {
      get
      {
        return _colorDirectory;
      }
    }

    public string sRGBProfilePath
    {
      get
      {
        return Path.Combine(_colorDirectory, Text.sRGB_profile);
      }
    }

    public string AdobeRGB1998ProfilePath
    {
      get
      {
        return Path.Combine(_currentDirectory, Text.AdobeRGB1998_profile);
      }
    }

    public string ProPhotoProfilePath
    {
      get
      {
        return Path.Combine(_currentDirectory, Text.ProPhoto_profile);
      }
    }
  }
}
