/*
 * On Awake, collects the transform of each child with a MeshRenderer, keyed by object name, and
 * logs one tab-separated line per entry with its name and world x, y and z.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ExportCoordinates : MonoBehaviour
{

	public Dictionary<string, Transform> cubes;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void Awake ()
	{
		cubes = new Dictionary<string, Transform> ();
		MeshRenderer[] elts = GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer elt in elts) {
			// Two such children with the same name make Add throw, which ends Awake before
			// anything is logged.
			cubes.Add (elt.name, elt.transform);
		}

		StringBuilder sb = new StringBuilder ();
		foreach (KeyValuePair<string, Transform> kvp in cubes) {
			sb.AppendFormat ("{0}\t{1}\t{2}\t{3}\n", kvp.Key, kvp.Value.position.x, kvp.Value.position.y, kvp.Value.position.z);
		}
		Debug.LogFormat (sb.ToString());

	}
	
}
