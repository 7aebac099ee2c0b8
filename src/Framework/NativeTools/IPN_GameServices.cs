/*
 * Base for platform game services that tracks sign-in state and gates leaderboard and score calls
 * on it. Authenticate runs the subclass Initialize hook and then Social.localUser.Authenticate.
 * The result reaches AuthCallback, which records success and notifies analytics and the player
 * profile. ShowLeaderboards signs in first when needed and retries after success.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using DorreMex.Framework.Extensions;
using DorreMex.Framework.Save;
using DorreMex.Framework.Analytics;

namespace DorreMex.Framework.NativeTools
{
    public abstract class IPN_GameServices : MonoBehaviour
    {
        protected bool m_Authed = false;
        /// <summary>
        /// Blocks a second sign-in request while one is already pending.
        /// </summary>
        private bool m_Authing = false;

        internal virtual void Initialize()
        {
        }

        public void Authenticate( Action< bool > customAuthCallback = null )
        {
            // When already signed in or while signing in, nothing happens and customAuthCallback
            // is never called.
            if( !m_Authed && !m_Authing )
            {
                m_Authing = true;

                Initialize();

                Action< bool > authCallback = AuthCallback;

                // AuthCallback is first in the combined delegate, so the state is updated before
                // the caller's callback runs.
                if( customAuthCallback != null )
                    authCallback += customAuthCallback;

                Social.localUser.Authenticate( authCallback );
            }
        }

        void AuthCallback( bool success )
        {
            m_Authing = false;
            // A failed sign-in clears m_Authing, so a later Authenticate call can try again.
            m_Authed = success;

            if( success )
            {
                Analytics.Analytics.LogGameServicesLogin();
                BasePlayerProfile.Instance.EnableGameServices();
            }
        }

        public void ShowLeaderboards( Action< bool > customCallback = null )
        {
            if ( m_Authed )
            {
               Social.ShowLeaderboardUI();
            }
            else
                Authenticate(  ( bool success ) => 
                {
                    if( success )
                       ShowLeaderboards();

                    customCallback?.Invoke( success );

                } );
        }

        public void ReportScore( int score, string leaderboardID, Action< bool > successCallback = null )
        {
            // When not signed in, the score is dropped and successCallback is not called.
            if ( m_Authed )
                Social.ReportScore( score, leaderboardID, successCallback ?? EmptyBoolCallback );
        }

        /// <summary>
        /// Supplies a non-null callback to Social.ReportScore when the caller passes none.
        /// </summary>
        void EmptyBoolCallback( bool success )
        {
        }
    }
}
