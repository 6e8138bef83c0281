namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    /// <summary>
    /// 文件来源类型
    /// </summary>
    public enum ArgsType
    {
        /// <summary>
        /// 来自WebService的部分数据：静态网格数据源
        /// </summary>
        WebService,

        /// <summary>
        /// 来自WebService的全部数据
        /// </summary>
        WebServiceAll,

        /// <summary>
        /// 来自文件的部分数据：静态网格数据源
        /// </summary>
        File,

        /// <summary>
        /// 来自文件的全部数据
        /// </summary>
        FileAll,

        /// <summary>
        /// 来自内容的部分数据：静态网格数据源
        /// </summary>
        Content,

        /// <summary>
        /// 来自内容的全部数据
        /// </summary>
        ContentAll,
    }
}
