/*
 * Stored credentials and profile data for linked Flickr, SmugMug and Google accounts. The abstract
 * WebAccount root registers each subclass with a ProtoInclude tag so protobuf-net restores the
 * right type. Those tags and every member number are part of the stored format and must not be
 * reused or renumbered.
 */
using ProtoBuf;

using uPhoto;
using uCoreServices;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    [ProtoInclude(101, typeof(WebAccountFlickr))]
    [ProtoInclude(102, typeof(WebAccountSmugmug))]
    [ProtoInclude(103, typeof(WebAccountGoogle))]
    public abstract partial class WebAccount
    {
        protected WebAccount()
        {
        }
    }
    /// <summary>
    /// Flickr account: a token and token-secret pair plus the user's names and id.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class WebAccountFlickr : WebAccount
    {
        [ProtoMember(1)]
        public string FullName;
        [ProtoMember(2)]
        public string Token;
        [ProtoMember(3)]
        public string TokenSecret;
        [ProtoMember(4)]
        public string UserId;
        [ProtoMember(5)]
        public string Username;
    }
    /// <summary>
    /// Google account: the field names follow OpenID Connect userinfo claims, where sub is the
    /// subject identifier. The OAuth token is kept in its own object.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class WebAccountGoogle : WebAccount
    {
        [ProtoMember(1)]
        public WebAccountGoogleToken Token;
        [ProtoMember(2)]
        public string sub;
        [ProtoMember(3)]
        public string name;
        [ProtoMember(4)]
        public string given_name;
        [ProtoMember(5)]
        public string family_name;
        [ProtoMember(6)]
        public string profile;
        [ProtoMember(7)]
        public string picture;
        [ProtoMember(8)]
        public string email;
    }
    /// <summary>
    /// The fields mirror an OAuth 2.0 token response; expires_in is a lifetime in seconds from
    /// issue, not an absolute time.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class WebAccountGoogleToken
    {
        [ProtoMember(1)]
        public string access_token;
        [ProtoMember(2)]
        public string token_type;
        [ProtoMember(3)]
        public int expires_in;
        [ProtoMember(4)]
        public string refresh_token;
        [ProtoMember(5)]
        public string id_token;
    }

    /// <summary>
    /// SmugMug account: the same token pair and names as the Flickr account, without a user id.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class WebAccountSmugmug : WebAccount
    {
        [ProtoMember(1)]
        public string FullName;
        [ProtoMember(2)]
        public string Token;
        [ProtoMember(3)]
        public string TokenSecret;
        [ProtoMember(4)]
        public string Username;
    }
}
