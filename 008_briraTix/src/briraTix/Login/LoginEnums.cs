/*
 * Login enums for how a user logs in, how a login attempt ended, and which social network was
 * used; NONE is the default network.
 */
using UnityEngine;

namespace briraTix.Login
{
    public enum LoginType
    {
        SOCIAL_NETWORK,
        EMAIL,
        AUTO,
        OFFLINE
    }

    public enum LoginResults
    {
        Success, Failure, NewUser, NotAuthenticated, UserDoesNotExist, AutoLoginFailed, Cancelled
    }

    public enum SocialNetwork
    {
        NONE, FACEBOOK
    }
}
