/*
 * Sets up the Play Games platform with a default configuration and activates it, as the hook the
 * base class runs before signing in.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using DorreMex.Framework.Save;
using UnityEngine;

namespace DorreMex.Framework.NativeTools
{
    public class AP_GameServices : IPN_GameServices
    {
        internal override void Initialize()
        {
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance( config );
            PlayGamesPlatform.Activate();
        }
    }
}
