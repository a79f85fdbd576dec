/*
 * Writes CSV data, either through NewLettre.SaveCSV into a temporary persistent-data folder or as
 * raw text, then reads it back through a ReadCsvInFile subclass and looks cells up by row id and
 * column name. Every miss, whether an unknown id, an unknown column, a short row or a row index
 * past the end, is expected to give "" rather than throw. Parallel runs are turned off for the
 * whole assembly because these tests set process-wide static state such as Engine's persistent
 * path and EntreScene's fields.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ReadCsvTests
{
    class LetterFile : ReadCsvInFile
    {
        /// <summary>
        /// Sets the inherited fullPath and calls ReRead, then returns itself so it chains straight
        /// after AddComponent.
        /// </summary>
        public LetterFile Open(string path) { fullPath = path; ReRead(); return this; }
    }

    [Fact]
    public void SavedLetterWithCommasQuotesAndLineBreaksReadsBackWhole()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        Engine.SetPersistentDataPath(dir);
        // The letter holds a comma, quotes, a line break, '|' and '$', so the round trip only
        // passes if saving and reading keep all of them inside one cell.
        const string letter = "第一行, 有逗号|\"引号\"\n第二行$第二页";
        NewLettre.SaveCSV("letter1", letter);
        NewLettre.SaveCSV("plain", "no specials");

        var file = new GameObject("file").AddComponent<LetterFile>().Open(dir + EntreScene.letterPath);

        Assert.Equal(letter, file.GetStringByIdAndName("letter1", "text"));
        Assert.Equal("no specials", file.GetStringByIdAndName("plain", "text"));
        // The id column can be read by name like any other column.
        Assert.Equal("plain", file.GetStringByIdAndName("plain", "id"));
        Assert.Equal("", file.GetStringByIdAndName("missing", "text"));
        Assert.Equal("", file.GetStringByIdAndName("plain", "nocolumn"));
    }

    [Fact]
    public void ShortRowsGiveEmptyCells()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // Row x has two cells under three headers, and an empty line sits before row y, so lookups
        // on y show that the blank line does not shift the rows.
        File.WriteAllText(Path.Combine(dir, "t.csv"), "id,a,b\r\nx,1\r\n\r\ny,2,3\r\n");

        var file = new GameObject("file").AddComponent<LetterFile>().Open(Path.Combine(dir, "t.csv"));

        Assert.Equal("", file.GetStringByIdAndName("x", "b"));
        Assert.Equal("1", file.GetStringByIdAndName("x", "a"));
        Assert.Equal("3", file.GetStringByIdAndName("y", "b"));
        // Row index 9 is past the last row, which still gives "".
        Assert.Equal("", file.RowReadName(9, "a"));
    }
}
