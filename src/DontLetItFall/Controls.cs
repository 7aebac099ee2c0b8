using DorreMex.Framework.Controls;

namespace DorreMex.DontLetItFall
{
    /// <summary>
    /// Hands the player's swipes to the spawn zone, which sorts the oldest ball.
    /// </summary>
    public class Controls : IControllable
    {
        private readonly SpawnZone m_SpawnZone;

        public Controls(SpawnZone spawnZone)
        {
            m_SpawnZone = spawnZone;
        }

        public void OnSwipe(float direction, float verticalFactor)
        {
            m_SpawnZone.TrySort(direction, verticalFactor);
        }
    }
}
