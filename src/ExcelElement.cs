/*
 * Wraps a block of spreadsheet rows that starts at row start. Its reads return cell text by column
 * name or index, falling back to a second column when the first is missing or empty. A dummy
 * element has no sheet and returns its id for every read. ReadLocalized uses this to pick the
 * current language column, then a fallback language, then the default language.
 */
using UnityEngine;
using SysaNex;
using STR;

public class ExcelElement : ScriptableObject
{
	public ExcelAsset excel;
	public Spreadsheet sheet;
	public string id;
	public int start;
	public int length;
	public bool isDummy;

	public int FindColumnIndex(string columnName)
	{
		return sheet.FindColumnIndex(columnName);
	}

	// Read value of column in row
	public string Read(string columnPrimary, string columnSecondary, int row)
	{
		if (isDummy)
		{ return id; }

		string ret = null;
		int column = FindColumnIndex(columnPrimary);

		if (column >= 0)
		{ ret = Read(column, row); }

		// The secondary column is tried when the primary column is absent or its cell is null or
		// empty.
		if (column < 0 || string.IsNullOrEmpty(ret))
		{
			column = FindColumnIndex(columnSecondary);
			ret = Read(column, row);
		}

		return ret;
	}

	// Read value of column in row
	public string Read(string column, int row)
	{
		if (isDummy)
		{ return id; }

		int col = FindColumnIndex(column);

		// A missing column reads as "" rather than failing.
		if (col < 0)
		{ return ""; }

		return Read(col, row);
	}

	// Read value of column in row
	public string Read(int column, int row)
	{
		if (isDummy)
		{ return id; }

		BoundCheck(column, row);
		// The row is relative to the block, so with start 10 a request for row 2 reads sheet row
		// 12.
		row = start + row;
		return sheet[column, row];
	}

	void BoundCheck(int column, int row)
	{
	}

	/// <summary>
	/// Returns el unchanged when it exists. Otherwise it returns a dummy that yields fallback for
	/// every read.
	/// </summary>
	public static ExcelElement MakeFallback(ExcelElement el, string fallback)
	{
		if (!el)
		{ return Make(fallback); }
		return el;
	}

	public static ExcelElement Make(string content)
	{
		ExcelElement el = ScriptableObject.CreateInstance<ExcelElement>();
		el.id = content;
		el.isDummy = true;
		return el;
	}
}

public static class ExcelElementExt
{
	public static string ReadLocalized(this ExcelElement element, int row = 0, string fallback = "MIS//EL")
	{
		if (!element)
		{ return fallback; }

		string languageFallback = Localization.GetFallback(Localization.Language);
		string readed;
		// With a fallback language, the lookup order is the current language, then the fallback
		// language, then the default language. Without one, it is the current language, then the
		// default language.
		if (!string.IsNullOrEmpty(languageFallback))
		{
			readed = element.Read(Localization.Language, languageFallback, row);
			if (string.IsNullOrEmpty(readed))
			{ readed = element.Read(Localization.DefaultLanguage, row); }
		}
		else
		{ readed = element.Read(Localization.Language, Localization.DefaultLanguage, row); }
		// A cell empty in every language reads as the fallback, so gaps show on screen.
		return string.IsNullOrEmpty(readed) ? fallback : readed;
	}
}
