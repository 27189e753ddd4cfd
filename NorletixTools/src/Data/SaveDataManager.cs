namespace Norletix.Tools.Data {
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Runtime.Serialization;

/// <summary>
/// Manager class for the SaveData.<para/>
/// SaveDataのセーブ・ロードを行うクラス
/// </summary>
public class SaveDataManager
{
	/// <summary>
	/// Save a SaveDate object.<para/>
	/// 引数の SaveDate　オブジェクトをXMLに変換して保存する
	/// </summary>
	/// <param name="data"> the SaveData object</param>
	/// <param name="path"> specify a path. Current folder/"setting.xml" will be used if unspecified.</param>
	public static void Save(SaveData data,string path=null)
	{
		try
		{
			// The default file is under the application base directory, whatever the current
			// working directory is.
			if (path==null) path=AppDomain.CurrentDomain.BaseDirectory+"setting.xml";
			
			DataContractSerializer serializer=new DataContractSerializer(typeof(SaveData));
			XmlWriterSettings xws=new XmlWriterSettings();
			// Passing false writes UTF-8 without a byte order mark.
			xws.Encoding=new UTF8Encoding(false);
			xws.Indent=true;
			xws.IndentChars="\t";
			xws.NewLineOnAttributes=false;
			using (XmlWriter writer=XmlWriter.Create(path,xws))
			{
				serializer.WriteObject(writer,data);
				writer.Close();
			}
			Console.WriteLine("[SaveData save] save success.");
		}catch (Exception e)
		{
			// Failures are only written to the console. The caller gets no sign of whether the
			// file was written.
			Console.WriteLine("[SaveData save] save failed.\r\n"+(e.StackTrace));
		}
	}
	/// <summary>
	/// Load a SaveData object from XML<para/>
	/// セーブデータを読み込む
	/// </summary>
	/// <param name="path"> specify a path. Current folder/"setting.xml" will be used if unspecified.</param>
	/// <returns>Returns an (empty) SaveData object if the target file is not found.</returns>
	public static SaveData Load(string path=null)
	{
		try
		{
			if (path==null) path=AppDomain.CurrentDomain.BaseDirectory+"setting.xml";
			
			DataContractSerializer serializer=new DataContractSerializer(typeof(SaveData));
			using (XmlReader reader=XmlReader.Create(path))
			{
				SaveData data=(SaveData)serializer.ReadObject(reader);
				reader.Close();
				Console.WriteLine("[SaveData load] load success.");
				return data;
			}
		}catch (Exception e)
		{
			Console.WriteLine("[SaveData load] load failed.\r\n"+(e.StackTrace));
		}
		// A missing file, bad XML or a wrong root all give a fresh empty SaveData, so every Get
		// returns its default.
		return new SaveData();
	}
}
}
