/*
 * Persistent client singleton that holds the startup logo and sets canCloseLogo two seconds after
 * Start; CloseLoGo destroys the logo regardless of that flag.
 */
using UnityEngine;
using System.Collections;
/// <summary>
///客户端
/// </summary>
public class Client : MonoBehaviour
{
	public GameObject logo;
	public bool canCloseLogo = false;
	static Client _instance = null;
	
	public static Client Instance
	{
		get{ return _instance; }
	}
	
	void Start()
	{
		DontDestroyOnLoad(this);
		_instance = this;
		StartCoroutine(CanCloseLoGo());
	}
	
	IEnumerator CanCloseLoGo()
	{
		yield return new WaitForSeconds(2f);
		canCloseLogo = true;
	}
	
	public void CloseLoGo()
	{
		DestroyImmediate(logo);
		logo = null;
	}
}
