/*
 * Cuts an excerpt for display around the earliest keyword match in a text.
 */
namespace WELVOZA.lib.comm
{
    public class ruan_sys
    {
        /// <summary>
        /// 截取str中关键字第一次出现处前后各around个字符的片段; 没有关键字时返回str原样
        /// </summary>
        /// <param name="str">原文</param>
        /// <param name="keystr">关键字, 可含多个词</param>
        /// <param name="start">开始查找的位置</param>
        /// <param name="len">片段的长度</param>
        /// <param name="around">关键字前后各取的字符数</param>
        public static string jiqu_key_str2(string str, string keystr, int start, out int len, int around)
        {
            int pos = -1;
            int keylen = 0;
            // Of all the words, the one found earliest from start wins. On a tie, the earlier word
            // in keystr is kept, because p < pos is strict.
            foreach (string w in Spliter.DoSplit(keystr))
            {
                // A start greater than str.Length makes IndexOf throw.
                int p = str.IndexOf(w, start, System.StringComparison.OrdinalIgnoreCase);
                if (p != -1 && (pos == -1 || p < pos))
                {
                    pos = p;
                    keylen = w.Length;
                }
            }
            if (pos == -1)
            {
                len = str.Length;
                return str;
            }
            // Example: a keyword at 14 of length 5 with around 6 gives from 8, to 25 and len 17.
            // Both ends are clamped to the string.
            int from = System.Math.Max(pos - around, 0);
            int to = System.Math.Min(pos + keylen + around, str.Length);
            len = to - from;
            return str.Substring(from, len);
        }
    }
}
