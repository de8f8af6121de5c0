/*
 * Runs the built converter under mono in a fresh temporary directory, passing stylesheet, data and
 * output file names plus optional arguments. Run requires exit code 0 even in the error cases, so
 * failures must surface as printed text. Tests then check that text or the output file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

public class JobTests
{
    const string Head = "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' xmlns:fs='urn:fs_common'><xsl:output method='text' encoding='iso-8859-1'/>";
    const string Params = Head + "<xsl:param name='a' select=\"'-'\"/><xsl:param name='b' select=\"'-'\"/><xsl:template match='/'><xsl:value-of select=\"concat($a, ' ', $b)\"/></xsl:template></xsl:stylesheet>";

    /// <summary>
    /// xUnit makes a new instance per test, so each test has its own directory.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    string Run(string xsl, params string[] args)
    {
        File.WriteAllText(Path.Combine(dir, "t.xsl"), xsl);
        File.WriteAllText(Path.Combine(dir, "d.xml"), "<r><c n='order_line_id'/></r>");
        // Resolved four levels up from the test assembly's folder, so the converter must already
        // be built there.
        var exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../bin/XSLTConvertor.exe"));
        // Arguments are joined with spaces, so test options carry their own quotes.
        var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
        {
            WorkingDirectory = dir, UseShellExecute = false,
            RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8,
        };
        start.EnvironmentVariables["LANG"] = "C.UTF-8";
        using (var p = Process.Start(start))
        {
            // Standard output is read to the end before waiting, so a full pipe cannot block the
            // child while the test waits for it.
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return output;
        }
    }

    string Output() => File.ReadAllText(Path.Combine(dir, "o.txt"), Encoding.GetEncoding("iso-8859-1"));

    [Fact]
    public void ConvertWritesOutputInStylesheetEncoding()
    {
        var printed = Run(Head + "<xsl:template match='/'>caf\u00e9</xsl:template></xsl:stylesheet>", "t.xsl", "d.xml", "o.txt");
        Assert.Equal("create complete!!", printed.Trim());
        // The é lands as the single byte 0xE9, showing the file follows the stylesheet's
        // ISO-8859-1 output rather than UTF-8.
        Assert.Equal(new byte[] { 0x63, 0x61, 0x66, 0xe9 }, File.ReadAllBytes(Path.Combine(dir, "o.txt")));
    }

    /// <summary>
    /// Options are read only inside square brackets. Without them both params keep their default
    /// '-', and an entry lacking '=' is skipped.
    /// </summary>
    [Theory]
    [InlineData("\"[a=x; b=y]\"", "x y")]
    [InlineData("\"a=x; b=y\"", "- -")]
    [InlineData("\"[a=x; junk; b=y]\"", "x y")]
    public void OptionSetsParams(string option, string expected)
    {
        Run(Params, "t.xsl", "d.xml", "o.txt", option);
        Assert.Equal(expected, Output());
    }

    [Fact]
    public void DebugPrintsValuesAndExtensions()
    {
        var printed = Run(Params, "t.xsl", "d.xml", "o.txt", "\"[a=x]\"", "/d");
        Assert.Contains("[Debug Message ON]", printed);
        Assert.Contains("xsl=\"" + Path.Combine(dir, "t.xsl") + "\"", printed);
        Assert.Contains("option=\"[a=x]\"", printed);
        Assert.Contains("AddExtensionObject: urn:fs_common, XSLTConvertor.Extension.FsCommon", printed);
    }

    [Fact]
    public void TooFewArgumentsPrintHelpAndWriteNothing()
    {
        var printed = Run(Params, "t.xsl", "d.xml");
        Assert.StartsWith("パラメータが不正です。", printed);
        Assert.Contains("XSLTConvertor  XSLT XML OUTPUT [OPTION] [/d]", printed);
        // Only t.xsl and d.xml exist, so no output file was created.
        Assert.Equal(2, Directory.GetFiles(dir).Length);
    }

    [Fact]
    public void ErrorsArePrintedWithoutCrash()
    {
        var printed = Run(Head + "<xsl:template match='/'><xsl:value-of select=\"document('missing.xml')\"/></xsl:template></xsl:stylesheet>", "t.xsl", "d.xml", "o.txt");
        Assert.StartsWith("XSLT変換エラー", printed);
        Assert.Contains("missing.xml", printed);
        Assert.Contains("FileNotFoundException", Run(Params, "none.xsl", "d.xml", "o.txt"));
    }

    [Fact]
    public void StylesheetCallsFsCommon()
    {
        // Format is called with exactly ten values after the pattern, so unused slots are passed
        // as empty strings.
        Run(Head + "<xsl:template match='/r/c'><xsl:value-of select=\"fs:Format('{0} {1} {2}', fs:Proper(@n), fs:GetLocalName(@n), fs:GetTypeText('NUMBER', '8'), '', '', '', '', '', '', '')\"/></xsl:template></xsl:stylesheet>",
            "t.xsl", "d.xml", "o.txt");
        Assert.Equal("OrderLineId orderLineId Long", Output());
    }
}
