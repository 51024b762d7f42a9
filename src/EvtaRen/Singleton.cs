/*
 * Holds one T per type, created when Singleton<T> initializes and returned by Instance.
 */
namespace EvtaRen{
	public class Singleton< T > where T : new()
	{
		protected Singleton(){
		}
		
		protected static T instance = new T();
		
		public static T Instance
		{
			get{ return instance; } 
		}
	}

}
