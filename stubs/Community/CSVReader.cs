// Stand-in for the community CSVReader script (not the original): a CSV TextAsset from Resources as rows of header → string.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;
using UnityEngine;

public class CSVReader
{
	public static List<Dictionary<string, object>> Read(string file)
	{
		var list = new List<Dictionary<string, object>>();
		TextAsset data = Resources.Load(file) as TextAsset;
		if (data == null)
		{
			Debug.LogError("CSVReader: no TextAsset " + file);
			return list;
		}
		var config = new CsvConfiguration(CultureInfo.InvariantCulture) { MissingFieldFound = null, BadDataFound = null };
		using (var reader = new StringReader(data.text))
		using (var csv = new CsvReader(reader, config))
		{
			if (!csv.Read())
				return list;
			csv.ReadHeader();
			string[] header = csv.HeaderRecord;
			while (csv.Read())
			{
				var entry = new Dictionary<string, object>();
				for (int i = 0; i < header.Length; i++)
					entry[header[i]] = csv.GetField(i) ?? "";
				list.Add(entry);
			}
		}
		return list;
	}
}
