/*
 * Loads the CSV text asset named by fileName in Awake and answers lookups by id and column name,
 * with row 0 holding the column names. Parse splits on commas, keeps quoted commas and line
 * breaks, and accepts \n, \r\n or a lone \r as line ends.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 读取Resources中的csv表：第0行为列名，第0列为id
/// </summary>
public class ReadCsv : MonoBehaviour
{
    public class CsvData
    {
        public string[][] m_ArrayData = new string[0][];
    }

    protected string fileName = "";
    protected CsvData me = new CsvData();

    protected virtual void Awake()
    {
        TextAsset asset = Resources.Load<TextAsset>(fileName);
        // A missing asset parses as empty text, giving no rows, so every lookup returns an empty
        // string.
        me.m_ArrayData = Parse(asset == null ? "" : asset.text);
    }

    /// <summary>
    /// 逗号分隔，引号内可含逗号、换行，两个引号表示一个引号
    /// </summary>
    public static string[][] Parse(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        // A leading byte-order mark is dropped so that the first column name matches.
        text = text.TrimStart('\uFEFF');
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                // Inside quotes, two quotes in a row add one quote and skip the second, so the
                // cell "a""b" reads a"b.
                if (c != '"')
                    cell.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"')
                    cell.Append(text[++i]);
                else
                    quoted = false;
            }
            else if (c == '"')
                quoted = true;
            else if (c == ',')
            {
                row.Add(cell.ToString());
                cell.Clear();
            }
            else if (c == '\n' || c == '\r')
            {
                // \r\n counts as one line end, not two.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                row.Add(cell.ToString());
                cell.Clear();
                // A blank line, which gives a row of one empty cell, is skipped.
                if (row.Count > 1 || row[0] != "")
                    rows.Add(row.ToArray());
                row = new List<string>();
            }
            else
                cell.Append(c);
        }
        // Text that does not end with a line break still adds its last row.
        if (cell.Length > 0 || row.Count > 0)
        {
            row.Add(cell.ToString());
            rows.Add(row.ToArray());
        }
        return rows.ToArray();
    }

    /// <summary>
    /// 按id和列名取值，没有则为""
    /// </summary>
    public string GetStringByIdAndName(string id, string name)
    {
        // The search starts at row 1, so the header is never taken for an id, and the first
        // matching row wins.
        for (int r = 1; r < me.m_ArrayData.Length; r++)
        {
            if (me.m_ArrayData[r].Length > 0 && me.m_ArrayData[r][0] == id)
                return RowReadName(r, name);
        }
        return "";
    }

    /// <summary>
    /// 按行号和列名取值，没有则为""
    /// </summary>
    public string RowReadName(int row, string name)
    {
        if (row < 0 || row >= me.m_ArrayData.Length)
            return "";
        // A column name that is missing, or a row too short to reach that column, gives an empty
        // string rather than an exception.
        int column = System.Array.IndexOf(me.m_ArrayData[0], name);
        if (column < 0 || column >= me.m_ArrayData[row].Length)
            return "";
        return me.m_ArrayData[row][column];
    }
}
