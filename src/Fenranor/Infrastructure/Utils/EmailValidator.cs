/*
 * Checks a string against a fixed email regular expression with Regex.IsMatch; the pattern is
 * anchored at both ends, so the whole string must match.
 */
using System.Text.RegularExpressions;

namespace Fenranor.Infrastructure.Utils
{
    public static class EmailValidator
    {
        //最終帳號為兩個字符以上的ASCII英文或數字，並在中間可夾雜「.」、「_」或「-」。
        private const string EmailPattern = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";

        /// <summary>
        /// 驗證email字串是否符合格式
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool Validate(string email)
        {
            // A null email throws ArgumentNullException from Regex.IsMatch.
            return Regex.IsMatch(email, EmailPattern);
        }
    }
}
