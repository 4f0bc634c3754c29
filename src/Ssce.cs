/*
 * Reads a texture atlas description from an XML text asset. It fills a table of named cells, each
 * with a pixel position and size, and stores the overall texture size. The constructor loads
 * everything at once, and the getters only read the result, returning null for an unknown name or
 * an out-of-range index.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

/**
 * @brief 座標情報ファイル(ssce)
 */
public class Ssce
{
	public class TexData
	{
		public Vector2 pos;
		public Vector2 size;
		public TexData(Vector2 pos, Vector2 size)
		{
			this.pos = pos;
			this.size = size;
		}
	}

	Dictionary<string, TexData> m_TexData = new Dictionary<string, TexData>();
	Vector2 m_TexSize;

	public Ssce(string ssce_path)
	{
		Load(ssce_path);
	}
	public TexData GetTexData(string name)
	{
		if(m_TexData.ContainsKey(name))
			return m_TexData[name];
		return null;
	}
	public Vector2 GetTexSize()
	{
		return m_TexSize;
	}
	public string GetTexDataName(int index)
	{
		// Counts down through the keys in Dictionary enumeration order, which .NET does not
		// promise to match insertion order.
		foreach(string key in m_TexData.Keys)
		{
			if(0 == index)
			{
				return key;
			}
			index--;
		}
		return null;
	}
	public int GetTexDataNum()
	{
		return m_TexData.Count;
	}
	void Load(string ssce_path)
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		ssce_path = StringTable.Instance.GetBuiltInFilePath(ssce_path);
		XmlNodeList list;
		TextAsset textasset = Resources.Load( ssce_path ) as TextAsset;
		doc.LoadXml(textasset.ToString());

		// サイズ
		list = doc.GetElementsByTagName("pixelSize");
		// pixelSize holds the width and height separated by one space, and if there are several,
		// the last one wins.
		foreach(XmlElement elem in list)
		{
			string pixelsize = elem.InnerText;     // "1024 1024"
			string[] pixelsizes = pixelsize.Split(' ');
			m_TexSize.x = int.Parse(pixelsizes[0]);
			m_TexSize.y = int.Parse(pixelsizes[1]);
		}

		// 座標情報
		list = doc.GetElementsByTagName("cell");
		foreach(XmlElement elem in list)
		{
			if( 0 == elem.ChildNodes.Count )
				continue;
			var child = new Dictionary<string,string>(); 
			foreach(XmlElement elem2 in elem.ChildNodes)
			{
				// Each cell needs pos, size and name children: a missing one throws on lookup, and
				// a duplicate child or cell name throws on Add.
				child.Add(elem2.LocalName, elem2.InnerText);
			}

			string[] poss   = child["pos"].Split(' ');
			string[] sizes  = child["size"].Split(' ');
			int pos_x  = int.Parse(poss[0]);
			int pos_y  = int.Parse(poss[1]);
			int size_w = int.Parse(sizes[0]);
			int size_h = int.Parse(sizes[1]);
			m_TexData.Add(child["name"], new TexData(new Vector2(pos_x, pos_y), new Vector2(size_w, size_h)));
		}
	}
}
