/*
 * Formats a time in seconds as text: countdowns rounded up to whole seconds, elapsed timers
 * rounded down with optional hundredths in a half-size rich-text tag, and signed differences in
 * seconds.
 */
using UnityEngine;

public static class TimerUtil
{
    public static string CountdownToString(float elapsed)
    {
        if (elapsed <= 0)
            elapsed = 0;

        // Rounds up, so 65.2 seconds shows as "1:06" and negative input shows "0:00".
        int sec = Mathf.CeilToInt(elapsed);
        int min = sec / 60;
        sec -= 60 * min;

        return min + ":" + (sec > 9 ? "" : "0") + sec;
    }

    public static string TimerToString(float elapsed, bool showMs)
    {
        int sec = Mathf.FloorToInt(elapsed);
        // 75.437 gives sec 75 and ms 43, which produces "1:15<size=50%>43</size>".
        int ms = Mathf.FloorToInt(100 * (elapsed - sec));
        int min = sec / 60;
        sec -= 60 * min;

        string txt = min + ":" + (sec > 9 ? "" : "0") + sec;

        if (showMs)
            txt += "<size=50%>" + (ms > 9 ? "" : "0") + ms + "</size>";

        return txt;
    }

    /// <summary>
    /// Zero gets no sign; -2.5 becomes "-2" and, with hundredths,
    /// "&lt;size=50%&gt;50&lt;/size&gt;".
    /// </summary>
    public static string SecsToString(float secs, bool showMs)
    {
        string txt = "";

        if (secs < 0)
        {
            txt = "-";
            secs *= -1;
        }
        else if (secs > 0) txt = "+";

        int sec = Mathf.FloorToInt(secs);
        int ms = Mathf.FloorToInt(100 * (secs - sec));

        txt += sec;

        if (showMs)
            txt += "<size=50%>" + (ms > 9 ? "" : "0") + ms + "</size>";

        return txt;
    }
}
