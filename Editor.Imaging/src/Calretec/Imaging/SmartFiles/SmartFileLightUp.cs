/*
 * Opens file streams that let other handles keep reading and writing the same file. The
 * Task-returning variants open synchronously and return an already completed task, so their errors
 * throw directly from the call.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Calretec.Imaging.SmartFiles
{
	public static class SmartFileLightUp
	{
		public static Stream OpenRead(string filePath)
		{
			// An empty path is rejected the same way as null, with ArgumentNullException.
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}

			return File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		public static Stream OpenWrite(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}

			// FileMode.Open makes this fail for a missing file, so callers that need the file
			// created use the createFile overload.
			return File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
		}

		public static Stream OpenWrite(string filePath, bool createFile)
		{
			if (createFile)
			{
				EnsureFileExists(filePath);
			}

			return OpenWrite(filePath);
		}

		public static Task<Stream> OpenReadAsync(string filePath)
		{
			Stream streamResult = OpenRead(filePath);

			return Task.FromResult(streamResult);
		}

		public static Task<Stream> OpenWriteAsync(string filePath)
		{
			Stream streamResult = OpenWrite(filePath);

			return Task.FromResult(streamResult);
		}

		public static Task<Stream> OpenWriteAsync(string filePath, bool createFile)
		{
			Stream streamResult = OpenWrite(filePath, createFile);

			return Task.FromResult(streamResult);
		}

		private static void EnsureFileExists(string filePath)
		{
			if (!File.Exists(filePath))
			{
				// File.Create leaves the new empty file open without sharing, so it is disposed
				// here before OpenWrite opens it again.
				File.Create(filePath).Dispose();
			}
		}
	}
}
