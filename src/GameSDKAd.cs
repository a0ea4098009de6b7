/*
 * Bridges to ad and SDK code on the Android side, as one persistent object reached through
 * Instance. Each SDK method looks up the current Unity activity and calls a Java method on it by
 * name. LoadOrShowRewardAd stores the reward action, and when OnSdkCallback is called it runs that
 * action 0.1 seconds later in a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// a GameObject, which can be created at any time giving it choice of behaviors on game.
/// this singleton is calling MonoBehaviour DontDestroyOnLoad
/// </summary>
public class GameSDKAd : MonoBehaviour
{
    private static GameSDKAd instance;

    public static GameSDKAd Instance { get => instance; }

    private Action rewardAdCallBack;

    private bool aotuShowRewardAd;

    public static void Create()
    {
        if (instance == null)
        {
            // AddComponent runs Awake at once, which names the object, keeps it across scenes and
            // sets instance, so this assignment repeats the same value.
            instance = new GameObject().AddComponent<GameSDKAd>();
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        gameObject.name = "GameSDKAd";
        if (instance == null)
        {
            instance = this;
        }
    }

    protected void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void waitRunAction(float waitTime, Action rewardAdBC)
    {
        StartCoroutine(_waitAction(waitTime, rewardAdBC));
    }

    IEnumerator _waitAction(float waitTime, Action rewardAdBC)
    {
        yield return new WaitForSeconds(waitTime);
        rewardAdBC?.Invoke();
    }

    #region CALL SDK METHOD

    //initialize SDK
    public void InitGameSdk()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("InitGameSdk");
    }

    //SDK load and  show ad
    public void LoadOrShowRewardAd(Action rewardAdBC)
    {
        rewardAdCallBack = rewardAdBC;
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("LoadOrShowRewardAd");
    }

    public void LoadOrShowBannerAd()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("LoadOrShowBannerAd");
    }
    #endregion

    //sdk Callback ad action
    public void OnSdkCallback()
    {
        // The stored action is not cleared, so each later OnSdkCallback runs it again unless a new
        // LoadOrShowRewardAd replaces it.
        if(rewardAdCallBack!=null)
         waitRunAction(0.1f, rewardAdCallBack);
    }
}
