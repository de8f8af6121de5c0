/*
 * Fills numbered {n} placeholders from an F# list by recursion, and defines two F# function
 * objects, one joining two strings and one upper-casing a first character.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace TextFormatting
{
    internal static class StringTemplate
    {
        internal static string FillPlaceholders(string text, FSharpList<string> list, int count)
        {
            // Replaces from the highest index down: count 9 fills {9} from list[9], then {8},
            // until {0} ends the recursion; a count past the list's last index fails.
            var p = "{" + count.ToString() + "}";
            var r = text.Replace(p, list[count]);
            if (count == 0)
                return r;
            return FillPlaceholders(r, list, count - 1);
        }

        [Serializable()]
        internal class ConcatenateStrings : OptimizedClosures.FSharpFunc<string, string, string>
        {
            internal ConcatenateStrings()
            {
            }

            public override string Invoke(string s, string n)
            {
                return s + n;
            }
        }

        [Serializable()]
        internal class CapitalizeFirst : FSharpFunc<string, string>
        {
            internal CapitalizeFirst()
            {
            }

            public override string Invoke(string a)
            {
                // Empty strings are returned as they are, because a[0] would fail on them.
                if (a.Length == 0)
                    return a;
                return a[0].ToString().ToUpper() + a.Substring(1);
            }
        }
    }
}
