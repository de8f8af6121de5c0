/*
 * Builds the XsltArgumentList passed to the transform. Name=value pairs from the option string
 * become stylesheet parameters. Extension objects are added for each exported class carrying an
 * ExtensionAttribute, found in any DLL in or below the executing assembly's directory.
 */
using Microsoft.FSharp.Core;
using XSLTConvertor.Extension;

namespace XSLTConvertor.Extension
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Xsl;
    using Microsoft.FSharp.Collections;

    public class LoadExtension
    {
        /// <summary>
        /// Each DLL yields a list of (namespace URI, instance) pairs. Aggregate concatenates them
        /// in the order Directory.GetFiles returns the files.
        /// </summary>
        internal FSharpList<Tuple<string, object>> GetExtensionInstance()
        {
            var dllFileDirectory = Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location);
            Func<FSharpList<Tuple<string, object>>, FSharpList<Tuple<string, object>>, FSharpList<Tuple<string, object>>> fold =
                (sum, i) => ListModule.Append(sum, i);

            var initList = FSharpList<Tuple<string, object>>.Empty;
            var allDll = Directory.GetFiles(dllFileDirectory, "*.dll", SearchOption.AllDirectories);
            var fs = Array.ConvertAll(
                allDll, d => CreateExtensionInstance(d));

            return fs.Aggregate(initList, fold);
        }

        internal XsltArgumentList GetXsltOptions(string option)
        {
            var args = new XsltArgumentList();

            Action<string> setExtensionArgument = elem => {
                // "a=b=c" splits into three parts and is ignored. Only exactly one '=' gives a
                // parameter.
                var argsPair = Array.ConvertAll(elem.Split('='), _ => _.Trim());
                if (argsPair.Length == 2) 
	                {
		                // Parameters are added with the empty namespace URI.
		                args.AddParam(argsPair[0], "", argsPair[1]);
	                }
            };

            // The option must be bracketed and contain '=' after the first character, otherwise no
            // parameters are added.
            if (option.StartsWith("[") && option.EndsWith("]") && 
                0 < option.IndexOf("="))
            {
                // "[p=1; q=2;]" becomes "p=1", " q=2" and "". The parts are trimmed, and the empty
                // part is dropped by the length check.
                foreach (var a in option.Trim('[').Trim(']').Split(';'))
                    setExtensionArgument(a);
            }

            return args;
        }

        public XsltArgumentList CreateArgumentList(string option, bool debug)
        {
            var args = GetXsltOptions(option);
            Action<Tuple<string, object>> addExtensionObject = e => {
                if (debug) 
	                {
		                var format = new PrintfFormat<FSharpFunc<string, FSharpFunc<object, Unit>>, TextWriter, Unit, Unit, Tuple<string, object>>("AddExtensionObject: %s, %A");
		                PrintfModule.PrintFormatLineToTextWriter(Console.Out, format).Invoke(e.Item1).Invoke(e.Item2);
	                }

                // XsltArgumentList throws if two extensions use the same namespace URI, and the
                // exception leaves CreateArgumentList.
                args.AddExtensionObject(e.Item1, e.Item2);
            };

            foreach (var extension in GetExtensionInstance())
                addExtensionObject(extension);

            return args;
        }

        internal FSharpList<Tuple<string,object>> CreateExtensionInstance(string path)
        {
            // Skips the assembly that defines ExtensionAttribute.
            if (path.EndsWith("XSLTConvertor.Extension.dll"))
                return FSharpList<Tuple<string,object>>.Empty;

            Func<Type, Tuple<string, object>> pair = type =>
                {
                    var attributes = type.GetCustomAttributes(typeof (ExtensionAttribute), true);
                    if (null != attributes && 0 < attributes.Length)
                    {
                        var ns = ((ExtensionAttribute) (attributes[0])).NamespaceUri;
                        // Activator needs a public parameterless constructor. If any type fails
                        // here, the catch below discards every extension in that assembly.
                        return new Tuple<string,object>(ns, Activator.CreateInstance(type));
                    }

                    // The empty namespace marks the type for removal by the filter below.
                    return new Tuple<string, object>("", null);
                };

            try
            {
                var assembly = Assembly.LoadFile(path);

                //C#specific code
                var extensions = assembly.GetExportedTypes()
                    .Where(type => type.IsClass)
                    .Select(pair)
                    .Where(extension => !string.IsNullOrEmpty(extension.Item1))
                    .ToArray();

                return ListModule.OfArray(extensions);
            }
            catch (Exception)
            {
                return FSharpList<Tuple<string, object>>.Empty;
            }
        }        
    }
}
