using System;
using System.Reflection;
using UnityEngine;

namespace DorreMex.Framework.EditorTools
{
    /// <summary>
    /// Marks a method taking an int so the editor offers the given enum's names for it in UI
    /// events.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EnumActionAttribute : PropertyAttribute
    {
        public Type EnumType { get; private set; }

        public EnumActionAttribute(Type enumType)
        {
            EnumType = enumType;
        }
    }

    /// <summary>
    /// On a string field holding a Resources path: Load fills the named field with that asset.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LoadOnDemandAttribute : PropertyAttribute
    {
        public string FieldName { get; private set; }

        public LoadOnDemandAttribute(string fieldName)
        {
            FieldName = fieldName;
        }
    }

    /// <summary>
    /// A ScriptableObject whose heavy assets are only loaded while it is in use.
    /// </summary>
    public class ScriptableObjectExtended : ScriptableObject
    {
        private const BindingFlags c_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The asset's name, the key it is saved under.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Fills every LoadOnDemand target from Resources.
        /// </summary>
        public void Load()
        {
            foreach (FieldInfo field in GetType().GetFields(c_Fields))
            {
                LoadOnDemandAttribute attribute = field.GetCustomAttribute<LoadOnDemandAttribute>();
                if (attribute != null)
                {
                    FieldInfo target = GetType().GetField(attribute.FieldName, c_Fields);
                    target.SetValue(this, Resources.Load<UnityEngine.Object>((string)field.GetValue(this)));
                }
            }
        }

        /// <summary>
        /// Lets go of every LoadOnDemand target.
        /// </summary>
        public void Unload()
        {
            foreach (FieldInfo field in GetType().GetFields(c_Fields))
            {
                LoadOnDemandAttribute attribute = field.GetCustomAttribute<LoadOnDemandAttribute>();
                if (attribute != null)
                {
                    GetType().GetField(attribute.FieldName, c_Fields).SetValue(this, null);
                }
            }
        }
    }
}
