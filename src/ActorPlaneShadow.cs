/*
 * Keeps one persistent shadow object that follows the main camera and publishes the
 * projected-shadow direction to shaders through the global _ProjectDir vector. Awake registers the
 * singleton and sets the default direction, and the static open flag switches the component on or
 * off.
 */
using System;
using UnityEngine;

public class ActorPlaneShadow : MonoBehaviour
{
    static bool _open = false;

    public static bool open
    {
        get { return _open; }
        set
        {
            // The instance is toggled only when the flag actually changes, but the flag is stored
            // even when no instance exists yet.
            if (value != _open)
            {
				if(GetInstance()!=null)
                	GetInstance().enabled = value;
            }
            _open = value;
        }
    }
    public static ActorPlaneShadow GetInstance()
    {
        return _instance;
    }

    static ActorPlaneShadow _instance;

    /// <summary>
    /// 获取阴影方向
    /// </summary>
    public static Vector3 ShadowDirection
    {
        get;
        private set;
    }

    /// <summary>
    /// 设置阴影方向
    /// </summary>
    public static void SetShadowDirection(Vector3 dir)
    {
        Shader.SetGlobalVector("_ProjectDir", dir);
        ShadowDirection = dir;
    }

    void Awake()
    {
        _open = true;
        _instance = this;
        // The default direction is (0, -1, 1) normalised, about (0, -0.707, 0.707).
        SetShadowDirection(Vector3.Normalize(Vector3.down + Vector3.forward));
        DontDestroyOnLoad(gameObject);
    }



    void Update()
    {
        Camera mainCamera = Camera.main;
        if (mainCamera != null)
        {
            // The object sits 10 units ahead of the camera and one unit below its view axis.
            transform.position = mainCamera.transform.position + mainCamera.transform.forward * 10f - mainCamera.transform.up;
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
