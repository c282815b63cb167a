/*
 * Flag bits that combine with bitwise OR into one uint and are tested with a mask or HasFlag,
 * followed by a plain list of perceived file categories counted from None at zero.
 */
using System;

namespace BrendanGrant.Helpers.FileAssociation;

[Flags]
public enum EditFlags : uint
{
    None = 0u,
    Exclude = 1u,
    Show = 2u,
    HasExtension = 4u,
    NoEdit = 8u,
    NoRemove = 0x10u,
    NoNewVerb = 0x20u,
    NoEditVerb = 0x40u,
    NoRemoveVerb = 0x80u,
    NoEditDesc = 0x100u,
    NoEditIcon = 0x200u,
    NoEditDflt = 0x400u,
    NoEditVerbCmd = 0x800u,
    NoEditVerbExe = 0x1000u,
    NoDDE = 0x2000u,
    /// <summary>
    /// No member here uses bit 0x4000 or bit 0x80000.
    /// </summary>
    NoEditMIME = 0x8000u,
    OpenIsSafe = 0x10000u,
    AlwaysUnsafe = 0x20000u,
    AlwaysShowExtension = 0x40000u,
    NoRecentDocuments = 0x100000u
}

public enum PerceivedTypes
{
    None,
    Image,
    Text,
    Audio,
    Video,
    Compressed,
    System
}
