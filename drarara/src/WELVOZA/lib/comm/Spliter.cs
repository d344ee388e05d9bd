/*
 * Splits keyword text on spaces, tabs and ideographic spaces and drops empty pieces. A null input
 * gives an empty array.
 */
namespace WELVOZA.lib.comm
{
    /// <summary>
    /// 关键字分词
    /// </summary>
    public class Spliter
    {
        /// <summary>
        /// 把关键字按空格(含全角空格)分成词
        /// </summary>
        public static string[] DoSplit(string str)
        {
            return (str ?? "").Split(new char[] { ' ', '\t', '\u3000' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
