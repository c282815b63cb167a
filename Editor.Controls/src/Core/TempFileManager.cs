/*
 * Tracks temporary file paths and deletes them on Clear, Dispose or finalization. The create
 * methods build a path, record it and return it, and the App variants place names under
 * AppUtil.TempPath. Delete failures are ignored, and Clear leaves the list intact, so a later
 * Clear retries every path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Calretec.Core;

public class TempFileManager : IDisposable
{
    private List<string> TempFileList = new List<string>();

    public TempFileManager()
    {
    }

    public void AddFileToDelete(string tempFileName)
    {
        TempFileList.Add(tempFileName);
    }

    public void RemoveFileToDelete(string tempFileName)
    {
        TempFileList.Remove(tempFileName);
    }

    public string CreateNewTempFile()
    {
        var tempFileName = System.IO.Path.GetTempFileName();
        TempFileList.Add(tempFileName);
        return tempFileName;
    }

    public string CreateNewAppTempFile()
    {
        // Only a random name is joined to the app temp folder, so unlike GetTempFileName no file
        // is created on disk here.
        var tempFileName = System.IO.Path.Combine(AppUtil.TempPath, System.IO.Path.GetFileName(System.IO.Path.GetRandomFileName()));
        TempFileList.Add(tempFileName);
        return tempFileName;
    }

    public string CreateNewAppTempFileFromExt(string ext)
    {
        var tempFileName = System.IO.Path.Combine(AppUtil.TempPath, System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetRandomFileName())+ext);
        TempFileList.Add(tempFileName);
        return tempFileName;
    }

	public string CreateNewAppTempFileFromFileName(string originalFile, string? _ext = null)
	{
        var ext = _ext ?? System.IO.Path.GetExtension(originalFile);
        string tempFileName;
        var tempPath = AppUtil.TempPath;
        string fnName = System.IO.Path.GetFileNameWithoutExtension(originalFile);
		tempFileName = System.IO.Path.Combine(tempPath, fnName + ext);
        if (!File.Exists(tempFileName))
        {
			TempFileList.Add(tempFileName);
			return tempFileName;
        }
        // If the plain name is taken, tries counters 2 through 99 through a resource format string
        // taking name, counter and extension, then falls back to a random name with the same
        // extension.
        for (int i = 2; i < 100; ++i)
        {
			var name = System.IO.Path.Combine(tempPath, string.Format(ResourceStrings.mb(411632349), fnName, i, ext));
			if (!File.Exists(name))
            {
				TempFileList.Add(name);
				return name;
            }
        }
        return CreateNewAppTempFileFromExt(ext);
	}

	public void AddTempFile(string path)
    {
        TempFileList.Add(path);
    }

    public void Clear()
    {
        foreach (var tempFileName in TempFileList)
        {
            // Missing or locked files are skipped silently so that one failure doesn't stop the
            // remaining deletions.
            try
            {
                File.Delete(tempFileName);
            }
            catch
            {
            }
        }
    }

    public void Dispose()
    {
        Clear();
        GC.SuppressFinalize(this);
    }

    ~TempFileManager()
    {
        Clear();
    }
}
