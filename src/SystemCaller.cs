/*
 * Bridges the game to native Android code through one shared instance. The constructor looks up
 * the Unity player class, its current activity and three more Java classes. The public methods
 * call named methods on that activity. Lookup failures are swallowed, so off Android the fields
 * stay null. The quit methods then fall back to Application.Quit, while the other calls catch the
 * error and return their default.
 */
using UnityEngine;

public class SystemCaller : SingletonNoMono<SystemCaller>
{
    // 为手机版提供调用
    private AndroidJavaClass mJavaClass;
    /// <summary>
    /// This is the current activity that every native call uses; null means no native side was
    /// found.
    /// </summary>
    private AndroidJavaObject mJavaObject;

    private AndroidJavaClass mOrderListClass;
    private AndroidJavaClass mUmengClass;
    private AndroidJavaClass mTelephoneClass;

    public SystemCaller()
    {
        try
        {
            mJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            mJavaObject = mJavaClass.GetStatic<AndroidJavaObject>("currentActivity");

            mOrderListClass = new AndroidJavaClass("com.Unity.Purchase.OrderItemMap");
            mUmengClass = new AndroidJavaClass("com.Funny.UMeng_SDK");
            mTelephoneClass = new AndroidJavaClass("com.Funny.TelephoneUtils");
        }
        catch (System.Exception)
        {
        }
    }
   
    public void ShowQuitPanel()
    {
        this.AndroidExit();
    }

    /// <summary>
    /// 直接退出
    /// </summary>
    public void AndroidExit()
    {
        if (mJavaObject == null)
        {
            Application.Quit();
            return;
        }
        // When a native activity exists, quitting is handed to its QuitGame method instead of
        // Application.Quit.
        mJavaObject.Call("QuitGame");
    }

    /// <summary>
    /// 确认退出的回调
    /// </summary>
    /// <param name="go"></param>
    private void OnQuitConfirm(GameObject go)
    {
        Application.Quit();
    }

    /// <summary>
    /// 退出游戏是否有广告界面
    /// </summary>
    /// <returns></returns>
    public int QuitGameCtr()
    {
        // This defaults to 1 when the native call fails, while IsAdvCallBack and IsAdvTableScreen
        // default to 0.
        int m_return = 1;
        try
        {
            m_return = mJavaObject.Call<int>("QuitGameCtr");  // 判断是否有退出游戏的广告界面
        }
        catch
        {

        }
        return m_return;
    }

    // 退出游戏
    public void QuitGame()
    {
        if (mJavaObject == null)
        {
            Application.Quit();
            return;
        }
        mJavaObject.Call("QuitGame");
    }
    //开启游戏，游戏退出广告
    public int IsAdvCallBack()
    {
        int m_return = 0;
        try
        {
            m_return = mJavaObject.Call<int>("IsAdvCallBack");  // 判断是否有退出的广告界面
        }
        catch
        {

        }
        return m_return;
    }
    public void ShowADPanel(string str)
    {
        try
        {
            // The string is passed unchanged to the native method, and any failure is ignored.
            mJavaObject.Call("ShowADPanel", str);
        }
        catch
        {

        }
    }

    /// 开启游戏后，游戏玩家没有完成本局游戏，在退出游戏界面再弹出广告
    public int IsAdvTableScreen()
    {
        int m_return = 0;
        try
        {
            m_return = mJavaObject.Call<int>("IsAdvTableScreen");  // 判断是否有退出的广告界面
        }
        catch
        {

        }
        return m_return;
    }
    public void ShowADTableScreen(string str)
    {
        try
        {
            mJavaObject.Call("ShowADTableScreen", str);
        }
        catch
        {

        }
    }

    public void VIBRATE()
    {
        try
        {
            // Any error from the native Shake call, including a null activity, is swallowed.
            mJavaObject.Call("Shake");
        }
        catch
        {

        }
    }
}
