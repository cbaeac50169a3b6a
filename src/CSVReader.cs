/*
 * Turns CSV text into rows of field strings and can log a two-dimensional grid for inspection.
 * SplitCsvGrid cuts the text at newline characters, splits each line with SplitCsvLine's shared
 * regex, and drops rows whose first field is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class CSVReader
{
	/// <summary>
	/// Each match is one field plus an optional comma: an empty field found by lookahead, a quoted
	/// field whose doubled quotes stay doubled, or a run without commas or line breaks.
	/// </summary>
	private static readonly Regex csvSplitRegex = new Regex("(((?<x>(?=[,\\r\\n]+))|\"(?<x>([^\"]|\"\")+)\"|(?<x>[^,\\r\\n]+)),?)", RegexOptions.ExplicitCapture);

    public static void DebugOutputGrid(string[,] grid)
	{
		string textOutput = string.Empty;
		// Dimension 0 is read as the column and dimension 1 as the row, so each output line is one
		// y.
		for (int y = 0; y <= grid.GetUpperBound(1); y++) {
			for (int x = 0; x <= grid.GetUpperBound(0); x++) {
				
				textOutput += grid[x,y];
				textOutput += "|";
			}
			textOutput += "\n";
		}
		Debug.Log(textOutput);
	}

    /// <summary>
    /// Splits the CSV grid.
    /// </summary>
    /// <returns>The CSV grid.</returns>
    /// <param name="csvText">Csv text.</param>
	public static string[][] SplitCsvGrid(string csvText)
	{
		string[] lines = csvText.Split("\n"[0]); 

        // 返回的数据表
        List<string[]> outData = new List<string[]>(lines.Length);
		
        for(int r = 0; r < lines.Length; r++)
		{
            // 分行解析
            string[] lineStrings = SplitCsvLine(lines[r]);

            // 跳过空行
            if (lineStrings == null || lineStrings.Length == 0 || lineStrings[0].Length == 0) continue;

            outData.Add(lineStrings);
        }
        return outData.ToArray();
	}

    /// <summary>
    /// Splits the CSV line.
    /// </summary>
    /// <returns>The CSV line.</returns>
    /// <param name="line">Line.</param>
    public static string[] SplitCsvLine(string line)
    {
        return csvSplitRegex.Matches(line).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }
}
