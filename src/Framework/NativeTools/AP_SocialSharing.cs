using System.IO;
using UnityEngine;

namespace DorreMex.Framework.NativeTools
{
    public class AP_SocialSharing : APFeature, IPN_SocialSharing
    {
        public override string m_FeatureName => "SocialSharing";

        /// <summary>
        /// Joins the app's persistent data folder with a file name supplied by the native side, so
        /// C# writes the image where the native share code expects it.
        /// </summary>
        public string GetShareImageLocation()
        {
            return Application.persistentDataPath + "/" + m_Object.Call< string >( "GetShareImageName" );
        }

        public void ShareText( string subject, string text )
        {
            // An empty path tells the native share call there is no image to attach.
            m_Object.Call( "ShareText", subject, text, string.Empty );
        }

        public void ShareImageWithCaption( string subject, string text, Texture2D image )
        {
            string path = GetShareImageLocation();

            // The image is encoded as JPG and written to the same fixed path each time;
            // File.Create overwrites any earlier share image.
            byte[] bytes = image.EncodeToJPG();
            FileStream stream = File.Create( path );
            BinaryWriter writer = new BinaryWriter( stream );
            writer.Write( bytes );
            stream.Close();

            // The file is written and closed before the path is handed to the native side.
            m_Object.Call( "ShareText", subject, text, path );
        }
    }
}
