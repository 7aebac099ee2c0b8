/*
 * Keeps the normal delay between spawns and pushes it into the spawn zone. Reset starts from the
 * easy or hard initial interval, and this element is never picked as a random event.
 */
using System.Collections.Generic;

namespace DorreMex.DontLetItFall
{
    public class LDE_Delay : LevelDesignElement
    {
        float m_DelayBetweenSpawns;

        public LDE_Delay(SpawnZone zone, List<LevelDesignElement> spawnZoneList) : base(zone, spawnZoneList)
        {
        }

        public void ChangeDelay(float delay)
        {
            m_DelayBetweenSpawns = delay;
            Apply();
        }

        public override void Reset()
        {
            ChangeDelay(GameRules.InitialSpawnInterval);
        }

        /// <summary>
        /// SpawnZone also calls this after a pattern's last object, which restores the normal
        /// interval that ShootPattern had overwritten.
        /// </summary>
        public override void Apply()
        {
            m_SpawnZone.ChangeSpeed(m_DelayBetweenSpawns);
        }

        public override bool CanBeRolled()
        {
            return false;
        }
    }
}
