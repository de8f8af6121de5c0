/*
 * Supplies string helpers under the urn:fs_common extension namespace: Proper turns
 * underscore-separated names into Pascal case through StringTemplate's function objects and F# map
 * and fold, GetLocalName camel-cases Proper's output, GetTypeText maps type names to a few labels,
 * and Format fills ten placeholders.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using TextFormatting;

namespace XSLTConvertor.Extension
{
    [Serializable()]
    [Extension("urn:fs_common")]
    public class FsCommon
    {
        public string Proper(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Text without underscores comes back unchanged, so "order" stays lower-case while
            // "order_line" becomes "OrderLine".
            if (text.IndexOf('_') < 0)
                return text;


            // Each split part is capitalized and folded left onto "", so "a__b" yields "AB"
            // because the empty middle part adds nothing.
            return ListModule.Fold<string, string>(new StringTemplate.ConcatenateStrings(), "",
                ListModule.Map<string, string>(new StringTemplate.CapitalizeFirst(), ListModule.OfArray(text.Split(new System.Char[] { '_' }))));
        }
        public string GetLocalName(string text)
        {
            string proper = this.Proper(text);
            if (string.IsNullOrEmpty(proper))
                return proper;
            // Lower-cases the first letter of Proper's result: "order_line_id" gives
            // "orderLineId".
            return proper[0].ToString().ToLower() + proper.Substring(1);
        }
        
        public string GetTypeText(string type_text, string size_text)
        {
            decimal size;
            // A failed parse leaves size at 0, so NUMBER with an unreadable size maps to Integer;
            // sizes up to 7 give Integer, larger ones Long.
            decimal.TryParse(size_text, out size);
            switch (type_text.ToUpper())
            {
                case "DATE":
                    return "Date";
                case "TIMESTAMP":
                    return "Timestamp";
                case "NUMBER":
                    if (size <= 7)
                    {
                        return "Integer";
                    }
                    else
                    {
                        return "Long";
                    }
                default:
                    return "String";
            }
        }
        public string Format(string text, string a, string b, string c, string d, string e, string f, string g, string h, string i, string j)
        {
            // Arguments a to j fill {0} to {9} in that order.
            var list = FSharpList<string>.Cons(a, FSharpList<string>.Cons(b, FSharpList<string>.Cons(c, FSharpList<string>.Cons(d, FSharpList<string>.Cons(e, FSharpList<string>.Cons(f, FSharpList<string>.Cons(g, FSharpList<string>.Cons(h, FSharpList<string>.Cons(i, FSharpList<string>.Cons(j, FSharpList<string>.Empty))))))))));

            return StringTemplate.FillPlaceholders(text, list, 9);
        }
    }
}
