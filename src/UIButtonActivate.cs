using UnityEngine;

/// <summary>
/// Very simple script that can be used to activate or deactivate a target object when clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	/// <summary>
	/// A null target is ignored; every click applies the same state.
	/// </summary>
	void OnClick () { if (target != null) NGUITools.SetActive(target, state); }
}
