/*
 * Holds the saved values shared by every game of the framework, each kept in its own PlayerPrefs
 * field object, and offers a getter per value plus a method per change. Construction only
 * registers the instance; Initialize must run before any getter or change method, since the fields
 * stay null until it creates them. Initialize sets the static cipher key first because every field
 * ciphers with it, then builds the fields. Each change goes through Increment or SetTrue, which
 * alter one field and save it at once, so every change is persisted on its own.
 */
using System.Security.Cryptography;
using System.Text;

namespace DorreMex.Framework.Save
{
    /// <summary>
    /// Saved data every game of the framework shares: sessions, tutorial, rating, ads and game
    /// services. The last profile constructed is the one Instance returns. Initialize derives the
    /// cipher key from the game's password and salt, then reads every field back.
    /// </summary>
    public class BasePlayerProfile
    {
        #region Attributes

        #region Constants

        /// <summary>
        /// Changing this count or c_KeySize gives a different key from the same password and salt,
        /// so values ciphered under the old key would no longer decipher.
        /// </summary>
        private const int c_KeyDerivationIterations = 10000;
        /// <summary>
        /// Derived key length in bytes, 32 bytes being 256 bits.
        /// </summary>
        private const int c_KeySize = 32;

        #endregion

        #region Members

        /// <summary>
        /// Overwritten by every constructor call, so Instance gives the latest profile even before
        /// it is initialized, and null if none was built.
        /// </summary>
        private static BasePlayerProfile s_Instance;
        /// <summary>
        /// Static, so it is shared by all profiles and replaced by each Initialize call; null
        /// before the first one.
        /// </summary>
        private static byte[] s_CipherKey;

        private bool m_IsInitialized;

        /// <summary>
        /// All fields are null until Initialize creates them.
        /// </summary>
        private IntPlayerPrefsField m_Sessions;
        private BoolPlayerPrefsField m_TutorialCompleted;
        private BoolPlayerPrefsField m_HasRated;
        private BoolPlayerPrefsField m_AdsRemoved;
        private BoolPlayerPrefsField m_GameServicesEnabled;

        private IntPlayerPrefsField m_BannersSeen;
        private IntPlayerPrefsField m_BannersClicked;
        private IntPlayerPrefsField m_InterstitialsSeen;
        private IntPlayerPrefsField m_InterstitialsClicked;
        private IntPlayerPrefsField m_RewardedVideosSeen;
        private IntPlayerPrefsField m_RewardedVideosClicked;

        #endregion

        #endregion

        #region Initialization

        public BasePlayerProfile()
        {
            s_Instance = this;
        }

        public static BasePlayerProfile Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// The key every field ciphers its saved value with.
        /// </summary>
        internal static byte[] CipherKey
        {
            get { return s_CipherKey; }
        }

        public bool IsInitialized
        {
            get { return m_IsInitialized; }
        }

        public void Initialize(string password, string salt)
        {
            // PBKDF2 is deterministic: the same password and UTF-8 salt bytes give the same key on
            // every launch, which is what lets values saved earlier decipher.
            s_CipherKey = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), c_KeyDerivationIterations, HashAlgorithmName.SHA256, c_KeySize);

