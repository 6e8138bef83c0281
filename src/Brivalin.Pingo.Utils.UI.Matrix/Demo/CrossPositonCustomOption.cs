/*
 * Supplies a CustomOption built around a single CrossPositionBarItems instance: its Images and
 * BarItems back the Icons and CustomBarItems overrides, and its popup button opens a
 * DefaultDoubleClickPopupImpl for the Matrix's selected rows. RegistorOperation adds the four Demo
 * column operations to OperationHandler.
 */
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using Brivalin.Pingo.Utils.UI.Matrix.InsertColumn;

using DevExpress.Utils;
using DevExpress.XtraBars;
using Galvefen.Foundation.Utils.Logger;

namespace Brivalin.Pingo.Utils.UI.Matrix.Demo
{
    public class CrossPositonCustomOption : CustomOption
    {
        CrossPositionBarItems cpBar;
        
        public CrossPositonCustomOption()
            : base()
        {
            cpBar = new CrossPositionBarItems();
            // The handler is wired once per instance, and the same cpBar also supplies icons and
            // bar items and is disposed in Dispose.
            cpBar.PopupButton.ItemClick += new ItemClickEventHandler(PopupButton_ItemClick);
        }

        void PopupButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            DefaultDoubleClickPopupImpl popupShow = new DefaultDoubleClickPopupImpl();
            // A new popup object is created on every click and given the selection as it is at
            // that moment.
            popupShow.OnMessage(Matrix.SelectedRows);
        }

        public override Images Icons
        {
            get { return cpBar.Images; }
        }


        public override void RegistorOperation()
        {
            OperationHandler.Register(new OperationAvgAmount());
            OperationHandler.Register(new OperationBreakEvent());
            OperationHandler.Register(new OperationPL());
            OperationHandler.Register(new OperationUnrealized());
        }

        public override BarItem[] CustomBarItems
        {
            get { return cpBar.BarItems; }
        }


        public override void Dispose()
        {
            cpBar.Dispose();
        }
    }
}
