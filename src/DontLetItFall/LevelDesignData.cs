/*
 * Holds two tables of difficulty changes keyed by the number of counted spawns. GetNewRule picks
 * the easy or hard table from GameRules.HardMode on each call and returns the rule stored at that
 * count. Initialize must run before GetNewRule, or the tables are still null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    public class LevelDesignData
    {
        static Dictionary<int, Item> m_EasyData;
        static Dictionary<int, Item> m_HardData;

        /// <summary>
        /// Parameters are boxed values that SpawnZone.AddGameAlterer unboxes to exact types.
        /// SpawnDelay, Gravity and PatternChangeSpeed need a float, PatternAdd needs an int count
        /// and then a float delay, and ChangeX needs an int mode. That is why the literals carry
        /// the f suffix: a boxed int or double would fail to unbox as float.
        /// </summary>
        private struct Item
        {
            public LevelDesignElementType Type;
            public object[] Parameters;

            public Item(LevelDesignElementType type, object[] parameters)
            {
                Type = type;
                Parameters = parameters;
            }
        }
        
        public static void Initialize()
        {
            Dictionary<int, Item> data;
            
            data = new Dictionary<int, Item>();
            // Each key can hold only one rule, and Dictionary.Add throws on a repeated key. For
            // example, the 3rd counted spawn shortens the delay from 1.5 s to 1.25 s.
            data.Add(3, new Item(LevelDesignElementType.SpawnDelay, new object[] { 1.25f }));
            data.Add(6, new Item(LevelDesignElementType.SpawnDelay, new object[] { 1f }));
            data.Add(9, new Item(LevelDesignElementType.SpawnDelay, new object[] { 0.75f }));
            data.Add(13, new Item(LevelDesignElementType.SpawnDelay, new object[] { 0.5f }));
            data.Add(19, new Item(LevelDesignElementType.Gravity, new object[] { 1.5f }));
            data.Add(25, new Item(LevelDesignElementType.PatternAdd, new object[] { 2, 0.3f }));
            data.Add(40, new Item(LevelDesignElementType.PatternAdd, new object[] { 3, 0.3f }));
            // Mode 1 is UntilNextChange and mode 2 at key 100 is Random in
            // LDE_ChangeX.ChangeXMode.
            data.Add(55, new Item(LevelDesignElementType.ChangeX, new object[] { 1 }));
            data.Add(70, new Item(LevelDesignElementType.PatternAdd, new object[] { 4, 0.3f }));
            data.Add(85, new Item(LevelDesignElementType.Gravity, new object[] { 2f }));
            data.Add(100, new Item(LevelDesignElementType.ChangeX, new object[] { 2 }));
            data.Add(115, new Item(LevelDesignElementType.SpawnDelay, new object[] { 0.4f }));
            data.Add(130, new Item(LevelDesignElementType.Gravity, new object[] { 2.5f }));
            data.Add(145, new Item(LevelDesignElementType.PatternChangeSpeed, new object[] { 0.2f }));
            data.Add(160, new Item(LevelDesignElementType.SpawnDelay, new object[] { 0.3f }));
            data.Add(175, new Item(LevelDesignElementType.Gravity, new object[] { 3f }));
            data.Add(200, new Item(LevelDesignElementType.Gravity, new object[] { 3.5f }));

            m_EasyData = data;

            // The hard table starts at 25 because hard mode's starting values, a 0.5 s interval
            // and gravity 1.5, already equal what the easy table reaches at keys 13 and 19. From
            // key 25 on, both tables hold the same entries.
            data = new Dictionary<int, Item>();
            data.Add(25, new Item(LevelDesignElementType.PatternAdd, new object[] { 2, 0.3f }));
            data.Add(40, new Item(LevelDesignElementType.PatternAdd, new object[] { 3, 0.3f }));
            data.Add(55, new Item(LevelDesignElementType.ChangeX, new object[] { 1 }));
            data.Add(70, new Item(LevelDesignElementType.PatternAdd, new object[] { 4, 0.3f }));
            data.Add(85, new Item(LevelDesignElementType.Gravity, new object[] { 2f }));
            data.Add(100, new Item(LevelDesignElementType.ChangeX, new object[] { 2 }));
            data.Add(115, new Item(LevelDesignElementType.SpawnDelay, new object[] { 0.4f }));
            data.Add(130, new Item(LevelDesignElementType.Gravity, new object[] { 2.5f }));
            data.Add(145, new Item(LevelDesignElementType.PatternChangeSpeed, new object[] { 0.2f }));
            data.Add(160, new Item(LevelDesignElementType.SpawnDelay, new object[] { 0.3f }));
            data.Add(175, new Item(LevelDesignElementType.Gravity, new object[] { 3f }));
            data.Add(200, new Item(LevelDesignElementType.Gravity, new object[] { 3.5f }));

            m_HardData = data;
        }

        /// <summary>
        /// Counts without an entry return false with a placeholder type and null parameters, so
        /// callers must check the result before using them.
        /// </summary>
        public static bool GetNewRule(int count, out LevelDesignElementType type, out object[] parameters)
        {
            Dictionary<int, Item> data = GameRules.HardMode ? m_HardData : m_EasyData;
            if (data.ContainsKey(count))
            {
                Item i = data[count];
                type = i.Type;
                parameters = i.Parameters;
                return true;
            }
            else
            {
                type = LevelDesignElementType.ChangeX;
                parameters = null;
                return false;
            }
        }
    }
}
