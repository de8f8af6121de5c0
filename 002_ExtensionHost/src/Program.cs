/*
 * Converts one XML file with one XSLT stylesheet, driven by command-line arguments. start reads
 * and checks the arguments through GetParameter, prints them in debug mode, and then calls
 * Convert. Convert builds the argument list from the option string and the extension objects,
 * transforms into an in-memory buffer, and writes the output file only when the buffer is not
 * empty. Errors are printed with F# %A formatting rather than thrown to the caller.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Security.Policy;
using System.Reflection;
using System;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using XSLTConvertor.Extension;

public static class Program
{
    /// <summary>
    /// Returns true only when the transform produced text and the text was written. It returns
    /// false on an XSLT runtime error or on empty output.
    /// </summary>
    public static bool Convert(string xsl, string xml, string output, string option, bool debug)
    {
        var result = new StringBuilder();

        var xmlWriterSettings = new XmlWriterSettings();
        // Auto conformance lets the writer accept fragments or plain text as well as a full
        // document.
        xmlWriterSettings.ConformanceLevel = ConformanceLevel.Auto;
        var xmlWriter = XmlWriter.Create(result, xmlWriterSettings);

        var transform = new XslCompiledTransform(debug);
        var parameter = new LoadExtension().CreateArgumentList(option, debug);

        XmlReader xmlReader = null;
        try
        {
            xmlReader = XmlReader.Create(xml);

            // The two true flags enable the document() function and embedded script in the
            // stylesheet.
            var xsltSettings = new XsltSettings(true, true);
            transform.Load(xsl, xsltSettings, new XmlUrlResolver());
            try
            {
                var evidence = Assembly.GetExecutingAssembly().Evidence;
                var resolver = new XmlSecureResolver(new XmlUrlResolver(), evidence);
                transform.Transform(xmlReader, parameter, xmlWriter, resolver);
            }
            catch (XsltException ex)
            {
                //<xsl:message terminate="yes">使わなければ、基本エラー発生しないはず。
                Console.Out.WriteLine("XSLT変換エラー");
                PrintValue(ex);
                return false;
            }

            if (0 < result.Length)
            {
                // The encoding comes from the stylesheet's xsl:output settings.
                File.WriteAllText(output, result.ToString(), transform.OutputSettings.Encoding);
            }
            return 0 < result.Length;
        }
        finally
        {
            if (xmlReader != null)
                xmlReader.Close();
            xmlWriter.Close();
        }
    }

    public static void CommandHelpMessage()
    {
        var xsltArgs = ListModule.OfArray(
            new [] { new Tuple<string, string>("XSLT", "XSLTテンプレートのパス"),
                     new Tuple<string, string>("XML", "変換対象XMLのパス"),
                     new Tuple<string, string>("OUTPUT", "変換結果の出力先パス"),
                     new Tuple<string, string>("[OPTION]", "XSLTに渡すオプション文字列を指定可能。\r\n\t[ name=key; [name=key;].. ]\r\n\t name XSLTのパラメータ名\r\n\t key 値"),
                     new Tuple<string, string>("[/d]", "デバッグメッセージを出力します。") 
            });

        Func<string, string, string> joinArgs = (s, n) => s + " " + n;
        // With an empty seed the result starts with a space, e.g. " XSLT XML OUTPUT [OPTION]
        // [/d]".
        var execFormat = xsltArgs.Select(a => a.Item1).Aggregate("", joinArgs);

        Action<Tuple<string, string>> messageFormat = x =>
            {
                Console.Out.WriteLine(" " + x.Item1);
                Console.Out.WriteLine("\t" + x.Item2);
            };

        Console.Out.WriteLine("コマンドヘルプ");
        Console.Out.WriteLine("XSLTConvertor " + execFormat);
        foreach (var a in xsltArgs)
            messageFormat(a);
    }

    //Nugetから取得した、FsPathがなぜか変な挙動を示すので、自力で作ることにした。
    public static string ConvertPath(string path)
    {
        try
        {
            // If GetFullPath throws, for example on invalid characters, the input is returned
            // unchanged.
            return Path.GetFullPath(path);
        }
        catch (Exception)
        {
            return path;
        }
    }

    public static Tuple<string, string, string, string, bool> GetParameter()
    {
        // Index 0 is the executable path, so the user's arguments start at index 1.
        var args = ListModule.OfArray(Environment.GetCommandLineArgs());
        
        var option = "";
        var isDebug = false;

        // The fourth user argument is either the debug switch or the option string. "a.xsl b.xml
        // out.txt /d" sets debug with an empty option.
        if (4 < args.Length)
        {
            var optionOrDebug = args[4];
            if (string.Equals(optionOrDebug, "/d"))
                isDebug = true;
            else option = args[4].Trim('"');
        }

        if (5 < args.Length)
        {
            // A fifth user argument decides debug on its own. "x y z /d foo" therefore ends with
            // debug false.
            isDebug = string.Equals(args[5], "/d");
        }

        // The check runs after the optional arguments are read. With fewer than three user
        // arguments, neither earlier branch applies.
        if (args.Length < 4)
        {
            Console.Out.WriteLine("パラメータが不正です。");
            Console.Out.WriteLine("");
            CommandHelpMessage();

            // Empty paths make start skip Convert. Debug is true, so the empty values are also
            // printed.
            return new Tuple<string, string, string, string,bool>("", "", "", "", true);
        }

        var xsl = args[1].Trim('"');
        var xml = args[2].Trim('"');
        var output = args[3].Trim('"');

        return new Tuple<string, string, string, string, bool>(
            ConvertPath(xsl), ConvertPath(xml), ConvertPath(output), 
            option, isDebug);
    }

    public static void start()
    {
        var param = GetParameter();
        var xsl = param.Item1;
        var xml = param.Item2;
        var output = param.Item3;
        var option = param.Item4;
        var isDebug = param.Item5;

        if (isDebug)
        {
            Console.Out.WriteLine("[Debug Message ON]");
            Console.Out.WriteLine(new String('-', 50));
            Console.Out.WriteLine("xsl=\"" + xsl + "\"");
            Console.Out.WriteLine("xml=\"" + xml + "\"");
            Console.Out.WriteLine("output=\"" + output + "\"");
            Console.Out.WriteLine("option=\"" + option + "\"");
        }

        // An empty xsl means GetParameter rejected the arguments.
        if (!String.IsNullOrEmpty(xsl))
        {
            try
            {
                if (Convert(xsl, xml, output, option, isDebug))
                    Console.Out.WriteLine("create complete!!");
            }
            catch (Exception e)
            {
                PrintValue(e);
            }
        }
    }

    private static void PrintValue<T>(T value)
    {
        var format = new PrintfFormat<FSharpFunc<T, Unit>, TextWriter, Unit, Unit, T>("%A");
        PrintfModule.PrintFormatLineToTextWriter(Console.Out, format).Invoke(value);
    }
}
