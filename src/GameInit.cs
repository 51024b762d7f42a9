/*
 * Start runs the update check of the MXUpdater among the children, inactive ones included, or else
 * of the legacy Updater. Update does nothing until InitData is called. After that it polls the
 * chosen updater's CheckUpdateOver each frame. Once the check is over, it takes the next state
 * name from ChangeState and calls NeedDownLoadNewPacket. After a name is set, Update stops doing
 * anything.
 */
using System;
using UnityEngine;

/// <summary>
/// 游戏启动：先跑更新界面，数据可以加载后进入下一个状态
/// </summary>
public class GameInit : MonoBehaviour
{
    [Serializable]
    public class GameInitAddComponentInfo
    {
        public string mComponentName;   //组件类型名
    }

    public static GameInit instance;

    public bool UseLocalResource;
    public string mStateName = string.Empty;

    private bool mDataInited = false;
    private MXUpdater mUpdater;
    private Updater mLegacyUpdater;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        mUpdater = GetComponentInChildren<MXUpdater>(true);
        if (mUpdater != null)
        {
            mUpdater.CheckUpdate();
            return;
        }
        mLegacyUpdater = GetComponentInChildren<Updater>(true);
        if (mLegacyUpdater != null)
        {
            mLegacyUpdater.CheckUpdate();
        }
    }

    void Update()
    {
        // The state is chosen only once. If ChangeState returns an empty name, polling simply
        // continues on later frames.
        if (!mDataInited || !string.IsNullOrEmpty(mStateName))
            return;
        if (mUpdater != null && mUpdater.CheckUpdateOver())
        {
            mStateName = mUpdater.ChangeState();
            mUpdater.NeedDownLoadNewPacket();
        }
        else if (mLegacyUpdater != null && mLegacyUpdater.CheckUpdateOver())
        {
            mStateName = mLegacyUpdater.ChangeState();
            mLegacyUpdater.NeedDownLoadNewPacket();
        }
        if (!string.IsNullOrEmpty(mStateName))
        {
            Debug.Log("GameInit -> " + mStateName);
        }
    }

    //更新完成，数据可以加载了
    public void InitData()
    {
        mDataInited = true;
    }

    //在 GameInit 的对象上添加组件，已有的不重复添加
    public void AddComponents(GameInitAddComponentInfo[] infos)
    {
        if (infos == null)
            return;
        foreach (GameInitAddComponentInfo info in infos)
        {
            // Searches GameInit's own assembly first. Type.GetType then finds types elsewhere only
            // from an assembly-qualified name.
            Type type = typeof(GameInit).Assembly.GetType(info.mComponentName) ?? Type.GetType(info.mComponentName);
            if (type == null)
            {
                Debug.LogError("GameInit -> unknown component: " + info.mComponentName);
                continue;
            }
            // A component type already present is skipped, so repeated calls add nothing twice.
            if (gameObject.GetComponent(type) == null)
            {
                gameObject.AddComponent(type);
            }
        }
    }
}
