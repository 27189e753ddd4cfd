namespace Norletix.Tools.Data {
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization;

/// <summary>
/// Serializable object,used for setting files<para/>
/// シリアライズ可能なオブジェクト
/// </summary>
[DataContract]
public class SaveData
{
	/// <summary>
	/// Each value type has its own dictionary, so one key can hold an int and a string at the same
	/// time without either replacing the other.
	/// </summary>
	[DataMember]
	private Dictionary<string,int> dicInt=new Dictionary<string, int>();
	[DataMember]
	Dictionary<string,long> dicLong=new Dictionary<string, long>();
	[DataMember]
	Dictionary<string,bool> dicBoolean=new Dictionary<string, bool>();
	[DataMember]
	Dictionary<string,float> dicFloat=new Dictionary<string, float>();
	[DataMember]
	Dictionary<string,double> dicDouble=new Dictionary<string, double>();
	[DataMember]
	Dictionary<string,string> dicString=new Dictionary<string, string>();
	[DataMember]
	Dictionary<string,string[]> dicStringList=new Dictionary<string, string[]>();
	
	/// <summary>
	/// Makes sure all fields are initialized after deserialization, where field initializers are not run.
	/// </summary>
	[OnDeserialized]
	void OnDeserialized(StreamingContext context)
	{
		// If the XML lacks one of these members it stays null, and every Get or Set for that type
		// would then throw NullReferenceException.
		if (dicInt==null) dicInt=new Dictionary<string, int>();
		if (dicLong==null) dicLong=new Dictionary<string, long>();
		if (dicBoolean==null) dicBoolean=new Dictionary<string, bool>();
		if (dicFloat==null) dicFloat=new Dictionary<string, float>();
		if (dicDouble==null) dicDouble=new Dictionary<string, double>();
		if (dicString==null) dicString=new Dictionary<string, string>();
		if (dicStringList==null) dicStringList=new Dictionary<string, string[]>();
	}
	
	// Methods////////////////////////////////////////
	
	/// <summary>
	/// Return a int value<para/>
	/// 整数を返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public int GetInt(string key,int defaultValue=-1)
	{
		// A stored value equal to defaultValue cannot be told apart from a missing key. A null key
		// throws ArgumentNullException.
		if (dicInt.ContainsKey(key)) return dicInt[key];
		return defaultValue;
	}
	/// <summary>
	/// Return a long value<para/>
	/// longを返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public long GetLong(string key,long defaultValue=-1)
	{
		if (dicLong.ContainsKey(key)) return dicLong[key];
		return defaultValue;
	}
	/// <summary>
	/// Return a boolean value<para/>
	/// Booleanを返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public bool GetBoolean(string key,bool defaultValue=false)
	{
		if (dicBoolean.ContainsKey(key)) return dicBoolean[key];
		return defaultValue;
	}
	/// <summary>
	/// Return a float value<para/>
	/// floatを返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public float GetFloat(string key,float defaultValue=-1)
	{
		if (dicFloat.ContainsKey(key)) return dicFloat[key];
		return defaultValue;
	}
	/// <summary>
	/// Return a double value<para/>
	/// doubleを返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public double GetDouble(string key,double defaultValue=-1)
	{
		if (dicDouble.ContainsKey(key)) return dicDouble[key];
		return defaultValue;
	}
	/// <summary>
	/// Return a string value<para/>
	/// 文字列を返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public string GetString(string key,string defaultValue="")
	{
		if (dicString.ContainsKey(key)) return dicString[key];
		return defaultValue;
	}
	/// <summary>
	/// Return a string list<para/>
	/// 文字列リストを返す
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="defaultValue">return the value specified as parameter if the key is not found</param>
	public string[] GetStringList(string key,string[] defaultValue=null)
	{
		// Returns the stored array itself, so changing its elements changes the saved data.
		if (dicStringList.ContainsKey(key)) return dicStringList[key];
		// A null default becomes an empty array, so null comes back only if null was stored with
		// SetStringList.
		return defaultValue??(new string[]{});
	}
	
	/// <summary>
	/// Set a value by the specified key<para/>
	/// データを追加・更新する
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="value">the value</param>
	public void SetInt(string key,int value)
	{
		dicInt[key]=value;
	}
	/// <summary>
	/// Set a value by the specified key<para/>
	/// データを追加・更新する
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="value">the value</param>
	public void SetLong(string key,long value)
	{
		dicLong[key]=value;
	}
	/// <summary>
	/// Set a value by the specified key<para/>
	/// データを追加・更新する
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="value">the value</param>
	public void SetBoolean(string key,bool value)
	{
		dicBoolean[key]=value;
	}
	/// <summary>
	/// Set a value by the specified key<para/>
	/// データを追加・更新する
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="value">the value</param>
	public void SetFloat(string key,float value)
	{
		dicFloat[key]=value;
	}
	/// <summary>
	/// Set a value by the specified key<para/>
	/// データを追加・更新する
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="value">the value</param>
	public void SetDouble(string key,double value)
	{
		dicDouble[key]=value;
	}
	/// <summary>
	/// Set a value by the specified key<para/>
	/// データを追加・更新する
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="value">the value</param>
	public void SetString(string key,string value)
	{
		dicString[key]=value;
	}
	/// <summary>
	/// Set a value by the specified key<para/>
	/// データを追加・更新する
	/// </summary>
	/// <param name="key"> the key</param>
	/// <param name="value">the value</param>
	public void SetStringList(string key,string[] value)
	{
		dicStringList[key]=value;
	}
	
	// Functions for Windows Forms//////////////////////////////////////////////////////
	
	/// <summary>
	/// Store the window's position<para/>
	/// ウィンドウの位置を記録する
	/// </summary>
	public void SetWindowPosition(string key,Form form)
	{
		// Showing and un-minimizing the form first makes Top and Left report the normal position.
		// This shows the form as a side effect.
		form.Visible=true;//must not be minimized
		form.WindowState=FormWindowState.Normal;//to be restored
		this.SetInt(key+"_posy",form.Top);
		this.SetInt(key+"_posx",form.Left);
	}
	/// <summary>
	/// Store the window's size<para/>
	/// ウィンドウのサイズを記録する。
	/// </summary>
	public void SetWindowSize(string key,Form form)
	{
		form.Visible=true;
		form.WindowState=FormWindowState.Normal;
		// ClientSize is stored, not Size, to match RestoreWindowSize, which sets ClientSize.
		this.SetInt(key+"_width",form.ClientSize.Width);
		this.SetInt(key+"_height",form.ClientSize.Height);
	}
	
	/// <summary>
	/// Restore the window's position<para/>
	/// ウィンドウの位置を復元する
	/// </summary>
	public void RestoreWindowPosition(string key,Form form)
	{
		// -1 marks a missing value. Both coordinates must be present, so a window saved at exactly
		// x or y = -1 keeps its current place.
		int posy=this.GetInt(key+"_posy",-1);
		int posx=this.GetInt(key+"_posx",-1);
		if (posy!=-1 && posx!=-1)
		{
			form.Top=posy;
			form.Left=posx;
		}
		// This runs even when nothing was stored. A window that does not overlap the working area
		// of any screen is moved to a fixed visible spot.
		if (Screen.GetWorkingArea(form).IntersectsWith(form.Bounds)==false)
		{
			form.Top=240;
			form.Left=320;
		}
	}
	/// <summary>
	/// Restore the window's size<para/>
	/// ウィンドウのサイズを復元する
	/// </summary>
	public void RestoreWindowSize(string key,Form form)
	{
		// 0 marks a missing value. If either dimension is missing, the size is left unchanged.
		int width=this.GetInt(key+"_width",0);
		int height=this.GetInt(key+"_height",0);
		if (width!=0 && height!=0)
		{
			form.ClientSize=new System.Drawing.Size(width,height);
		}
	}
}
}
