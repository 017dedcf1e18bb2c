namespace ixdavan {
  using System.Reflection;
  using System.Text.RegularExpressions;
  using ixdavan.BaseClasses;

	public partial class ForumInfo {
    //{name}, 不含 Query 标签的 {{name}}
    private static readonly Regex R_var = new Regex("(?<!\\{)\\{(?<name>\\w+)\\}(?!\\})");

    /// <summary>
    /// 以当前版面/分类/主题/帖子的信息替换格式串中的 {属性名},
    /// 即 ForumControl 的属性, 如 {ForumID}、{ForumTitle}、{ThreadTopic}、{bbsAuthor};
    /// 其余 {name} 留给 Query 标签(QueryString)处理.
    /// </summary>
    private void _InitVars1(ref string strFormat) {
      strFormat = R_var.Replace(strFormat, delegate(Match m) {
        PropertyInfo p = typeof(ForumControl).GetProperty(m.Groups["name"].Value, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        // Names that are not readable public properties declared on ForumControl are kept
        // verbatim, so the Query step can still replace them. A null value becomes empty.
        if (p == null || !p.CanRead) return m.Value;
        object v = p.GetValue(this, null);
        return (v == null) ? string.Empty : v.ToString();
      });
    }
  }
}
