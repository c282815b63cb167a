using System;
using System.Collections.Generic;
using System.IO;
using Calretec.Boost;

namespace Engine.Models
{
    /// <summary>
    /// The switches of the editor's command line, as the main window reads them at start. Parse
    /// consumes the switches it knows from the list, so what is left first is the image to open.
    /// </summary>
    public class EditorCommandLine
    {
        /// <summary>"-runloader": run the loader when the editor exits.</summary>
        public bool RunLoaderOnExit { get; set; }

        /// <summary>Display name of the program that handed the image over, or null.</summary>
        public string ExternalEditorName { get; set; }

        /// <summary>Program to return to after editing; read only when <see cref="HasExitAndReturnTo"/>.</summary>
        public string ExitAndReturnTo { get; private set; }

        public bool HasExitAndReturnTo { get; private set; }

        /// <summary>"-dirty": the opened image is a throwaway copy marked as changed.</summary>
        public bool DirtyAfterOpen { get; set; }

        public void SetExitAndReturnTo(string path)
        {
            ExitAndReturnTo = path;
            HasExitAndReturnTo = true;
        }

        /// <summary>
        /// Consumes the switches it knows from args by removing them from the list. A switch that
        /// is not removed here would be taken as a file name by the caller.
        /// </summary>
        public static EditorCommandLine Parse(IList<string> args)
        {
            var commandLine = new EditorCommandLine();

            // Loader!
            
            const String runLoaderOnExitArgument = "-runloader";

            // List.Remove drops only the first occurrence. A repeated switch stays in the list and
            // could end up as the file to open.
            if (args.Contains(runLoaderOnExitArgument))
            {
                args.Remove(runLoaderOnExitArgument);

                commandLine.RunLoaderOnExit = true;
            }

            const String editAndReturnArgument = "-editandreturn";
            const String editAndReturnArgumentPhotoEditor = "-editpe";
            const String editAndReturnArgumentPhotoClip = "-editpc";
            const String editAndReturnArgumentPhotoEraser = "-editpr";
            const String editAndReturnArgumentPhotoFocus = "-editpf";
            const String editAndReturnArgumentPhotoPrint = "-editpp";
            const String editAndReturnArgumentPhotoMaximizer = "-editpm";

            // The long form expects the path of the calling executable as the next argument. The
            // short -editXX switches are only honoured when this long form is absent.
            if (args.Contains(editAndReturnArgument))
            {
                Int32 index = args.IndexOf(editAndReturnArgument);

                // A trailing -editandreturn with nothing after it is still removed. No return
                // target is set in that case.
                if (args.Count > index + 1)
                {
                    String exitAndReturnTo = args[index + 1];

                    // Builds a display name from the executable path. For example,
                    // "…\PhotoEditor.vshost.exe" gives "PhotoEditor.vshost", then "Photo
                    // Editor.vshost", then "Photo Editor". The name is set even when the file does
                    // not exist.
                    commandLine.ExternalEditorName = Path.GetFileNameWithoutExtension(exitAndReturnTo)
                            .Replace("PhotoEditor", "Photo Editor")
                            .Replace(".exe", String.Empty)
                            .Replace(".vshost", String.Empty);

                    // The return target is only recorded for an existing file. Without it, the
                    // image is not opened in external-edit mode further down.
                    if (File.Exists(exitAndReturnTo)) commandLine.SetExitAndReturnTo(exitAndReturnTo);

                    // The path after the switch is removed before the switch itself. Removing
                    // index first would shift the path down to index and leave RemoveAt(index + 1)
                    // pointing past it.
                    args.RemoveAt(index + 1);
                }

                args.RemoveAt(index);
                // Any short switches passed along with the long form are discarded. Otherwise one
                // of them could be taken as the file name.
                args.Remove(editAndReturnArgumentPhotoPrint);
                args.Remove(editAndReturnArgumentPhotoEditor);
                args.Remove(editAndReturnArgumentPhotoFocus);
                args.Remove(editAndReturnArgumentPhotoEraser);
                args.Remove(editAndReturnArgumentPhotoMaximizer);
                args.Remove(editAndReturnArgumentPhotoClip);
            }
            else
            {
                // The short switches are checked one after another and each overwrites the name
                // and target. If several are given, the last block that matches wins, so Photo
                // Maximizer beats Print Editor, and so on.
                if (args.Contains(editAndReturnArgumentPhotoEditor))
                {
                    args.Remove(editAndReturnArgumentPhotoEditor);

                    commandLine.ExternalEditorName = "Photo Editor";
                    commandLine.SetExitAndReturnTo(AppEnvironment.PhotoEditorPath);
                }

                if (args.Contains(editAndReturnArgumentPhotoClip))
                {
                    args.Remove(editAndReturnArgumentPhotoClip);

                    commandLine.ExternalEditorName = "Photo Clips";
                    commandLine.SetExitAndReturnTo(AppEnvironment.PhotoClipPath);
                }

                if (args.Contains(editAndReturnArgumentPhotoEraser))
                {
                    args.Remove(editAndReturnArgumentPhotoEraser);

                    commandLine.ExternalEditorName = "Photo Eraser";
                    commandLine.SetExitAndReturnTo(AppEnvironment.PhotoEraserPath);
                }

                if (args.Contains(editAndReturnArgumentPhotoFocus))
                {
                    args.Remove(editAndReturnArgumentPhotoFocus);

                    commandLine.ExternalEditorName = "Photo Focus";
                    commandLine.SetExitAndReturnTo(AppEnvironment.PhotoFocusPath);
                }

                if (args.Contains(editAndReturnArgumentPhotoPrint))
                {
                    args.Remove(editAndReturnArgumentPhotoPrint);

                    commandLine.ExternalEditorName = "Print Editor";
                    commandLine.SetExitAndReturnTo(AppEnvironment.PhotoPrintPath);
                }

                if (args.Contains(editAndReturnArgumentPhotoMaximizer))
                {
                    args.Remove(editAndReturnArgumentPhotoMaximizer);

                    commandLine.ExternalEditorName = "Photo Maximizer";
                    commandLine.SetExitAndReturnTo(AppEnvironment.PhotoMaximizerPath);
                }
            }
            
            // Load document!

            const String dirtyAfterOpenArgument = "-dirty";

            // "-dirty" marks the opened image as changed. It also hands the file to the temp-file
            // manager for deletion, so only pass it for a throwaway copy.
            if (args.Contains(dirtyAfterOpenArgument))
            {
                args.Remove(dirtyAfterOpenArgument);

                commandLine.DirtyAfterOpen = true;
            }

            return commandLine;
        }
    }
}
