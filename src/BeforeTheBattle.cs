/*
 * Plays a queue of alpha and scale tween pairs one after another, starting the next pair when the
 * current pair's alpha tween finishes. When the queue runs out it fires OnFinish first, then hides
 * every element and this object.
 */
using UnityEngine;

public class BeforeTheBattle : MonoBehaviour
{
    public BElement[] mPlayQueue;
    public Callback OnFinish;

    [System.Serializable]
    public class BElement
    {
        public TweenAlpha alpha;
        public TweenScale scale;
    }

    int _mIndex = 0;//顺序
    bool _bForward = true;
    public void Play(bool forward)
    {
        // Resetting the index means calling Play again replays the queue from the first element.
        _mIndex = 0;
        _bForward = forward;
        Play(_mIndex, _bForward);
    }

    private void Play(int index, bool forward)
    {
        //已经完成
        if (mPlayQueue.Length <= index)
        {
            if(OnFinish != null)
            {
                OnFinish();
            }
            OnAllTweenFinish();
            return;
        }

        // The handler is added as one-shot, so it is removed after firing and repeated plays don't
        // stack callbacks; only the alpha tween drives progress through the queue.
        EventDelegate.Add(mPlayQueue[index].alpha.onFinished, OnTweenerFinish, true);
        mPlayQueue[index].alpha.gameObject.SetActive(true);
        PlayBElement(mPlayQueue[index], forward);
    }

    private void OnTweenerFinish()
    {
        _mIndex++;
        Play(_mIndex, _bForward);
    }

    void OnAllTweenFinish()
    {
        foreach (BElement ie in mPlayQueue)
        {
            ie.alpha.gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 播放
    /// </summary>
    private void PlayBElement(BElement e, bool forward)
    {
        if (e.alpha != null)
        {
            e.alpha.ResetToBeginning();
            e.alpha.Play(forward);
        }

        if (e.scale != null)
        {
            e.scale.ResetToBeginning();
            e.scale.Play(forward);
        }
    }
}
