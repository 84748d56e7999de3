/*
 * Formats any sequence as a bracketed, separated string, either on one line or with one item per
 * indented line. Every overload funnels into the one that takes a projection and a direction, and
 * the default projection prints nulls as "null". The builder appends each item followed by a
 * separator. It then strips the last separator by removing its first character and trimming the
 * whitespace left behind, and closes with the ending. A null sequence yields "<nullCollection>"
 * and an empty one yields "{}".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MIVEFEN.ExtendedInput.Extensions.Printables
{
    public static class PrintableExtensions
    {
        /// <summary>
        /// Literal text placed before the first item, between items and after the last.
        /// </summary>
        public struct Options
        {
            public string opening;
            public string separator;
            public string ending;
            public Options(string opening, string separator, string ending)
            {
                this.opening = opening;
                this.separator = separator;
                this.ending = ending;
            }
        }

        static readonly Options horizontalOptions = new Options("{ ", ", ", " }");
        static readonly Options verticalOptions = new Options("{\n  ", ",\n  ", "\n}");

        /// <summary>
        /// For an unconstrained T this test is false for plain value types, and true for an empty
        /// Nullable or a null reference.
        /// </summary>
        private static string ToString<T>(T item)
        {
            // Do a null check for value types without using null coalescing '??' operator
            if (item == null)
            {
                return "null";
            }
            else
            {
                return item.ToString();
            }
        }

        public static string ToPrintableString<T>(this IEnumerable<T> collection)
        {
            return ToPrintableString(collection, PrintDir.Horizontal);
        }

        public static string ToPrintableString<T>(this IEnumerable<T> collection, PrintDir dir)
        {
            return ToPrintableString(collection, ToString, dir);
        }


        public static string ToPrintableString<T, TOut>(this IEnumerable<T> collection, Func<T, TOut> func)
        {
            return ToPrintableString(collection, func, PrintDir.Horizontal);
        }

        public static string ToPrintableString<T, TOut>(this IEnumerable<T> collection, Func<T, TOut> func, PrintDir dir)
        {
            if (collection == null) { return "<nullCollection>"; }

            // Count() enumerates the sequence once, and the loop below enumerates it again.
            int count = collection.Count();

            if (count == 0) { return "{}"; }

            // Any direction other than Horizontal uses the vertical layout.
            Options opts = ((dir == PrintDir.Horizontal) ? horizontalOptions : verticalOptions);

            StringBuilder sb = new StringBuilder();

            sb.Append(opts.opening);

            foreach (T item in collection)
            {
                sb.Append(func(item)).Append(opts.separator);
            }

            // Example, horizontal with items 1 and 2: "{ 1, 2, " loses the comma two places from
            // the end, giving "{ 1, 2 ". TrimEnd then drops the trailing space before " }" is
            // added.
            TrimEnd(sb.RemoveLast(opts.separator.Length));

            sb.Append(opts.ending);

            return sb.ToString();
        }

        static StringBuilder RemoveLast(this StringBuilder builder)
        {
            return RemoveLast(builder, 1);
        }

        static StringBuilder RemoveLast(this StringBuilder builder, int count)
        {
            if (builder.Length > (count - 1))
            {
                builder.Remove(builder.Length - count, 1);
            }
            return builder;
        }

        static StringBuilder TrimEnd(this StringBuilder sb)
        {
            if (sb == null || sb.Length == 0)
                return sb;

            int i = sb.Length - 1;
            for (; i >= 0; i--)
                if (!char.IsWhiteSpace(sb[i]))
                    break;

            if (i < sb.Length - 1)
                sb.Length = i + 1;

            return sb;
        }
    }


}
