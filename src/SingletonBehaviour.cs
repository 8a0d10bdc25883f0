/*
 * Holds one static instance per MonoBehaviour type, found lazily in the scene unless assigned.
 * With none or several candidates it returns null, logging an error for several.
 */
using UnityEngine;

public class SingletonBehaviour< T > where T : MonoBehaviour
{
	static T m_instance;

	public static T instance
	{
		get
		{
			if( m_instance == null )
			{
				// Find it in the scene hierarchy
				T[] transformedHandlers 	= GameObject.FindObjectsOfType(typeof(T)) as T[];
				
				if (transformedHandlers.Length > 1)
				{
					Debug.LogError("More than 1 singleton instance of type ["+typeof(T)+"] in scene!");
				}
				else if (transformedHandlers.Length > 0)
				{
					m_instance = transformedHandlers[0];
				}
			}
			
			return m_instance;
		}
		set
		{
			m_instance = value;
		}
	}
}
