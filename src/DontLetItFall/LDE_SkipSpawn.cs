/*
 * Collects allowed skip counts. When the zone picks this element as a random event, it chooses one
 * count at random and the zone lets that many timer ticks pass without spawning. Reset empties the
 * list, so the element can only be rolled after AddAllowedSkipCount; a count added twice is picked
 * more often.
 */
using DorreMex.Framework.Math;
using System.Collections.Generic;

namespace DorreMex.DontLetItFall
{
    public class LDE_SkipSpawn : LevelDesignElement
    {
        List<int> m_AllowedSkipCounts;

        public LDE_SkipSpawn(SpawnZone zone, List<LevelDesignElement> spawnZoneList) : base(zone, spawnZoneList)
        {
        }

        public void AddAllowedSkipCount(int count)
        {
            m_AllowedSkipCounts.Add(count);
        }

        public override void Reset()
        {
            m_AllowedSkipCounts = new List<int>();
        }

        public override void Apply()
        {
            m_SpawnZone.SkipSpawn(m_AllowedSkipCounts[LehmerRandom.GlobalInstance.Range(0, m_AllowedSkipCounts.Count)]);
        }

        public override bool CanBeRolled()
        {
            return (m_AllowedSkipCounts.Count > 0);
        }
    }
}
