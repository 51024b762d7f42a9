/*
 * Gives each MonoBehaviour subclass one shared instance. The Instance getter uses the stored
 * instance first, then one found in the scene, then a new GameObject carrying T. Only on that lazy
 * path does it mark the object DontDestroyOnLoad and call Init, so an instance that Awake stored
 * earlier skips both.
 */
using UnityEngine;

namespace EvtaRen
{
	public abstract class MonoSingleton< T > : MonoBehaviour
									where T : MonoSingleton<T>
	{
		protected static T m_Instance = null;
		
		public static T Instance
		{
			get
			{
				if (m_Instance == null)
				{
                    m_Instance = FindObjectOfType(typeof(T)) as T;

                    if (m_Instance == null)
					{
                        m_Instance = new GameObject("Singleton of " + typeof(T).ToString(), typeof(T)).GetComponent<T>();
                    }
					
					DontDestroyOnLoad(m_Instance.gameObject);
                    m_Instance.Init();
                }

				return m_Instance;
			}
		}
		
		protected MonoSingleton() 
		{
		}

        void Awake()
        {
            if (m_Instance == null)
            {
                m_Instance = this as T;
            }
        }

        public virtual void Init()
        {
        }

        private void OnApplicationQuit()
		{
			m_Instance = null;
		}
	}
}
