using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Reads the game's data sheets from Resources/GameData.xml. The first row of a sheet names its
/// columns, and the rows below it are indexed from 0; an empty cell reads as "".
/// </summary>
public class AutoXmlParser
{
	public static readonly AutoXmlParser Instance = new AutoXmlParser ();

	Dictionary<string, List<string[]>> dicSheets = new Dictionary<string, List<string[]>> ();

	AutoXmlParser ()
	{
		XElement data = XElement.Load (Path.Combine (AppContext.BaseDirectory, "Resources", "GameData.xml"));
		foreach (XElement sheet in data.Elements ("sheet"))
			dicSheets [(string)sheet.Attribute ("name")] = sheet.Elements ("row").Select (row => row.Elements ("c").Select (c => c.Value).ToArray ()).ToList ();
	}

	public string getXmlAttributeIndexItem (string strSheet, int nIndex, string strColumn)
	{
		List<string[]> rows = dicSheets [strSheet];
		return rows [nIndex + 1] [Array.IndexOf (rows [0], strColumn)];
	}

	// The column of the first row whose keyColumn holds keyValue.
	public string getAttributeFind (string strSheet, string strKeyColumn, string strKeyValue, string strColumn)
	{
		return getXmlAttributeIndexItem (strSheet, getSheetAttributeList (strSheet, strKeyColumn).IndexOf (strKeyValue), strColumn);
	}

	public List<string> getSheetAttributeList (string strSheet, string strColumn)
	{
		List<string[]> rows = dicSheets [strSheet];
		int nColumn = Array.IndexOf (rows [0], strColumn);
		return rows.Skip (1).Select (row => row [nColumn]).ToList ();
	}
}
