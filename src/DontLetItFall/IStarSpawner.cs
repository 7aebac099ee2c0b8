namespace DorreMex.DontLetItFall
{
    /// <summary>
    /// Where rewarded stars fly to; each star reports its arrival.
    /// </summary>
    public interface IStarSpawner
    {
        void StarReachedDestination(RewardedStarBehaviour star);
    }
}
