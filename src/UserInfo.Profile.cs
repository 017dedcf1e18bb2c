namespace ixdavan
{
    using System.Text.RegularExpressions;

    public partial class UserInfo
    {
        //{n}, 不含 Query 标签的 {{name}}
        private static readonly Regex R_profile = new Regex("(?<!\\{)\\{(?<index>[0-9]{1,2})\\}(?!\\})");

        /// <summary>
        /// 以用户资料替换格式串中的 {0}..{39}, 顺序同 GetProfileData
        /// (0 UserName, 1 UserEmail, 2 usertitle ... 35 UserID ... 39 TitlePic)
        /// </summary>
        private void ReplaceProfileValues(ref string format, string[] profile)
        {
            // An index at or beyond the array length keeps its text. For example, "{45}" against
            // 40 values stays "{45}".
            format = R_profile.Replace(format, delegate(Match m)
            {
                int i = int.Parse(m.Groups["index"].Value);
                return (i < profile.Length) ? profile[i] : m.Value;
            });
        }
    }
}
