// Stand-in for NGUI (ByteReader): reads CSV text row by row (quoted fields, doubled quotes,
// commas and line ends inside quotes).
using System.Text;
using UnityEngine;

public class ByteReader
{
	string mText;
	int mOffset = 0;

	public ByteReader(byte[] bytes)
	{
		mText = bytes == null ? string.Empty : new UTF8Encoding(false).GetString(bytes);
		// A leading byte order mark is not part of the first field.
		if (mText.Length > 0 && mText[0] == '\uFEFF') mOffset = 1;
	}

	public ByteReader(TextAsset asset) : this(asset != null ? asset.bytes : null) { }

	/// <summary>
	/// The cells of the next non-empty line, or null when the text is used up. A quoted cell may
	/// hold commas and line ends; "" inside quotes is one quote. A line end inside quotes is read
	/// as "\n".
	/// </summary>
	public BetterList<string> ReadCSV()
	{
		string text = mText;
		int len = text.Length;
		// Skip empty lines.
		while (mOffset < len && (text[mOffset] == '\n' || text[mOffset] == '\r')) ++mOffset;
		if (mOffset >= len) return null;

		var row = new BetterList<string>();
		var cell = new StringBuilder();
		bool inQuotes = false;
		while (mOffset < len)
		{
			char c = text[mOffset++];
			if (inQuotes)
			{
				if (c == '"')
				{
					if (mOffset < len && text[mOffset] == '"') { cell.Append('"'); ++mOffset; }
					else inQuotes = false;
				}
				else if (c == '\r')
				{
					if (mOffset < len && text[mOffset] == '\n') ++mOffset;
					cell.Append('\n');
				}
				else cell.Append(c);
			}
			else if (c == '"') inQuotes = true;
			else if (c == ',') { row.Add(cell.ToString()); cell.Length = 0; }
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && mOffset < len && text[mOffset] == '\n') ++mOffset;
				break;
			}
			else cell.Append(c);
		}
		row.Add(cell.ToString());
		return row;
	}
}