            // Each field gets a name, a default of 0 or false and MergeMethod.Replace; calling
            // Initialize again builds fresh field objects.
            m_Sessions = new IntPlayerPrefsField("Sessions", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_TutorialCompleted = new BoolPlayerPrefsField("TutorialCompleted", false, PlayerPrefsField<bool>.MergeMethod.Replace);
            m_HasRated = new BoolPlayerPrefsField("HasRated", false, PlayerPrefsField<bool>.MergeMethod.Replace);
            m_AdsRemoved = new BoolPlayerPrefsField("AdsRemoved", false, PlayerPrefsField<bool>.MergeMethod.Replace);
            m_GameServicesEnabled = new BoolPlayerPrefsField("GameServicesEnabled", false, PlayerPrefsField<bool>.MergeMethod.Replace);
            m_BannersSeen = new IntPlayerPrefsField("BannersSeen", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_BannersClicked = new IntPlayerPrefsField("BannersClicked", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_InterstitialsSeen = new IntPlayerPrefsField("InterstitialsSeen", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_InterstitialsClicked = new IntPlayerPrefsField("InterstitialsClicked", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_RewardedVideosSeen = new IntPlayerPrefsField("RewardedVideosSeen", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_RewardedVideosClicked = new IntPlayerPrefsField("RewardedVideosClicked", 0, PlayerPrefsField<int>.MergeMethod.Replace);

            // Set only after every field exists, so true means the getters have fields to read.
            m_IsInitialized = true;
        }

        #endregion

        #region Sessions

        public int Sessions
        {
            get { return m_Sessions.GetValue(); }
        }

        public void NewSession()
        {
            Increment(m_Sessions);
        }

        #endregion

        #region Tutorial

        public bool HasCompletedTutorial()
        {
            return m_TutorialCompleted.GetValue();
        }

        public void TutorialCompleted()
        {
            SetTrue(m_TutorialCompleted);
        }

        #endregion

        #region Rating

        public bool ShouldAskToRate
        {
            // Inverted: true until HasRatedGame has run once, and nothing here sets it back.
            get { return !m_HasRated.GetValue(); }
        }

        /// <summary>
        /// Marks the game as rated, so the player is not asked again.
        /// </summary>
        public void HasRatedGame()
        {
            SetTrue(m_HasRated);
        }

        #endregion

        #region Ads

        public bool AdsRemoved
        {
            get { return m_AdsRemoved.GetValue(); }
        }

        public void RemoveAds()
        {
            SetTrue(m_AdsRemoved);
        }

        /// <summary>
        /// The six ad counters change only through the Seen and Clicked methods below, one step per
        /// call, and nothing here lowers or resets them.
        /// </summary>
        public int BannersSeenLifetime
        {
            get { return m_BannersSeen.GetValue(); }
        }

        public int BannersClickedLifetime
        {
            get { return m_BannersClicked.GetValue(); }
        }

        public int InterstitialsSeenLifetime
        {
            get { return m_InterstitialsSeen.GetValue(); }
        }

        public int InterstitialsClickedLifetime
        {
            get { return m_InterstitialsClicked.GetValue(); }
        }

        public int RewardedVideosSeenLifetime
        {
            get { return m_RewardedVideosSeen.GetValue(); }
        }

        public int RewardedVideosClickedLifetime
        {
            get { return m_RewardedVideosClicked.GetValue(); }
        }

        public void SeenBanner()
        {
            Increment(m_BannersSeen);
        }

        public void ClickedBanner()
        {
            Increment(m_BannersClicked);
        }

        public void SeenInterstitial()
        {
            Increment(m_InterstitialsSeen);
        }

        public void ClickedInterstitial()
        {
            Increment(m_InterstitialsClicked);
        }

        public void SeenRewardedVideo()
        {
            Increment(m_RewardedVideosSeen);
        }

        public void ClickedRewardedVideo()
        {
            Increment(m_RewardedVideosClicked);
        }

        #endregion

        #region Game services

        public bool GameServicesEnabled
        {
            get { return m_GameServicesEnabled.GetValue(); }
        }

        /// <summary>
        /// Remembers a successful sign-in, so the next launch signs in by itself.
        /// </summary>
        public void EnableGameServices()
        {
            SetTrue(m_GameServicesEnabled);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Passes 1 to AlterValue and then saves, so each count change is written at once rather
        /// than batched with later ones.
        /// </summary>
        private static void Increment(IntPlayerPrefsField field)
        {
            field.AlterValue(1);
            field.Save();
        }

        /// <summary>
        /// Saves even when the field is already true, so repeated calls each write again.
        /// </summary>
        private static void SetTrue(BoolPlayerPrefsField field)
        {
            field.SetValue(true);
            field.Save();
        }

        #endregion
    }
}
