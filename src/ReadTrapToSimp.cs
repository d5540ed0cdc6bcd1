/*
 * Builds one shared lookup from two text resources. Each line is split on '|', and the first
 * column maps to the second. get() creates the instance on its first call, which is when both
 * resources load. getData reads the map, and getMaxLen reports the longest key taken from the
 * second resource.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 2018/09/29
/// 台灣繁體轉大陸簡體小工具
/// </summary>

public class ReadTrapToSimp
{
	private static ReadTrapToSimp shared;

	//取得轉換器
	public static ReadTrapToSimp get()
	{
		if (shared == null) {
			shared = new ReadTrapToSimp ();
		}
		return shared;
	}

	public static bool IsHaveData{ get{ return shared != null; } }

	//					   繁體 簡體
	private Dictionary<string,string> dataList = new Dictionary<string,string> ();

	private int len_max = Constant.int_one;

	public ReadTrapToSimp()// 初始化文字轉換器
	{
		dataList.Clear ();
		string data = (Resources.Load("Language/ReadTrapToSimp") as TextAsset).text;
		string[] lines = data.Split ('\n');
		foreach (var line in lines) {
			var cols = line.Split ('|');
			if (cols.Length >= 2)
				dataList [cols [0]] = cols [1];
		}

		// Only keys from the second resource count toward len_max, which starts again from
		// Constant.int_one here.
		len_max = Constant.int_one;


		// Lines with fewer than two columns are skipped. A repeated key overwrites the earlier
		// value, so the second resource wins on keys the two share.
		string data2 = (Resources.Load("Language/ReadGenTrapToSimp") as TextAsset).text;
		string[] lines2 = data2.Split ('\n');
		foreach (var line in lines2) {
			var cols = line.Split ('|');
			if (cols.Length >= 2)
            {
				dataList [cols [0]] = cols [1];
				int len = cols[0].Length;
                if (len > len_max)
                    len_max = len;
            }
				
		}

	}

	//取得對應的簡體文字，找不到時回傳空字串
	public string getData(string str){
		if (!dataList.ContainsKey (str))return "";
		return dataList [str];
	}

	public int getMaxLen{ get{ return len_max; } }
}
