/*
 * Reads the CSV from the file at fullPath, in Awake and on each ReRead; a missing file gives no
 * rows.
 */
using System.IO;

/// <summary>
/// 与ReadCsv相同的查询，但读取fullPath处的文件
/// </summary>
public class ReadCsvInFile : ReadCsv
{
    protected string fullPath = "";

    protected override void Awake()
    {
        ReRead();
    }

    /// <summary>
    /// 重新读取文件
    /// </summary>
    public void ReRead()
    {
        me.m_ArrayData = Parse(File.Exists(fullPath) ? File.ReadAllText(fullPath) : "");
    }
}
