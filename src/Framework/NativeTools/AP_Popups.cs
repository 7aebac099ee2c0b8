/*
 * Drives native dialogs of one, two or three buttons, a rate prompt and a loader dialog. Each
 * button dialog call stores up to three C# callbacks in fixed slots, one per button index. The
 * native side reports the pressed button as an index string to AP_PopupCallback, which runs the
 * callback in that slot. Only one set of callbacks is held, so showing a new dialog replaces the
 * callbacks of the one before it.
 */
using UnityEngine;
using System;

namespace DorreMex.Framework.NativeTools
{
    public class AP_Popups : APFeature, IPN_Popups
    {
        public override string m_FeatureName => "Popups";

        /// <summary>
        /// Slot 0 holds the first button's callback, or "rated" for the rate popup; slots 1 and 2
        /// follow in order.
        /// </summary>
        Action m_PopupResultCallback0 = null;
        Action m_PopupResultCallback1 = null;
        Action m_PopupResultCallback2 = null;

        public void ShowPopup( string title, string message, string button0Text, Action callback0 = null )
        {
            m_Object.Call( "DisplayOneButtonPopup", title, message, button0Text );

            m_PopupResultCallback0 = callback0;
            // Unused slots are cleared so that a result for an index this dialog lacks cannot fire
            // a callback left over from an earlier dialog.
            m_PopupResultCallback1 = null;
            m_PopupResultCallback2 = null;
        }

        public void ShowPopup( string title, string message, string button0Text, Action callback0, string button1Text, Action callback1 )
        {
            m_Object.Call( "DisplayTwoButtonPopup", title, message, button0Text, button1Text );

            m_PopupResultCallback0 = callback0;
            m_PopupResultCallback1 = callback1;
            m_PopupResultCallback2 = null;
        }

        public void ShowPopup( string title, string message, string button0Text, Action callback0, string button1Text, Action callback1, string button2Text, Action callback2 )
        {
            m_Object.Call( "DisplayThreeButtonPopup", title, message, button0Text, button1Text, button2Text );

            m_PopupResultCallback0 = callback0;
            m_PopupResultCallback1 = callback1;
            m_PopupResultCallback2 = callback2;
        }

        /// <summary>
        /// Loader dialogs report no button result, so the stored callbacks are left untouched.
        /// </summary>
        public void ShowLoaderPopup( string title, string message )
        {
            m_Object.Call( "DisplayLoaderDialog", title, message );
        }

        public void HideLoaderPopup()
        {
            m_Object.Call( "HideLoaderDialog" );
        }

        public void ShowRatePopup( string appBundleID, string title, string message, string ratedText, Action ratedCallback, string neverText, Action neverCallback, string laterText, Action laterCallback )
        {
            m_Object.Call( "DisplayRatePopup", appBundleID, title, message, ratedText, neverText, laterText );

            // Rated maps to index 0, never to 1 and later to 2, the same order in which the button
            // texts are passed to the native call.
            m_PopupResultCallback0 = ratedCallback;
            m_PopupResultCallback1 = neverCallback;
            m_PopupResultCallback2 = laterCallback;
        }

        /// <summary>
        /// Parses the index text, so "2" runs the third stored callback. An index outside 0 to 2
        /// runs nothing, and an empty slot is skipped. The slots are not cleared after use.
        /// </summary>
        void AP_PopupCallback( string res )
        {
            switch( int.Parse( res ) )
            {
                case 0:
                    m_PopupResultCallback0?.Invoke();
                    break;
                case 1:
                    m_PopupResultCallback1?.Invoke();
                    break;
                case 2:
                    m_PopupResultCallback2?.Invoke();
                    break;
            }
        }
    }
}
