/*
 * Defines the skin assets, environment looks and object looks, each kept in a ScriptableObject
 * list that can find a skin by name and return the skins in display order. Environment skins are
 * sorted by unlock level, object skins keep their authored order, and the wheel subset is copied
 * into a new list on each call.
 */
using System.Collections.Generic;
using UnityEngine;

using DorreMex.Framework.EditorTools;
using SVGImporter;
using System;

namespace DorreMex.DontLetItFall
{
    /// <summary>
    /// T must derive from ScriptableObjectExtended, which supplies the Name compared in
    /// GetSkinByName.
    /// </summary>
    public abstract class BaseSkinList<T> : ScriptableObject where T : ScriptableObjectExtended
    {
        public List<T> SkinList;

        public abstract List<T> GetOrderedSkinList();

        /// <summary>
        /// Linear scan that returns the first skin whose Name equals name; when none matches,
        /// including on an empty list, it throws instead of returning null, so callers must pass
        /// known names.
        /// </summary>
        public T GetSkinByName(string name)
        {
            for(int i = 0; i < SkinList.Count; ++i)
            {
                if(SkinList[i].Name == name)
                {
                    return SkinList[i];
                }
            }
            throw new Exception("Skin not found");
        }
    }

    public class EnvironmentSkin : ScriptableObjectExtended
    {
        /// <summary>
        /// Not serialized, so it isn't stored with the asset; the LoadOnDemand attribute below
        /// names this field as a string, so renaming the field breaks that link.
        /// </summary>
        [NonSerialized]
        public GameObject EnvironmentPrefab;
        [SerializeField, LoadOnDemand("EnvironmentPrefab")]
        private string m_EnvironmentPrefabPath;

        public GameObject PanelPrefab;
        public SVGAsset StoreIcon;
        public List<Color> ObjectColors;
        public Color ButtonOutlineColor;
        public Color ButtonContentColor;
        public Color TextColor;
        public Color ShopHeaderTextColor;
        public Color ShopHeaderBGColor;
        public Color CameraBackColor = Color.white;
        public Color SpikesColor;

        public int UnlockLevel;
    }

    public class EnvironmentSkinList : BaseSkinList<EnvironmentSkin>
    {
        public override List<EnvironmentSkin> GetOrderedSkinList()
        {
            // Sorts SkinList itself in place and returns it, so the stored order changes for every
            // holder of the list; List.Sort is not stable, so skins with equal UnlockLevel may
            // swap places.
            SkinList.Sort(Compare);
            return SkinList;
        }

        private int Compare(EnvironmentSkin a, EnvironmentSkin b)
        {
            // Ascending by UnlockLevel: a at 2 and b at 5 give -3, so a comes first.
            return a.UnlockLevel - b.UnlockLevel;
        }
    }

    public class CompleteObjectSkin
    {
        public Color Color;
        public SVGAsset VectorGraphics;
        public AudioClip SoundOK;
        public AudioClip SoundNOK;

        public bool AutoRotate;
        public bool RotateWithSwipe;
        public Vector2 StoreItemPosition;
        public float StoreItemRotation;
    }

    public class ObjectSkin : ScriptableObjectExtended
    {
        public bool AutoRotate = true;
        public bool RotateWithSwipe = true;
        /// <summary>
        /// Private without SerializeField, so Unity keeps it out of the asset; it holds a price
        /// only after SetStarPrice runs and reads 0 before that.
        /// </summary>
        private int m_StarPrice;
        public Vector2 StoreItemLeftPosition = new Vector2(-22.3f,3.1f);
        public Vector2 StoreItemRightPosition = new Vector2(24.1f, -16f);
        public float StoreItemLeftRotation = 12.595f;
        public float StoreItemRightRotation = -32.856f;
        public SVGAsset VectorGraphics;
        public AudioClip SoundOK;
        public AudioClip SoundNOK;

        public UnlockType UnlockMethod;

        public void SetStarPrice(int price)
        {
            m_StarPrice = price;
        }

        public int GetStarPrice()
        {
            return m_StarPrice;
        }
    }

    public class ObjectSkinList : BaseSkinList<ObjectSkin>
    {
        public override List<ObjectSkin> GetOrderedSkinList()
        {
            return SkinList;
        }

        /// <summary>
        /// Returns a fresh list in SkinList order, so callers may remove entries without changing
        /// the asset's list.
        /// </summary>
        public List<ObjectSkin> GetWheelSkins()
        {
            List<ObjectSkin> result = new List<ObjectSkin>();
            for (int i = 0;i<SkinList.Count; ++i)
            {
                if (SkinList[i].UnlockMethod == UnlockType.Wheel)
                {
                    result.Add(SkinList[i]);
                }
            }
            return result;
        }
    }
}
