/*
 * On Start, if no object named PunSupportLogger is found, creates one that survives scene loads,
 * adds a SupportLogging component and hands it this traffic-stats flag.
 */
using UnityEngine;

public class SupportLogger : MonoBehaviour
{
    public bool LogTrafficStats = true;

    public void Start()
    {
        GameObject logger = GameObject.Find("PunSupportLogger");
        if (logger == null)
        {
            logger = new GameObject("PunSupportLogger");
            DontDestroyOnLoad(logger);
            SupportLogging supportLog = logger.AddComponent<SupportLogging>();
            supportLog.LogTrafficStats = this.LogTrafficStats;
        }
    }
}
