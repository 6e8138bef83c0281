namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    public enum ConditionType
    {
        /// <summary>
        /// None carries no operator. Each other member stands for the comparison in its note.
        /// </summary>
        None,  
        /// <summary>
        /// 相当于 ==
        /// </summary>
        Equal,         
        /// <summary>
        /// 相当于 &gt;
        /// </summary>
        Greater,       
        /// <summary>
        /// 相当于 &lt;
        /// </summary>
        Smaller,       
        /// <summary>
        /// 相当于 !=
        /// </summary>
        NotEqual,      
        /// <summary>
        /// 相当于 &lt;=
        /// </summary>
        NotGreater,    
        /// <summary>
        /// 相当于 &gt;=
        /// </summary>
        NotSmaller,      
    }
}
