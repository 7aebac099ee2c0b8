/*
 * Simple mutable pair holders: GenericPair carries two independently typed values, and Pair adds
 * swapping and printing for two values of one type.
 */
namespace DorreMex.Framework.PatternsAndStructures
{
    public class GenericPair<T, U>
    {
        public GenericPair() { }

        public GenericPair(T first, U second)
        {
            this.First = first;
            this.Second = second;
        }
        
        /// <summary>
        /// Copies the two values only; for reference types, both pairs then point at the same
        /// objects.
        /// </summary>
        public GenericPair(GenericPair<T, U> pair) : this(pair.First, pair.Second) { }

        public T First { get; set; }
        public U Second { get; set; }
    }

    public class Pair<T> : GenericPair<T, T>
    {
        public Pair(T first, T second) : base(first, second) { }

        public Pair(Pair<T> pair) : base(pair) { }

        /// <summary>
        /// Returns a new pair and leaves this one unchanged: (1,2) gives (2,1).
        /// </summary>
        public Pair<T> Reverse()
        {
            return new Pair<T>(Second, First);
        }

        public void ReverseInPlace()
        {
            T temp = First;
            First = Second;
            Second = temp;
        }

        public override string ToString()
        {
            return "(" + First + "," + Second + ")";
        }

        /// <summary>
        /// For a Pair&lt;int&gt; holding (1,2) this yields new Pair&lt;System.Int32&gt;(1,2), since
        /// typeof(T).ToString() gives the full type name.
        /// </summary>
        public string GetInstanciationString()
        {
            return "new Pair<" + typeof(T).ToString() + ">(" + First + "," + Second + ")";
        }
    }
}
