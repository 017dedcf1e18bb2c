namespace ixdavan.FunctionModules
{
    /// <summary>
    /// 帖子搜索模块
    /// </summary>
    public class SearchModule
    {
    }
}
