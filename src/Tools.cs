/*
 * Static helpers for time, text and UI resources. Server time is kept as an offset: SetServerTime
 * stores the server's Unix seconds minus the local clock in shiftTime, and GetWaitSec adds that
 * offset back, so countdowns follow the server. Other methods format seconds or dates as display
 * strings. Some measure or cut strings by a width in which multi-byte UTF-8 characters count
 * wider. cleanRichText and changeRichText strip or convert <font color> tags.
 */
using System;
using System.Collections;
using UnityEngine;

public class Tools {

    public static int getUnixTime {
        // Seconds since the Unix epoch in UTC, truncated to int.
        get { return (int)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds; }
    }

    /// <summary>
    /// Holds zero until SetServerTime is called; until then GetWaitSec uses the local clock
    /// unchanged.
    /// </summary>
    static public int shiftTime = 0;

    // server time - system time
    static public void SetServerTime(int serverTime)
    {
        // Example: the server sends 1000 while the local clock reads 990, so shiftTime becomes 10.
        shiftTime = serverTime - getUnixTime;
    }
	
	static public int GetWaitSec(int tend)
	{
        // Negative once tend has passed. With tend 1100, a local clock of 990 and shiftTime 10,
        // the result is 100.
        return tend - (getUnixTime + shiftTime);
	}

	static public string secToString(int waitSec)
	{
		if(waitSec < 0)
			return "";
		
		// Whole days are dropped: 90061 seconds (1 day, 1 h, 1 min, 1 s) gives 01:01:01.
		int totSec = waitSec % 86400;//整天之後
		
		//小時
		int hr = totSec / 3600;	
		
		int haveMinuteSec = totSec % 3600;
		
		//分鐘
		int min = haveMinuteSec / 60;
		
		int sec = haveMinuteSec % 60;
		
		return hr.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");
	}



    /// <summary>
    /// 取得字串長度，一中文漢字算 2 個字
    /// </summary>
    /// <param name="str">要統計的字串</param>
    /// <returns>長度也就是中文漢字 2個 也就是 4個字</returns>
    public static int GetStringLen(string str)
    {
        int len = 0;
        foreach (char c in str)
        {
            // Each UTF-16 char counts 1 when its UTF-8 form is one byte and 2 otherwise, so "ab漢"
            // gives 4.
            byte[] chr_ary = System.Text.Encoding.UTF8.GetBytes(new char[] { c });
            int chr_len = chr_ary.Length;

            len += (chr_len <= 1 ? 1 : 2);// 1個漢字 2字
        }

        return len;
    }

