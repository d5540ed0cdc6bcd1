using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

// 共用工具: 文字顯示(繁簡) 與 換場景
public class MyGameTool
{
	private static MyGameTool instance;

	public static MyGameTool get()
	{
		if (instance == null)
		{
			instance = new MyGameTool();
		}
		return instance;
	}

	/// <summary>
	/// The text as it is, or in simplified characters while option_lang_cn is on: at each place the
	/// longest key of ReadTrapToSimp (up to getMaxLen) wins; rich-text tags, digits and '@' pass through.
	/// </summary>
	public string StrShow(string str)
	{
		if (string.IsNullOrEmpty(str) || !GameData.option_lang_cn)
		{
			return str;
		}
		ReadTrapToSimp table = ReadTrapToSimp.get();
		StringBuilder sb = new StringBuilder();
		int i = 0;
		while (i < str.Length)
		{
			char c = str[i];
			int end = c == '<' ? str.IndexOf('>', i) : -1;
			if (end >= 0)
			{
				sb.Append(str, i, end - i + 1);
				i = end + 1;
				continue;
			}
			if (char.IsDigit(c) || c == '@')
			{
				sb.Append(c);
				++i;
				continue;
			}
			int len = Mathf.Min(table.getMaxLen, str.Length - i);
			for (; len > 0; --len)
			{
				string simp = table.getData(str.Substring(i, len));
				if (simp != "")
				{
					sb.Append(simp);
					break;
				}
			}
			if (len == 0)
			{
				sb.Append(c);
				len = 1;
			}
			i += len;
		}
		return sb.ToString();
	}

	public void GoLoadScene(string scene, System.Action fun = null)
	{
		SceneManager.LoadScene(scene);
		if (fun != null)
		{
			fun();
		}
	}
}
