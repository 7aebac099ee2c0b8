/*
 * Holds the game's fixed tags and tuning values, chooses easy or hard starting values from the
 * player's saved best score, and keeps the active object skin and environment skin merged into one
 * ready skin per side. SetObjectSkin and SetEnvironmentSkin each store their skin and then call
 * BuildCurrentSkins. The per-side pair is only built once both skins have been set, so
 * GetObjectSkin needs both setters to have run first. Switching environments unloads the old
 * environment skin before the new one is loaded.
 */
using DorreMex.Framework.Math;
using System;
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    public static class GameRules
    {
        public const string DeathZoneTag = "DeathZone";
        public const string PlayerTag = "Player";
        public const string StarTag = "Star";
        public const string TutorialZoneTag = "TutorialZone";
        public const string TutorialHelperTag = "HelperZone";

        /// <summary>
        /// GetOppositeZoneTag swaps entry 0 and entry 1 and throws for any other string. The
        /// comparison is ordinal and case-sensitive, and a null tag throws before either
        /// comparison.
        /// </summary>
        public static readonly string[] ZoneTags = { "LeftZone", "RightZone" };

        static CompleteObjectSkin[] _CurrentSkins;
        static ObjectSkin _CurrentObjectSkin;
        static EnvironmentSkin _CurrentEnvironmentSkin;

        public static string GetOppositeZoneTag(string tag)
        {
            if(tag.Equals(ZoneTags[0]))
            {
                return ZoneTags[1];
            }
            if(tag.Equals(ZoneTags[1]))
            {
                return ZoneTags[0];
            }
            throw new Exception("Unrecognized zone tag");
        }

        public static Sides GetOppositeSide(Sides side)
        {
            return (side == Sides.Left) ? Sides.Right : Sides.Left;
        }

        const int HardModeCap = 100;
        const float EM_InitialSpawnInterval = 1.5f;
        const float EM_InitialGravity = 1;
        const float HM_InitialSpawnInterval = 0.5f;
        const float HM_InitialGravity = 1.5f;

        /// <summary>
        /// Read from the profile on every access, so it flips as soon as the best score reaches
        /// 100. For example, a best score of 99 gives a 1.5 s interval and gravity 1, and a best
        /// score of 100 gives 0.5 s and gravity 1.5.
        /// </summary>
        public static bool HardMode
        {
            get { return PlayerProfile.GetInstance().BestScore >= HardModeCap; }
        }

        public static float InitialSpawnInterval
        {
            get{
                return HardMode ? HM_InitialSpawnInterval : EM_InitialSpawnInterval;
            }
        }

        public static float InitialGravity
        {
            get{
                return HardMode ? HM_InitialGravity : EM_InitialGravity;
            }
        }

        public static CompleteObjectSkin[] BuildCompleteSkin(ObjectSkin objectSkin)
        {
            return BuildCompleteSkin(objectSkin, _CurrentEnvironmentSkin);
        }

        public static CompleteObjectSkin[] BuildCompleteSkin(ObjectSkin objectSkin, EnvironmentSkin environmentSkin)
        {
            // Entry i is what GetObjectSkin returns for (Sides)i. The environment's ObjectColors
            // therefore needs at least two colors. Entry 0 takes the left store placement and
            // entry 1 takes the right one.
            CompleteObjectSkin[] completeSkins = new CompleteObjectSkin[2];
            for (int i = 0; i < 2; i++)
            {
                CompleteObjectSkin completeSkin = new CompleteObjectSkin();
                completeSkin.Color = environmentSkin.ObjectColors[i];
                completeSkin.SoundOK = objectSkin.SoundOK;
                completeSkin.SoundNOK = objectSkin.SoundNOK;
                completeSkin.VectorGraphics = objectSkin.VectorGraphics;
                completeSkin.AutoRotate = objectSkin.AutoRotate;
                completeSkin.RotateWithSwipe = objectSkin.RotateWithSwipe;
                completeSkin.StoreItemPosition = (i == 0) ? objectSkin.StoreItemLeftPosition : objectSkin.StoreItemRightPosition;
                completeSkin.StoreItemRotation = (i == 0) ? objectSkin.StoreItemLeftRotation : objectSkin.StoreItemRightRotation;
                completeSkins[i] = completeSkin;
            }
            return completeSkins;
        }

        public static void BuildCurrentSkins()
        {
            // Until both skins are set, _CurrentSkins keeps its previous value, which is null
            // before the first build.
            if(_CurrentObjectSkin != null && _CurrentEnvironmentSkin != null)
            {
                _CurrentSkins = BuildCompleteSkin(_CurrentObjectSkin, _CurrentEnvironmentSkin);
            }
        }

        public static void SetObjectSkin(ObjectSkin skin)
        {
            _CurrentObjectSkin = skin;
            BuildCurrentSkins();
        }

        public static void SetEnvironmentSkin(EnvironmentSkin skin)
        {
            // The previous skin is unloaded first, so passing the current skin again unloads it
            // and then reloads it.
            if(_CurrentEnvironmentSkin != null)
            {
                _CurrentEnvironmentSkin.Unload();
            }

            _CurrentEnvironmentSkin = skin;
            skin.Load();

            BuildCurrentSkins();
        }

        public static CompleteObjectSkin GetObjectSkin(Sides side)
        {
            return _CurrentSkins[(int)side];
        }

        public const int MinimumSpawnsBeforeRandomEvent = 3;
        public const int MaximumSpawnsBeforeRandomEvent = 10;
        public const int MinimumSpawnsBeforeFirstStar = 5;
        public const int MinimumSpawnsBeforeStar = 10;
        public const int MaximumSpawnsBeforeStar = 20;
        public const int c_SaveMeMinimumScore = 25;
        public const int c_MaxTutorialHelperCount = 5;
    }
}
