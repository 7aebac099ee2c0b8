/*
 * Holds the player's persistent state in PlayerPrefs-backed fields: best score, counters, the star
 * balance, unlocked and current skins, the wheel timestamp and the double-stars flag. An instance
 * is created before the first scene loads, and GetInstance hands it out as the shared profile.
 * Initialize must run before any accessor, because every field stays null until then. Most
 * mutators write the value and save it in the same call. Changes to the star balance are pushed to
 * registered currency listeners along with the new balance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorreMex.Framework.Save;
using DorreMex.Framework.Extensions;

namespace DorreMex.DontLetItFall
{
    public class PlayerProfile : BasePlayerProfile
    {
        /// <summary>
        /// Passed together to the base Initialize before any field is created.
        /// </summary>
        private const string c_CypherPassword = "CYPHER_PASSWORD_PLACEHOLDER";
        private const string c_CypherSalt = "CYPHER_SALT_PLACEHOLDER";

        private IntPlayerPrefsField m_BestScore;
        private IntPlayerPrefsField m_GamesPlayed;
        private IntPlayerPrefsField m_WheelsLifetime;

        private IntPlayerPrefsField m_SoftCurrency;
        private IntPlayerPrefsField m_SoftCurrencyLifetime;

        /// <summary>
        /// These lists hold skin names; the new list is a subset of the unlocked environment list,
        /// and a name stays in it until RemoveEnvironmentSkinFromNew clears that entry.
        /// </summary>
        private PlayerPrefsField<List<string>> m_UnlockedObjectSkins;
        private PlayerPrefsField<List<string>> m_UnlockedEnvironmentSkins;
        private PlayerPrefsField<List<string>> m_NewEnvironmentSkins;

        private StringPlayerPrefsField m_CurrentObjectSkin;
        private StringPlayerPrefsField m_CurrentEnvironmentSkin;

        /// <summary>
        /// Saved under the LastGiftTimeStamp key rather than a wheel-named one; see Initialize.
        /// </summary>
        private IntPlayerPrefsField m_LastWheelTimeStamp;

        private BoolPlayerPrefsField m_StarsDoubledPurchased;

        /// <summary>
        /// Receives the balance after each currency change that notifies listeners.
        /// </summary>
        public interface ICurrencyListener
        {
            void OnSoftCurrencyChanged(int value);
        }
        /// <summary>
        /// Listeners are called in registration order; one added twice is called twice, and Remove
        /// drops only its first entry.
        /// </summary>
        private List<ICurrencyListener> m_CurrencyListeners = new List<ICurrencyListener>();

        public PlayerProfile() : base()
        {

        }

        /// <summary>
        /// Creates the profile before the scene loads; the base constructor makes it the instance
        /// every script reads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CreateProfile()
        {
            new PlayerProfile();
        }

        public static PlayerProfile GetInstance()
        {
            // Casts the base's Instance; if a different BasePlayerProfile subtype had become the
            // instance, the cast throws InvalidCastException.
            return (PlayerProfile)Instance;
        }

        public int BestScore
        {
            get
            {
                return m_BestScore.GetValue();
            }
        }

        public bool SetAndSaveBestScore(int score)
        {
            // Only a strictly higher score is stored: with a best of 40, a score of 40 returns
            // false and 41 saves and returns true.
            if (score > BestScore)
            {
                m_BestScore.SetValue(score);
                m_BestScore.Save();

                return true;
            }
            return false;
        }

        public int GamesPlayed
        {
            get
            {
                return m_GamesPlayed.GetValue();
            }
        }

        public void GamePlayed()
        {
            // AlterValue adds to the stored value; each call counts one game and saves at once.
            m_GamesPlayed.AlterValue(1);
            m_GamesPlayed.Save();
        }

        public int WheelsLifetime
        {
            get
            {
                return m_WheelsLifetime.GetValue();
            }
        }

        public void WheelUsed()
        {
            m_WheelsLifetime.AlterValue(1);
            m_WheelsLifetime.Save();
        }

        public void AddCurrencyListener(ICurrencyListener i)
        {
            m_CurrencyListeners.Add(i);
        }

        public void RemoveCurrencyListener(ICurrencyListener i)
        {
            m_CurrencyListeners.Remove(i);
        }

        private void WarnListeners()
        {
            // Every listener gets the same current balance, read afresh from SoftCurrency on each
            // pass.
            for (int i = 0; i < m_CurrencyListeners.Count; ++i)
            {
                m_CurrencyListeners[i].OnSoftCurrencyChanged(SoftCurrency);
            }
        }

        public int SoftCurrency
        {
            get
            {
                return m_SoftCurrency.GetValue();
            }
        }

        public int SoftCurrencyLifetime
        {
            get
            {
                return m_SoftCurrencyLifetime.GetValue();
            }
        }

        /// <summary>
        /// Zero passes the check and changes nothing, while negative values log an error and leave
        /// both totals unchanged. Otherwise the balance and the lifetime total both rise, listeners
        /// are told before the save, and passing save as false leaves persistence to
        /// SaveCurrencyStatus.
        /// </summary>
        public void AddCurrency(int value, bool save, bool warnListeners)
        {
            if(value >= 0)
            {
                m_SoftCurrency.AlterValue(value);
                m_SoftCurrencyLifetime.AlterValue(value);
                if (warnListeners)
                {
                    WarnListeners();
                }
                if (save)
                {
                    m_SoftCurrency.Save();
                    m_SoftCurrencyLifetime.Save();
                }
            }
            else
            {
                Debug.LogError("Impossible to add currency with negative amount");
            }
        }

        /// <summary>
        /// Only the balance falls, and the lifetime total keeps everything ever added: after adding
        /// 300 and spending 100, the balance is 200 and the lifetime total 300. Spending more than
        /// the balance logs an error and changes nothing; a successful spend always notifies
        /// listeners and saves.
        /// </summary>
        public void SpendCurrency(int value)
        {
            if (value >= 0)
            {
                if (HasEnoughCurrency(value))
                {
                    m_SoftCurrency.AlterValue(-value);
                    WarnListeners();
                    m_SoftCurrency.Save();
                }
                else
                {
                    Debug.LogError("Not enough currency");
                }
            }
            else
            {
                Debug.LogError("Impossible to remove currency with negative amount");
            }
        }


        /// <summary>
        /// Check if the player has the specified amount of currency.
        /// </summary>
        /// <param name="value">The targeted amount of currency.</param>
        /// <returns>If the player has enough currency.</returns>
        public bool HasEnoughCurrency(int value)
        {
            // Compares against the stored balance; a value of 0 is met even when the balance is
            // empty.
            return m_SoftCurrency.GetValue() >= value;
        }

        /// <summary>
        /// Save the current amount of currency owned by the player.
        /// </summary>
        public void SaveCurrencyStatus()
        {
            m_SoftCurrency.Save();
            m_SoftCurrencyLifetime.Save();
        }

        public bool HasUnlockedObjectSkin(string skinName)
        {
            return m_UnlockedObjectSkins.GetValue().Contains(skinName);
        }

        public void UnlockObjectSkin(string skinName)
        {
            // An already-unlocked name only logs a warning, so each name appears once in the list
            // when unlocked through this method.
            List<string> skins = m_UnlockedObjectSkins.GetValue();
            if(skins.Contains(skinName))
            {
                Debug.LogWarning("Unlocking an already unlocked skin ?");
            }
            else
            {
                skins.Add(skinName);
                m_UnlockedObjectSkins.SetValue(skins);
                m_UnlockedObjectSkins.Save();
            }
        }

        public int GetUnlockObjectCount()
        {
            return m_UnlockedObjectSkins.GetValue().Count;
        }

        public List<ObjectSkin> GetLockedWheelSkins()
        {
            // GetWheelSkins returns a new list, so removing owned skins here leaves the asset's
            // list intact; iterating from the end keeps RemoveAt from shifting entries not yet
            // checked. GameController.Instance must exist when this runs.
            List<ObjectSkin> skins = GameController.Instance.GetObjectSkinList().GetWheelSkins();
            for (int i = skins.Count - 1; i >= 0; --i)
            {
                if(HasUnlockedObjectSkin(skins[i].Name))
                {
                    skins.RemoveAt(i);
                }
            }
            return skins;
        }

        public bool HasUnlockedEnvironmentSkin(string skinName)
        {
            return m_UnlockedEnvironmentSkins.GetValue().Contains(skinName);
        }

        public void UnlockEnvironmentSkin(string skinName)
        {
            // A new unlock goes into both the unlocked list and the new list; a repeat only logs a
            // warning and changes neither.
            List<string> skins = m_UnlockedEnvironmentSkins.GetValue();
            List<string> newSkins = m_NewEnvironmentSkins.GetValue();
            if (skins.Contains(skinName))
            {
                Debug.LogWarning("Unlocking an already unlocked skin ?");
            }
            else
            {
                skins.Add(skinName);
                m_UnlockedEnvironmentSkins.SetValue(skins);
                m_UnlockedEnvironmentSkins.Save();

                newSkins.Add(skinName);
                m_NewEnvironmentSkins.SetValue(newSkins);
                m_NewEnvironmentSkins.Save();
            }
        }

        public int GetUnlockEnvironmentCount()
        {
            // Counts unlocked skins that are no longer marked new: 4 unlocked with 1 new gives 3.
            return m_UnlockedEnvironmentSkins.GetValue().Count - m_NewEnvironmentSkins.GetValue().Count;
        }

        public bool IsNewEnvironmentSkin(string skinName)
        {
            return m_NewEnvironmentSkins.GetValue().Contains(skinName);
        }

        public void RemoveEnvironmentSkinFromNew(string skinName)
        {
            List<string> newSkins = m_NewEnvironmentSkins.GetValue();
            // Only a name currently marked new is removed and saved; any other name just logs a
            // warning.
            if(!newSkins.Contains(skinName))
            {
                Debug.LogWarning("This skin isn't new ?");
            }
            else
            {
                newSkins.Remove(skinName);
                m_NewEnvironmentSkins.SetValue(newSkins);
                m_NewEnvironmentSkins.Save();
            }
        }

        public bool HasNewEnvironmentSkins()
        {
            return m_NewEnvironmentSkins.GetValue().Count > 0;
        }

        public string CurrentObjectSkin
        {
            get
            {
                return m_CurrentObjectSkin.GetValue();
            }
        }

        public void SetCurrentObjectSkin(string skinName)
        {
            // Stores the name without checking that it is unlocked or that a skin with that name
            // exists.
            m_CurrentObjectSkin.SetValue(skinName);
            m_CurrentObjectSkin.Save();
        }

        public bool IsCurrentObjectSkin(string skinName)
        {
            return m_CurrentObjectSkin.GetValue() == skinName;
        }

        public string CurrentEnvironmentSkin
        {
            get
            {
                return m_CurrentEnvironmentSkin.GetValue();
            }
        }

        public void SetCurrentEnvironmentSkin(string skinName)
        {
            m_CurrentEnvironmentSkin.SetValue(skinName);
            m_CurrentEnvironmentSkin.Save();
        }

        public bool IsCurrentEnvironmentSkin(string skinName)
        {
            return m_CurrentEnvironmentSkin.GetValue() == skinName;
        }

        public int LastWheelTimeStamp
        {
            get
            {
                return m_LastWheelTimeStamp.GetValue();
            }
        }

        public void UpdateLastWheelTimestamp()
        {
            // Stores the extension's timestamp for the current UTC time as an int and saves it.
            m_LastWheelTimeStamp.SetValue(DateTime.UtcNow.ToTimestamp());
            m_LastWheelTimeStamp.Save();
        }

        public void PurchaseStarsDoubled()
        {
            // Only ever sets the flag to true; nothing in this class clears it.
            m_StarsDoubledPurchased.SetValue(true);
            m_StarsDoubledPurchased.Save();
        }

        public bool HasPurchasedStarsDoubled()
        {
            return m_StarsDoubledPurchased.GetValue();
        }

        /// <summary>
        /// Hides rather than overrides the base Initialize, so a call through a BasePlayerProfile
        /// reference runs the base version and leaves these fields null. The base receives the
        /// password and salt first, then each field is created with its key, its default and its
        /// merge method.
        /// </summary>
        public new void Initialize()
        {
            base.Initialize(c_CypherPassword, c_CypherSalt);

            m_BestScore = new IntPlayerPrefsField("BestScore", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_SoftCurrency = new IntPlayerPrefsField("SoftCurrency", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_SoftCurrencyLifetime = new IntPlayerPrefsField("SoftCurrencyLifetime", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_GamesPlayed = new IntPlayerPrefsField("GamesPlayed", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            m_WheelsLifetime = new IntPlayerPrefsField("WheelsLifetime", 0, PlayerPrefsField<int>.MergeMethod.Replace);
            // The defaults give a new player the Ball object skin and the Stripes environment,
            // both unlocked and current; these names must match skins in the lists, or
            // GetSkinByName throws on them.
            m_UnlockedObjectSkins = new PlayerPrefsField<List<string>>("UnlockedObjectSkins", new List<string> { "Ball" }, PlayerPrefsField<List<string>>.MergeMethod.Replace);
            m_CurrentObjectSkin = new StringPlayerPrefsField("CurrentObjectSkin", "Ball", PlayerPrefsField<string>.MergeMethod.Replace);
            m_UnlockedEnvironmentSkins = new PlayerPrefsField<List<string>>("UnlockedEnvironmentSkins", new List<string> { "Stripes" }, PlayerPrefsField<List<string>>.MergeMethod.Replace);
            m_NewEnvironmentSkins = new PlayerPrefsField<List<string>>("NewEnvironmentSkins", new List<string>(), PlayerPrefsField<List<string>>.MergeMethod.Replace);
            m_CurrentEnvironmentSkin = new StringPlayerPrefsField("CurrentEnvironmentSkin", "Stripes", PlayerPrefsField<string>.MergeMethod.Replace);

            m_StarsDoubledPurchased = new BoolPlayerPrefsField("StarsDoubledPurchased", false, PlayerPrefsField<bool>.MergeMethod.Replace);

            // The key differs from the field name; changing it would reset every player to the
            // default of 0.
            m_LastWheelTimeStamp = new IntPlayerPrefsField("LastGiftTimeStamp", 0, PlayerPrefsField<int>.MergeMethod.Replace);
        }
    }
}
