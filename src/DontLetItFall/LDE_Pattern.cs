/*
 * Collects spawn patterns as pairs of object count and delay. Once at least one pattern exists,
 * the zone may pick this element as a random event, and it then fires one pattern chosen at
 * random. The list is created in Reset, so Reset must run before AddNewPattern.
 */
using DorreMex.Framework.Math;
using System.Collections.Generic;

namespace DorreMex.DontLetItFall
{
    public class LDE_Pattern : LevelDesignElement
    {
        List<PatternData> m_AllowedPatterns;

        public LDE_Pattern(SpawnZone zone, List<LevelDesignElement> spawnZoneList) : base(zone, spawnZoneList)
        {
        }

        public void AddNewPattern(int spawnCount, float delayBetweenSpawns)
        {
            m_AllowedPatterns.Add(new PatternData(spawnCount, delayBetweenSpawns));
        }

        /// <summary>
        /// Only patterns already in the list are changed. A pattern added later keeps the delay it
        /// was given.
        /// </summary>
        public void ChangePatternSpeed(float delayBetweenSpawns)
        {
            for(int i = 0; i < m_AllowedPatterns.Count; i++)
            {
                m_AllowedPatterns[i].DelayBetweenSpawns = delayBetweenSpawns;
            }
        }

        private class PatternData
        {
            public float DelayBetweenSpawns;
            public int SpawnCount;

            public PatternData(int spawnCount, float delayBetweenSpawns)
            {
                DelayBetweenSpawns = delayBetweenSpawns;
                SpawnCount = spawnCount;
            }
        }

        public override void Reset()
        {
            m_AllowedPatterns = new List<PatternData>();
        }

        public override void Apply()
        {
            // Duplicate patterns raise their chance of being chosen. SpawnZone spreads the burst
            // over its following timer ticks.
            PatternData data = m_AllowedPatterns[LehmerRandom.GlobalInstance.Range(0, m_AllowedPatterns.Count)];
            m_SpawnZone.ShootPattern(data.DelayBetweenSpawns, data.SpawnCount);
        }

        public override bool CanBeRolled()
        {
            return (m_AllowedPatterns.Count > 0);
        }
    }
}
