/*
 * Groups faces into one person record: a name, the set of face ids, rejected face ids, a cover
 * face and display flags. It is serialized with protobuf-net and shown as a thumbnail object in
 * the persons thumbnail folder, named by ObjID. The public constructor and SetCoverFace check face
 * ids against the face index in DBInstance. So a new person starts with one face whose PersonId
 * was zero, and can only take a cover face from its own faces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GraphicProcessor;
using ProtoBuf;
using uCoreServices;
using ProtoBuf.Meta;
using uCoreServices.Interfaces;
using uStorage.Data;
using static uStorage.DB;

namespace uStorage.Data
{
    [ProtoContract]
    public sealed partial class Person : DbBase, IThumbObject, IFavoritedObject
    {
        private string _Name;
        private int _CoverFaceId;
        [ProtoMember(3)] public HashSet<int> RejectedFaces;
        private FaceType _FaceType;
        private bool _Favorite;
        private int _LargeCoverFileId;
        private bool _UserCover;
        private HashSet<int> _Faces;
        private FaceState _State;

        /// <summary>
        /// Runs on load because the contract does not skip constructors. Creating the sets here
        /// means records without tag 3 or tag 8 still end up with empty, non-null sets.
        /// </summary>
        internal Person()
        {
            if (RejectedFaces == null)
                RejectedFaces = new HashSet<int>();
            if (Faces == null)
                Faces = new HashSet<int>();
        }

        public Person(int coverFace)
        {
            Face face;
            // An unknown face id, or a face whose PersonId is not zero, throws before any set is
            // created or changed.
            if (!DBInstance.uInstance.Index.Faces.TryGetValue(coverFace, out face))
                throw new InvalidOperationException("Person with invalid cover face.");
            if (face.PersonId != 0)
                throw new InvalidOperationException("Can't create person: face already in another person.");

            if (RejectedFaces == null)
                RejectedFaces = new HashSet<int>();
            if (Faces == null)
                Faces = new HashSet<int>();

            Faces.Add(coverFace);
            CoverFaceId = coverFace;
        }

        [ProtoMember(1)]
        public string Name { get => _Name; set => _Name = value; }

        [ProtoMember(2)]
        public int CoverFaceId { get => _CoverFaceId; private set => _CoverFaceId = value; }

        [ProtoMember(4)]
        public FaceType FaceType { get => _FaceType; set => _FaceType = value; }

        [ProtoMember(5)]
        public bool Favorite { get => _Favorite; set => _Favorite = value; }

        [ProtoMember(6)]
        public int LargeCoverFileId { get => _LargeCoverFileId; set => _LargeCoverFileId = value; }

        [ProtoMember(7)]
        public bool UserCover { get => _UserCover; set => _UserCover = value; }

        [ProtoMember(8)]
        public HashSet<int> Faces { get => _Faces; set => _Faces = value; }

        [ProtoMember(9)]
        public FaceState State { get => _State; set => _State = value; }

        public string GetDescription()
        {
            return Name;
        }

        /// <summary>
        /// True for a null or empty name; GetName and GetDescription pass that name through
        /// unchanged.
        /// </summary>
        public bool Unnamed => string.IsNullOrEmpty(Name);

        public uCoreServices.Enumerations.SpecialEffect GetEffectType()
        {
            return uCoreServices.Enumerations.SpecialEffect.Person;
        }

        public string GetName()
        {
            return Name;
        }

        /// <summary>
        /// For ObjID 7 this is the file "7" followed by Ext.Jpg inside ThumbnailsEngine.PathPerson.
        /// </summary>
        public string ThumbnailUrl => Path.Combine(uCoreServices.ThumbnailsEngine.PathPerson, $"{ObjID}{Ext.Jpg}");

        /// <summary>
        /// Every person reports the same minimum date, so sorting by date never orders persons.
        /// </summary>
        public DateTime SortDate => DateTime.MinValue;

        public void SetCoverFace(int faceId)
        {
            // Re-setting the current cover returns before any lookup, so it succeeds even if that
            // face is no longer in the index.
            if (CoverFaceId == faceId)
                return;

            Face face;
            // All three checks must pass, in order: the face exists, its PersonId equals this
            // ObjID, and Faces lists it. For example, a face with PersonId 7 is rejected by person
            // 12 even if person 12's Faces contains it.
            if (!DBInstance.uInstance.Index.Faces.TryGetValue(faceId, out face))
                throw new InvalidOperationException("Person with invalid cover face.");
            if (face.PersonId != this.ObjID)
                throw new InvalidOperationException("Unable to set cover face. Face from another person.");
            if (!Faces.Contains(faceId))
                throw new InvalidOperationException("Unable to set cover face. Face not found in Faces property.");
            CoverFaceId = faceId;
        }
    }
}
