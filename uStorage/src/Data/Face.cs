/*
 * Stores one detected face as a protobuf-net record. The record holds its rectangle X, Y, W and H,
 * its state, type, emotion and landmark points, and links to a file and a person. It is also
 * exposed as a thumbnail object whose image lives in the faces thumbnail folder, named by ObjID.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using GraphicProcessor;
using ProtoBuf;
using uCoreServices;
using uCoreServices.Interfaces;
using uStorage.Data;
using uStorage.Data.Albums;
using Encoding = System.Text.Encoding;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed partial class Face : DbBase, IThumbObject
    {
        /// <summary>
        /// Backing fields are serialized through their properties' tags. Properties and public
        /// fields share tags 1 to 14, which must stay unique and unchanged so stored records keep
        /// loading.
        /// </summary>
        private FaceOrigin _Origin;

        private int _Emotion;

        private float _X;

        private float _Y;

        private float _W;

        private float _H;

        [ProtoMember(7)]
        public FaceState State;

        private bool _DnnRecognized;

        private FaceType _FaceType;

        [ProtoMember(10)]
        public int iOSFaceId;

        [ProtoMember(11)]
        public float[] Points5;

        private bool _ManuallyAdded;

        [ProtoMember(13)]
        public int FileId;

        /// <summary>
        /// Zero means the face belongs to no person. Person's constructor rejects a face with any
        /// other value, and SetCoverFace requires it to equal that person's ObjID.
        /// </summary>
        [ProtoMember(14)]
        public int PersonId;

        public Face() { }

        [ProtoMember(1)]
        public FaceOrigin Origin { get => _Origin; set => _Origin = value; }

        [ProtoMember(2)]
        public int Emotion { get => _Emotion; set => _Emotion = value; }

        [ProtoMember(3)]
        public float X { get => _X; set => _X = value; }

        [ProtoMember(4)]
        public float Y { get => _Y; set => _Y = value; }

        [ProtoMember(5)]
        public float W { get => _W; set => _W = value; }

        [ProtoMember(6)]
        public float H { get => _H; set => _H = value; }

        [ProtoMember(8)]
        public bool DnnRecognized { get => _DnnRecognized; set => _DnnRecognized = value; }

        [ProtoMember(9)]
        public FaceType FaceType { get => _FaceType; set => _FaceType = value; }

        [ProtoMember(12)]
        public bool ManuallyAdded { get => _ManuallyAdded; set => _ManuallyAdded = value; }

        /// <summary>
        /// GetName and GetDescription both return empty strings, so a face has no caption of its
        /// own.
        /// </summary>
        public string GetName()
        {
            return string.Empty;
        }

        public uCoreServices.Enumerations.SpecialEffect GetEffectType()
        {
            return uCoreServices.Enumerations.SpecialEffect.Image;
        }

        public string GetDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// For ObjID 42 this is the file "42" followed by Ext.Jpg inside
        /// ThumbnailsEngine.PathFaces.
        /// </summary>
        public string ThumbnailUrl => Path.Combine(uCoreServices.ThumbnailsEngine.PathFaces, $"{ObjID}{Ext.Jpg}");

        public DateTime SortDate => DateTime.MinValue;
    }
}
