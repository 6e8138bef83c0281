using DevExpress.XtraGrid;
using Brivalin.Pingo.Utils.UI.Matrix.Data;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using DevExpress.XtraGrid.Views.Grid;

namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
	/// <summary>
	/// Bundles a DevExpress grid, its view, the InnerDataSource bound to it and the MatrixObject
	/// whose fields define that source's columns.
	/// </summary>
	public interface IMatrix
    {      
        /// <summary>
        /// 选中行的Key集合，以逗号隔开
        /// </summary>
        string SelectedRows { get; }

        /// <summary>
        /// GridControl
        /// </summary>
        GridControl GridControl { get; }

        /// <summary>
        /// gridView1
        /// </summary>
        GridView GridView { get; }

        /// <summary>
        /// DataSource
        /// </summary>
        InnerDataSource DataSource { get; }

        /// <summary>
        /// 检索条件
        /// </summary>
        string SearchCondition { get; }

        /// <summary>
        /// 网格对象
        /// </summary>
        MatrixObject MatrixObject { get; }
    }
}
