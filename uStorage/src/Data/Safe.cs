using System;
using System.Text;
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;

namespace uStorage.Data
{
    /// <summary>
    /// The constructor is skipped on load, so the visible=true and Status=Close initializers apply
    /// only to new objects. Status is not serialized: a loaded safe is set Closed before its data
    /// is read.
    /// </summary>
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public sealed partial class Safe : DbBase, IThumbObject, ISafe
    {
        public enum SafeStatus
        {
            Open,
            Close
        }

        internal Safe()
        {
            
        }

        [ProtoBuf.ProtoMember(1)] private string name;
        [ProtoBuf.ProtoMember(2)] internal bool visible = true;
        /// <summary>
        /// The password is stored as UTF-32 bytes, not hashed. Pass decodes the same bytes back, so
        /// both sides must keep the same encoding.
        /// </summary>
        [ProtoBuf.ProtoMember(3)] private byte[] pass;
        public SafeStatus Status = SafeStatus.Close;
        public string ThumbnailUrl { get { return string.Empty; } }

        internal void SetNameAndPass(string _name, string _pass)
        {
            this.SetName(_name);
            SetPass(_pass);
        }

        public bool Visible => visible;

        /// <summary>
        /// This throws if pass was never set, because GetString rejects null.
        /// </summary>
        public string Pass => new UTF32Encoding().GetString(pass);

        internal void SetPass(string value)
        {
            pass = new UTF32Encoding().GetBytes(value);
        }


        public string Name => name;

        internal void SetName(string value)
        {
            name = value;
        }
        

        /// <summary>
        /// Дата, по которой фотографии сортируются по хронологии на центральной панели
        /// </summary>
        public DateTime SortDate => ObjectDate;

        
        /// <summary>
        /// Возвращает описание сейфа
        /// </summary>
        /// <returns>Это поле не используется в сейфах, возвращает пустую строку.</returns>
        public string GetDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// Возвращает эскиз сейфа
        /// </summary>
        /// <returns>Это поле не используется в сейфах, возвращает null.</returns>
        public byte[] GetThumbnail()
        {
            return null;
        }

        /// <summary>
        /// Возвращает имя сейфа
        /// </summary>
        /// <returns>Имя Сейфа.</returns>
        public string GetName()
        {
            return Name;
        }

        public SpecialEffect GetEffectType()
        {
            return SpecialEffect.Safe;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool IsOpened()
        {
            return Status == SafeStatus.Open;
        }

        public bool IsVisible()
        {
            return Visible;
        }
    }
}
