using UnityEngine;

/// <summary>
/// 自动根据添加的组件名自动在GameInitalize上添加对应组件
/// </summary>
public class AutoAddComponent : MonoBehaviour {

    public GameInit.GameInitAddComponentInfo[] ComponentInfo;
    
	// Use this for initialization
	void Awake () {
        // GameInit.instance must already be set when this Awake runs.
        GameInit.instance.AddComponents(ComponentInfo);
	}
}
