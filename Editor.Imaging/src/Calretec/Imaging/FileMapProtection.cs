/*
 * Page protection and section attribute bits for file mappings, combined with OR.
 */
using System;

namespace Calretec.Imaging;

[Flags]
public enum FileMapProtection : uint
{
    PageReadOnly = 2u,
    PageReadWrite = 4u,
    PageWriteCopy = 8u,
    PageExecuteRead = 0x20u,
    PageExecuteReadWrite = 0x40u,
    PageExecuteWriteCopy = 0x80u,
    SectionCommit = 0x8000000u,
    SectionImage = 0x1000000u,
    /// <summary>
    /// Equals SectionImage OR SectionNoCache, so HasFlag for either one is true on this value.
    /// </summary>
    SectionImageNoExecute = 0x11000000u,
    SectionLargePages = 0x80000000u,
    SectionNoCache = 0x10000000u,
    SectionReserve = 0x4000000u,
    SectionWriteCombine = 0x40000000u
}
