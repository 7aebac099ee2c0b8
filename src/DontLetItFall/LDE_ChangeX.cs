/*
 * Moves the spawn zone's horizontal spawn point. In UntilNextChange mode it moves only when the
 * zone picks it as a random event, and the new position always differs from the old one. In Random
 * mode it moves after every counted spawn and may land on the same spot.
 */
using System.Collections.Generic;

namespace DorreMex.DontLetItFall
{
    public class LDE_ChangeX : LevelDesignElement
    {
        public enum ChangeXMode
        {
            Disabled,
            UntilNextChange,
            Random
        }

        ChangeXMode m_Mode;

        public LDE_ChangeX(SpawnZone zone, List<LevelDesignElement> spawnZoneList) : base(zone, spawnZoneList)
        {
        }

        public void ChangeMode(ChangeXMode mode)
        {
            // The mode applies at once only when leaving Disabled. For example, going from
            // UntilNextChange to Random applies nothing now, and the next counted spawn moves the
            // point.
            bool activateOnApply = m_Mode == ChangeXMode.Disabled && mode != ChangeXMode.Disabled;
            m_Mode = mode;

            if (activateOnApply)
            {
                Apply();
            }
        }

        public override void Reset()
        {
            m_Mode = ChangeXMode.Disabled;
        }

        public override void Apply()
        {
            m_SpawnZone.ChangeXSpawn(m_Mode == ChangeXMode.Random);
        }

        /// <summary>
        /// Random mode is left out of random rolls because it already moves on every counted spawn.
        /// </summary>
        public override bool CanBeRolled()
        {
            return (m_Mode == ChangeXMode.UntilNextChange);
        }

        public override void ObjectSpawned()
        {
            if(m_Mode == ChangeXMode.Random)
            {
                Apply();
            }
        }
    }
}
