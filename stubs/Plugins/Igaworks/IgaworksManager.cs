// Stand-in for the IGAWorks analytics SDK: each call logs one line.
using UnityEngine;

public static class IgaworksManager
{
    public static void Init()
    {
        Debug.Log("Analytics: init");
    }

    public static void StartSession()
    {
        Debug.Log("Analytics: session start");
    }

    public static void EndSession()
    {
        Debug.Log("Analytics: session end");
    }

    public static void FirstTimeExperience(string name, string subName = "")
    {
        Debug.Log("Analytics: first time " + name + " " + subName);
    }

    public static void Retention(string name, string subName = "")
    {
        Debug.Log("Analytics: retention " + name + " " + subName);
    }

    public static void Buy(string productName, string subName)
    {
        Debug.Log("Analytics: buy " + productName + " " + subName);
    }
}
