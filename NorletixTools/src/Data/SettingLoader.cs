namespace Norletix.Tools.Data {
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;


/// <summary>
/// Load a plain text configuration file.<para/>
/// レスポンスファイルを解析してパラメータを取り出す
/// </summary>
public class SettingLoader
{
	/// <summary>
	/// Static state means one shared set of values per process. Each load replaces everything,
	/// including values added with setDataString.
	/// </summary>
	private static Dictionary<string,string> data=new Dictionary<string,string>();
	/// <summary>
	/// An entry is "#[key]", at least one more character, then whitespace. The value runs up to the
	/// next "#[" or the end of the text. Example: "#[width] px\n640\n#[h]..." gives key "width"
	/// with value "640\n", which is trimmed to "640".
	/// </summary>
	private static Regex reg_settings= new Regex(@"#\[(.+?)\].+?\s(.+?)(?=#\[|$)",RegexOptions.IgnoreCase|RegexOptions.Compiled|RegexOptions.Singleline);
	
	/// <summary>
	/// Load a configuration file<para/>
	/// 設定ファイルを読み込む
	/// </summary>
	/// <param name="path"> the path</param>
	public static bool load(string path)
	{
		// The data is cleared before reading, so a failed load leaves no values at all.
		data=new Dictionary<string, string>();
		try
		{
			StreamReader sr=new StreamReader(path,Encoding.UTF8);
			string txt=sr.ReadToEnd();
			sr.Close();
			MatchCollection res=reg_settings.Matches(txt);
			foreach (Match m in res)
			{
				string key=m.Groups[1].Value;
				string val=m.Groups[2].Value.Trim();
				// For duplicate keys, the later entry wins.
				data[key]=val;
			}
			return true;
		}catch (Exception) {}
		// Any exception, such as a missing or unreadable file, is swallowed and reported only as
		// false.
		return false;
	}
	
	/// <summary>
	/// Set a value<para/>
	/// データの設定
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="value">the value</param>
	public static void setDataString(string key,string value)
	{
		data[key]=value;
	}
	/// <summary>
	/// Return a string value<para/>
	/// 文字列を返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public static string getDataString(string key,string defaultValue=null)
	{
		if (data.ContainsKey(key)) return data[key];
		return defaultValue;
	}
	/// <summary>
	/// Return a int value<para/>
	/// 整数を返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public static int getDataInt(string key,int defaultValue=-1)
	{
		if (!data.ContainsKey(key)) return defaultValue;
		// The default applies only to a missing key. A present value that is not an integer throws
		// FormatException.
		return int.Parse(data[key].Trim());
	}
	/// <summary>
	/// Return a boolean value<para/>
	/// 真偽値を返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public static bool getDataBoolean(string key,bool defaultValue=false)
	{
		if (!data.ContainsKey(key)) return defaultValue;
		// Accepts only "true" or "false" in any letter case, around whitespace; anything else
		// throws FormatException.
		return bool.Parse(data[key].Trim());
	}
}
}
