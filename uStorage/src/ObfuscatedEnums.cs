/// <summary>State of a thumbnail entry (ThumbEntry.State).</summary>
internal enum ThumbEntryState
{
    None
}

/// <summary>State flags of the string store.</summary>
[System.Flags]
internal enum i
{
    None = 0,
    Initialized = 1
}
