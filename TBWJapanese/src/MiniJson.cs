/*
 * Reads a JSON object of string values into key/value pairs by moving one shared index, passed by
 * ref, through the text. Each helper skips whitespace where it is allowed, consumes what it
 * expects and leaves the index just past it. Any mismatch throws a FormatException carrying the
 * index where reading stopped, and ParseStringPairs lets it reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TBWJapanese
{
    // 値がすべて文字列の JSON オブジェクトだけを読む小さな読み手。
    internal static class MiniJson
    {
        // 組はファイルの順に返し、重複したキーもそのまま残す。形式が違えば FormatException。
        internal static List<KeyValuePair<string, string>> ParseStringPairs(string json)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            int i = 0;
            Expect(json, ref i, '{');
            // An empty object is handled on its own because the loop below always reads one pair
            // first; '{}' with any spacing inside gives an empty list.
            if (SkipSpace(json, ref i) == '}')
            {
                i++;
            }
            else
            {
                char next;
                do
                {
                    string key = ReadString(json, ref i);
                    Expect(json, ref i, ':');
                    pairs.Add(new KeyValuePair<string, string>(key, ReadString(json, ref i)));
                    next = Take(json, ref i);
                } while (next == ',');
                // Take has already moved past the character, so i - 1 names it; at end of input
                // Take returns '\0', e.g. {"a":"b" plus a trailing space (9 characters) reports 9.
                if (next != '}') throw Error(i - 1);
            }
            // Only whitespace may follow the closing brace, so a second '{' after the object fails
            // here.
            if (SkipSpace(json, ref i) != '\0') throw Error(i);
            return pairs;
        }

        // 空白を飛ばし、次の文字を返す (終わりなら '\0')。
        static char SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            return i < s.Length ? s[i] : '\0';
        }

        static char Take(string s, ref int i)
        {
            char c = SkipSpace(s, ref i);
            i++;
            return c;
        }

        static void Expect(string s, ref int i, char c)
        {
            if (Take(s, ref i) != c) throw Error(i - 1);
        }

        static string ReadString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var sb = new StringBuilder();
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                // A backslash as the last character reads as '\0' and throws in the default case.
                char e = i < s.Length ? s[i++] : '\0';
                switch (e)
                {
                    case '"': case '\\': case '/': sb.Append(e); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        ushort code;
                        if (i + 4 > s.Length || !ushort.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) throw Error(i);
                        sb.Append((char)code);
                        i += 4;
                        break;
                    default: throw Error(i - 1);
                }
            }
            // The input ended before the closing quote.
            throw Error(i);
        }

        static FormatException Error(int at)
        {
            return new FormatException("JSON の形式が不正 (" + at + " 文字目)");
        }
    }
}
