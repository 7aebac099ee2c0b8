/*
 * Creates one T on the first read of Instance and returns that same object from then on.
 */
namespace DorreMex.Framework.PatternsAndStructures
{
	public class Singleton <T> where T : class, new()
	{
		private static T instance;

		protected Singleton()
		{
		}

		public static T Instance
		{
			get
			{
				if (instance == null)
					instance = new T();

				return instance;
			}
		}
	}
}