    /// <summary>
    /// 2018/12/3 依addday 增加讀取 得到今天的 yyyy-MM-dd
    /// </summary>
    /// <returns></returns>
    public static string GetTodayDate(int addday = 0)
    {
        // Uses the device's local clock, so the date follows the device time zone; addday -1 gives
        // yesterday.
        DateTime dt = DateTime.Now;
        dt = dt.AddDays(addday);
        return dt.ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// 2018/12/3 依addhr 增加國際時區或顯示區域時區(負數-就是西半部所在地 例如美國紐約EST 則是 -5 代表他們當地區今天的日期)
    /// </summary>
    /// <param name="addhr"></param>
    /// <returns></returns>
    public static string GetAreaTodayDate(int addhr=8)
    {
        // Starts from UTC, so the device time zone is ignored; the default of 8 gives the date at
        // UTC+8.
        DateTime dt = DateTime.UtcNow;
        dt = dt.AddHours(addhr);
        return dt.ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// 2019/8/20 依addhr 增加國際時區或顯示區域時區(負數-就是西半部所在地) 得到現在的 HH:mm:ss
    /// </summary>
    /// <returns></returns>
    public static string GetAreaNowTime(int addhr = 8)
    {
        // Uses the same UTC-plus-offset rule as GetAreaTodayDate and gives the 24-hour time in
        // that zone.
        DateTime dt = DateTime.UtcNow;
        dt = dt.AddHours(addhr);
        return dt.ToString("HH:mm:ss");
    }

    /// <summary>
    /// 2018/12/3 /// 2019/1/30 mod 用在格式 hh:mm:ss format==1
    /// </summary>
    /// <param name="waitSec"></param>
    /// <returns></returns>
    public static string secToString(int waitSec, byte format = 0)
    {
        // A call with a single int binds to the one-parameter secToString above, because C#
        // prefers the overload that needs no default argument. This version runs only when a
        // format is passed.
        string result = "";
        if (waitSec < 0)
        {
            return result;
        }

        int sec = waitSec;
        string da = (sec / 86400).ToString();
        sec %= 86400;
        string h = (sec / 3600).ToString();
        sec %= 3600;
        // At this point m and s already carry two digits, but h does not.
        string m = (sec / 60 < 10 ? "0" : "") + (sec / 60).ToString();
        sec %= 60;
        string s = (sec < 10 ? "0" : "") + sec.ToString();
        // Format 1 pads the hours and drops the days: 3725 seconds gives 01:02:05.
        if (format == 1)
        {
            //背包時間用 才會出現 hh:mm:ss
            result = (h.Length < 2 ? "0" : "") + h + ":" + (m.Length < 2 ? "0" : "") + m + ":" + (s.Length < 2 ? "0" : "") + s;
            return result;
        }

        // Otherwise only the two largest units show: 90061 gives "1 天 1 小時", 3725 gives "1 小時 02
        // 分", 65 gives "01 分 05 秒" and 5 gives "05 秒".
        if (waitSec >= 86400)
        {
            result = da + " 天 " + h + " 小時";
        }
        else
        {
            if (waitSec >= 3600)
            {
                result = h + " 小時 " + m + " 分";
            }
            else
            {
                if (waitSec >= 60)
                {
                    result = m + " 分 " + s + " 秒";
                }
                else
                {
                    result = s + " 秒";
                }
            }
        }

        return result;
    }

    //取得今天日期
    public static string getTodayDate()
    {
        // Produces the same yyyy-MM-dd text as GetTodayDate(0), padding month and day by hand.
        DateTime curDate = DateTime.Now;

        string month = curDate.Month.ToString();
        string day = curDate.Day.ToString();


        string year = curDate.Year.ToString();

        if (month.Length < 2)
        {
            month = "0" + month;
        }

        if (day.Length < 2)
        {
            day = "0" + day;
        }

        //2014-07-09
        string dateStr = year + "-" + month + "-" + day;


        return dateStr;
    }


    // 傳入總秒數轉換為 (hh:)mm:ss 格式的字串
    public static string totime_hhmmss(int secs)
    {
        // Hours don't wrap at 24 and show only when nonzero, and minutes get a leading zero only
        // when hours show: 65 gives 1:05 and 3725 gives 1:02:05.
        int h = secs / 3600;

        int m = (secs % 3600) / 60;

        int s = secs % 60;

        return (h > 0 ? h.ToString() + ":" : "") + ((m < 10 && h > 0) ? "0" : "") + m.ToString() + ":" + ((s < 10) ? "0" : "") + s.ToString();

    }

    /// <summary>
    /// 數字轉為千分位格式的字串 (只能在顯示的地方呼叫)
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static string doubleToStr(double num)
    {
        // Zero is handled first because "#,#" formats 0 as an empty string. Otherwise the value is
        // rounded to two decimals as a float, and "#,#" then drops the fraction and groups
        // thousands with the culture's separator, so 1234.56 gives "1,235".
        if (num == 0)
            return "0";

        return (Mathf.Round((float)num * 100) / 100).ToString("#,#");
    }

    /// <summary>
    /// 依字數限制顯示字串
    /// </summary>
    /// <param name="str"></param>
    /// <param name="maxLen"></param>
    /// <returns></returns>
    public static string getLimitLenString(string str,int maxLen)
	{
        // Adds a width of 1, 2 or 3 per char by its UTF-8 byte count and stops at the first char
        // that would push the total past maxLen. cutLen keeps how many chars fit. Example: "ab漢字"
        // with maxLen 4 takes a (1), b (2) and 漢 (4), stops at 字 (6) and returns "ab漢".
        int strLen = str.Length;
        int curLen = 0;
        int cutLen = 0;
        for (int i = 0; i < strLen; i++)
        {
            char c = str[i];
            byte[] chr_ary = System.Text.Encoding.UTF8.GetBytes(new char[] { c });
            int chr_len = chr_ary.Length;
            if (chr_len == 0)
                continue;

            curLen += chr_len >= 4 ? 3 : chr_len > 1 ? 2 : 1;

            if (curLen > maxLen)//UTF8一個中文大約是2個字磅
                break;

            cutLen = i + 1;
        }

        return str.Substring(0, cutLen);

    }

    public static IEnumerator delayFun(Action fun, float delaySec)
    {
        // Run it with StartCoroutine; fun is called after delaySec of scaled game time.
        yield return new WaitForSeconds(delaySec);
        fun();
    }


    public static DateTime UnixTimeToDate(long unixTime)
    {
        // The epoch has DateTimeKind.Unspecified, so ToLocalTime treats it as UTC and converts to
        // the device's zone.
        DateTime baseDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        baseDate = baseDate.AddSeconds(unixTime);
        return baseDate.ToLocalTime();
    }

    public static int DateToUnixTime(DateTime dtime)
    {
        // ToUniversalTime treats an Unspecified dtime as local time, and the seconds are cut to
        // int.
        var unixTimestamp = new DateTimeOffset(dtime.ToUniversalTime()).ToUnixTimeSeconds();
        return (int)unixTimestamp;
    }

    public static Sprite getPhotoImg(short id)
    {
        // As with any Resources.Load call, this gives null when no sprite exists at the path.
        return Resources.Load<Sprite>("Images/Photo/icon_" + id);
    }

    public static Sprite getVipImg(byte id)
    {
        // Ids above 5 load the icon for 5.
        if (id < 0)
            id = 0;
        else if (id > 5)
            id = 5;
        return Resources.Load<Sprite>("Images/Vip/VIP_icon_big_" + id);
    }

    //清除富文本
    public static string cleanRichText(string rTxt)
    {
        rTxt = rTxt.Replace("</font>", "");
        while (true)
        {
            // Removes one opening tag per pass, trying double quotes before single quotes. After
            // "<font color=\"#" the hex starts at i+14, so a 6-digit color puts '>' at i+21 (22
            // chars) and an 8-digit one puts it at i+23 (24 chars); any other shape ends the loop.
            int i = rTxt.IndexOf("<font color=\"#");
            if (i < 0)
                i = rTxt.IndexOf("<font color='#");

            if (i < 0)
                break;
            if (rTxt.Length > i + 23 && rTxt.Substring(i + 23, 1) == ">")
                rTxt = rTxt.Substring(0, i) + rTxt.Substring(i + 24);
            else if (rTxt.Substring(i + 21, 1) == ">")
                rTxt = rTxt.Substring(0, i) + rTxt.Substring(i + 22);
            else
                break;
        }

        return rTxt;
    }

    //富文本換顏色
    public static string changeRichText(string rTxt)
    {
        // Closing tags change first, and each opening tag becomes "<color=#" plus the first six
        // hex digits, so "<font color=\"#ff0000\">" becomes "<color=#ff0000>" and an 8-digit color
        // loses its last two digits.
        rTxt = rTxt.Replace("</font>", "</color>");
        while (true)
        {
            int i = rTxt.IndexOf("<font color=\"#");
            if (i < 0)
                i = rTxt.IndexOf("<font color='#");

            if (i < 0)
                break;
            if (rTxt.Length > i + 23 && rTxt.Substring(i + 23, 1) == ">")
                rTxt = rTxt.Substring(0, i) + "<color=#" + rTxt.Substring(i + 14, 6) + ">" + rTxt.Substring(i + 24);
            else if (rTxt.Substring(i + 21, 1) == ">")
                rTxt = rTxt.Substring(0, i) + "<color=#" + rTxt.Substring(i + 14, 6) + ">" + rTxt.Substring(i + 22);
            else
                break;
        }

        return rTxt;
    }
}
