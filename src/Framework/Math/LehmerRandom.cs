namespace DorreMex.Framework.Math
{
    /// <summary>
    /// Lehmer (Park-Miller) generator: each state is the previous one times 48271, modulo 2^31 - 1.
    /// </summary>
    public class LehmerRandom
    {
        #region Attributes

        private const ulong c_Multiplier = 48271;
        private const ulong c_Modulus = 2147483647;

        private static readonly LehmerRandom s_GlobalInstance = new LehmerRandom((uint)System.Environment.TickCount);

        private ulong m_State;

        #endregion

        #region Public methods

        /// <summary>
        /// A seed of 0, or one that is a multiple of the modulus, would stick at 0; it is moved to 1.
        /// </summary>
        public LehmerRandom(uint seed)
        {
            m_State = seed % c_Modulus;
            if (m_State == 0)
            {
                m_State = 1;
            }
        }

        public static LehmerRandom GlobalInstance
        {
            get { return s_GlobalInstance; }
        }

        /// <summary>
        /// From min included to max excluded.
        /// </summary>
        public int Range(int min, int max)
        {
            return min + (int)(NextDouble() * (max - min));
        }

        public float Range(float min, float max)
        {
            return min + (float)NextDouble() * (max - min);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A value in [0, 1).
        /// </summary>
        private double NextDouble()
        {
            m_State = m_State * c_Multiplier % c_Modulus;
            return (m_State - 1) / (double)(c_Modulus - 1);
        }

        #endregion
    }
}
