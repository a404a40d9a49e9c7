/*
 * Gives each component type T one persistent instance. A subclass calls InitSingleton, which
 * creates a GameObject named after T, adds T, marks it DontDestroyOnLoad and then calls
 * OnInitSingleton on it. While the component is being added, mInitializing makes both HasInstance
 * and SingletonNotCreated false, so a nested InitSingleton logs an error instead of building a
 * second object. Static fields are separate for each T.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : Component
{
	protected static void InitSingleton()
	{
		if( SingletonNotCreated )
		{
			mInitializing = true;

			GameObject singletonObj = new GameObject( typeof(T).ToString() +"_Instance" );
			singletonObj.AddComponent<T>();
			DontDestroyOnLoad( singletonObj );
		
			mInstance = singletonObj.GetComponent<T>();

			mInitializing = false;

			(mInstance as MonoSingleton<T>).OnInitSingleton();
		}
		else
		{
			Debug.LogError("MonoSingleton of type "+ typeof(T).ToString() +" has already been created!");
		}

	}
	
	// called on the new instance once it is created
	protected virtual void OnInitSingleton()
	{
	}

	// PUBLIC
	public static T Instance
	{
		get
		{
			return mInstance;
		}
	}

	public static bool HasInstance
	{
		get
		{
			return ( mInstance != null && !mInitializing );
		}
	}

	public static bool SingletonNotCreated
	{
		get
		{
			return ( mInstance == null && !mInitializing );
		}
	}

	// PRIVATE
	private static T mInstance = null;
	private static bool mInitializing = false;
}
