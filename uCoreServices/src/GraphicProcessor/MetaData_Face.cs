using System.Runtime.Serialization;

namespace GraphicProcessor
{
    public enum FaceState
    {
        Unrecognized
    }

    public enum FaceType
    {
        Person
    }

    /// <summary>
    /// Where a face rectangle came from. UI faces store the top-left corner in X/Y, the others the
    /// centre.
    /// </summary>
    public enum FaceOrigin
    {
        Unknown,
        UI
    }

    /// <summary>
    /// One face region of a picture, in coordinates normalised to the picture (0..1).
    /// </summary>
    [DataContract]
    public class MetaData_Face
    {
        [DataMember(Order = 1)] public float X;

        [DataMember(Order = 2)] public float Y;

        [DataMember(Order = 3)] public float W;

        [DataMember(Order = 4)] public float H;

        [DataMember(Order = 5)] public FaceOrigin Origin;

        /// <summary>Id of the library's Face object made for this region (0 = none yet).</summary>
        [DataMember(Order = 6)] public int FaceObjectId;

        [DataMember(Order = 7)] public FaceType FaceType;

        [DataMember(Order = 8)] public int iOSFaceId;

        /// <summary>Number of the region in its file.</summary>
        [DataMember(Order = 9)] public int Id;

        /// <summary>Name of the person shown.</summary>
        [DataMember(Order = 10)] public string Name;

        [DataMember(Order = 11)] public int PersonId;

        [DataMember(Order = 12)] public FaceState State;

        public float Width => W;

        public float Height => H;
    }
}
