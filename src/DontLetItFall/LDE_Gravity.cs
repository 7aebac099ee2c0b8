/*
 * Keeps the gravity value that the spawn zone hands to each object it spawns afterwards. Reset
 * restores the easy or hard initial gravity, and this element is never picked as a random event.
 */
using System.Collections.Generic;

namespace DorreMex.DontLetItFall
{
    public class LDE_Gravity : LevelDesignElement
    {
        float m_Gravity;

        public LDE_Gravity(SpawnZone zone, List<LevelDesignElement> spawnZoneList) : base(zone, spawnZoneList)
        {
        }

        public void ChangeGravity(float gravity)
        {
            m_Gravity = gravity;
            Apply();
        }

        public override void Reset()
        {
            ChangeGravity(GameRules.InitialGravity);
        }

        public override void Apply()
        {
            m_SpawnZone.ChangeGravity(m_Gravity);
        }

        public override bool CanBeRolled()
        {
            return false;
        }
    }
}
