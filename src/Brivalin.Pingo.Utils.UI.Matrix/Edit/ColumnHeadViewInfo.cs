/*
 * Holds the description of one grid column: an inner id, a LanguageObject carrying its captions,
 * and the GridColumn it is bound to. ComplexEditGrid creates these from header definitions, uses
 * InnerID as the DataTable column name, and sets GridColumn only after the table has been bound.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Brivalin.Frame.Language;

namespace Brivalin.Pingo.Utils.UI.Matrix.Edit
{
    /// <summary>
    /// 表头信息
    /// </summary>
    class ColumnHeadViewInfo
    {
        #region property
        LanguageObject languageObject;
        /// <summary>
        /// 表头语言对象
        /// </summary>
        public LanguageObject LanguageObject
        {
            get { return languageObject; }
            set { languageObject = value; }
        }

        string innerID;
        /// <summary>
        /// 表头内部代号
        /// </summary>
        public string InnerID
        {
            get { return innerID; }
            set { innerID = value; }
        }

        /// <summary>
        /// This is null until the owning grid binds its data and assigns the matching view column.
        /// </summary>
        GridColumn gridColumn;
        /// <summary>
        /// 对应的表头对象
        /// </summary>
        public GridColumn GridColumn
        {
            set { gridColumn = value; }
            get { return gridColumn; }
        }
        #endregion
        #region constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public ColumnHeadViewInfo() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="obj"></param>
        /// <param name="col"></param>
        public ColumnHeadViewInfo(string id, LanguageObject obj, GridColumn col)
        {
            // Assigns all three members at once, unlike the parameterless form, which
            // ComplexEditGrid fills in one member at a time.
            innerID = id;
            languageObject = obj;
            gridColumn = col;
        }
        #endregion
    }
}
