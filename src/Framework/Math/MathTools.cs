using System.Collections.Generic;

namespace DorreMex.Framework.Math
{
    public static class MathTools
    {
        #region Public methods

        /// <summary>
        /// An integer from min included to max excluded, more likely near the middle: the mean of
        /// three uniform draws.
        /// </summary>
        public static int RandomGaussianRange(int min, int max, LehmerRandom random)
        {
            float mean = (random.Range(0f, 1f) + random.Range(0f, 1f) + random.Range(0f, 1f)) / 3f;
            int value = min + (int)(mean * (max - min));
            return value < max ? value : max - 1;
        }

        /// <summary>
        /// count different elements of the list, in random order. The list itself is not changed.
        /// </summary>
        public static List<T> GetRandomNonDuplicates<T>(List<T> list, int count, LehmerRandom random)
        {
            List<T> pool = new List<T>(list);
            List<T> result = new List<T>();
            for (int i = 0; i < count && pool.Count > 0; i++)
            {
                int index = random.Range(0, pool.Count);
                result.Add(pool[index]);
                pool.RemoveAt(index);
            }
            return result;
        }

        /// <summary>
        /// Picks one item, each with its probability; the probabilities add up to 1. Rounding that
        /// leaves the draw past the last sum gives the last item.
        /// </summary>
        public static T GetRandomElementFromWeightedList<T>(T[] items, float[] probabilities)
        {
            float draw = LehmerRandom.GlobalInstance.Range(0f, 1f);
            float sum = 0f;
            for (int i = 0; i < items.Length; i++)
            {
                sum += probabilities[i];
                if (draw < sum)
                {
                    return items[i];
                }
            }
            return items[items.Length - 1];
        }

        #endregion
    }
}
