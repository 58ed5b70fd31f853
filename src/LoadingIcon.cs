using UnityEngine;

public class LoadingIcon : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnLevelWasLoaded(int level)
	{
		// The icon is kept across a load of scene 1 only and destroyed on any other scene load.
		if(level != 1)
		{
			Destroy(gameObject);
		}
	}
}
