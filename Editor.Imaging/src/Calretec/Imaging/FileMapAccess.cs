/*
 * FileMapAllAccess (0x1F) includes the Copy, Write and Read bits but not Execute.
 */
using System;

namespace Calretec.Imaging;

[Flags]
public enum FileMapAccess : uint
{
    FileMapCopy = 1u,
    FileMapWrite = 2u,
    FileMapRead = 4u,
    FileMapAllAccess = 0x1Fu,
    FileMapExecute = 0x20u
}
