// Stand-in for the Android activity and its ad SDK (not the real ones): each call prints
// "ad: NAME"; after a reward ad the activity reports back by sending OnSdkCallback to the object
// named GameSDKAd, as the real activity does.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public void Dispose() { }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("ad: " + methodName);
            if (methodName != "LoadOrShowRewardAd") return;
            var target = GameObject.Find("GameSDKAd");
            if (target) foreach (var c in Engine.Components(target)) Engine.Send(c, "OnSdkCallback");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        /// <summary>Only UnityPlayer.currentActivity: the stand-in activity.</summary>
        public T GetStatic<T>(string fieldName) where T : class =>
            className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? new AndroidJavaObject() as T : null;
    }
}
