/*
 * Forwards usage statistics to a Java object on Android. InitializeMiStat must be called first: it
 * creates that shared object once and passes the channel, and until then every Record call does
 * nothing because the object is still null.
 */
using UnityEngine;

public class MiStatInterfaceBridge
{

    private static AndroidJavaObject miStatInterface;

    public static void InitializeMiStat(string channel)
    {
        //初始化
        if (null == miStatInterface)
        {
            miStatInterface = new AndroidJavaObject("com.dorrano.androidplugins.MiStatInterfaceBridge");
        }
        if (null != miStatInterface)
        {
            miStatInterface.Call("initializeMiStat", channel);
        }
    }


    public static void RecordPageStart(string pageName)
    {
        // Events recorded before initialization are dropped without error.
        if (null != miStatInterface) {
            miStatInterface.Call("recordPageStart", pageName);
        }
    }

    public static void RecordPageEnd()
    {
        if (null != miStatInterface) {
            miStatInterface.Call("recordPageEnd");
        }
    }

    public static void RecordCountEvent(string category, string keyName)
    {
        if (null != miStatInterface) {
            miStatInterface.Call("recordCountEvent", category, keyName);
        }
    }



}
