// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces (IUserProfile, ILocalUser, UserState)
// behind Social.localUser.
using System;

namespace UnityEngine.SocialPlatforms
{
    // Away is not one of Unity's values (Online, OnlineAndAway, OnlineAndBusy, Offline, Playing);
    // the game compares against it, so it is kept here.
    public enum UserState { Offline, Away }

    public interface IUserProfile
    {
        string userName { get; }
        UserState state { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
