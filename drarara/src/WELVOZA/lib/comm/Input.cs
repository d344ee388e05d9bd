/*
 * Cuts a string to at most length characters: "abcdef" with 3 gives "abc". A null str or a
 * negative length throws.
 */
namespace WELVOZA.lib.comm
{
    public class Input
    {
        /// <summary>
        /// 取字符串的前length个字符, 不足时返回原串
        /// </summary>
        public static string GetSubString(string str, int length)
        {
            if (str.Length <= length)
            {
                return str;
            }
            return str.Substring(0, length);
        }
    }
}
