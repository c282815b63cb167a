namespace uStorage.Data;

/// <summary>
/// Unknown, at 0, stands for version 1 records that carry only Str_GPSPosition.
/// </summary>
public enum GeoDataSource // It is version 1 == 0 pictures + aizctures-web site only
{
    Unknown, // Version 1, With only Str_GPSPosition !

    Api,

#pragma warning disable CS0618 // Type or member is obsolete
    [Obsolete("File format no longer supported")]
#pragma warning restore CS0618 // Type or member is obsolete
    File
}
