/*
 * Base for the spawn zone's difficulty features. The zone resets every registered element, tells
 * each one about counted spawns, and picks rollable ones as delayed random events that call Apply.
 */
using System.Collections.Generic;

namespace DorreMex.DontLetItFall
{
	public abstract class LevelDesignElement
	{
        protected SpawnZone m_SpawnZone;
        List<LevelDesignElement> spawnZoneList;

		/// <summary>
		/// Registers the element in the zone's list so it takes part in the zone's reset,
		/// notification and roll loops.
		/// </summary>
		public LevelDesignElement(SpawnZone zone, List<LevelDesignElement> spawnZoneList)
        {
            m_SpawnZone = zone;
			spawnZoneList.Add(this);
		}
		/// <summary>
		/// Only stores the list. The element is not added to it, and m_SpawnZone stays null.
		/// </summary>
		public LevelDesignElement(List<LevelDesignElement> spawnZoneList)
        {
			this.spawnZoneList = spawnZoneList;
		}
		public abstract bool CanBeRolled();
		public abstract void Reset();
		public abstract void Apply();

		/// <summary>
		/// Called after each counted spawn and does nothing unless overridden.
		/// </summary>
		public virtual void ObjectSpawned()
		{

		}
	}
}
