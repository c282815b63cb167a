/*
 * Flickr upload privacy choices, numbered implicitly from 0 in declaration order.
 */
namespace uStorage.Data;

public enum FlickrUploadPrivacy
{
    OnlyYou,
    Friends,
    Family,
    FriendsAndFamily,

    Anyone,
    FriendsOfFriends,
}
