/*
 * Calls FsCommon's stylesheet helpers directly and pins name casing, database type mapping and
 * ten-slot formatting.
 */
using XSLTConvertor.Extension;
using Xunit;

public class FsCommonTests
{
    readonly FsCommon fs = new FsCommon();

    [Fact]
    public void ProperAndLocalName()
    {
        Assert.Equal("order", fs.Proper("order"));
        // Underscores are dropped and each segment is capitalized; a name without underscores
        // comes back unchanged.
        Assert.Equal("AB", fs.Proper("_a__b"));
        Assert.Equal("orderLineId", fs.GetLocalName("order_line_id"));
    }

    [Theory]
    [InlineData("DATE", "", "Date")]
    [InlineData("TIMESTAMP", "", "Timestamp")]
    [InlineData("NUMBER", "7", "Integer")]
    [InlineData("NUMBER", "8", "Long")]
    [InlineData("NUMBER", "x", "Integer")]
    [InlineData("number", "10", "Long")]
    [InlineData("VARCHAR2", "10", "String")]
    public void GetTypeText(string type, string size, string expected)
    {
        Assert.Equal(expected, fs.GetTypeText(type, size));
    }

    [Fact]
    public void FormatFillsZeroToNine()
    {
        Assert.Equal("abcdefghij", fs.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}", "a", "b", "c", "d", "e", "f", "g", "h", "i", "j"));
    }
}
