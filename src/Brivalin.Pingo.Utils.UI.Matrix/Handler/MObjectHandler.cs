/*
 * Offers the configured matrix objects as menu buttons and switches the matrix to the one clicked.
 * It also saves and loads a single matrix object as an XML file. CreateMenu stores the config and
 * queues a worker that waits until the matrix is loaded and then re-invokes itself on the UI
 * thread. There it inserts one button per object, in config order, at the top of the menu.
 * SetBarItemsText reapplies each object's DisplayName to its button.
 */
using Brivalin.Frame.Utils;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using DevExpress.XtraBars;
using System.Collections.Generic;
using System.Threading;



namespace Brivalin.Pingo.Utils.UI.Matrix.Handler {
    public class MObjectHandler {
        private Matrix matrix;
        private MatrixConfig matrixConfig;
        private Dictionary<BarItem, MatrixObject> barItem2MObject;

        public MObjectHandler (Matrix matrix) {
            this.matrix = matrix;
            barItem2MObject = new Dictionary<BarItem, MatrixObject>();
        }

        internal void SetBarItemsText () {
            foreach (BarItem b in barItem2MObject.Keys) {
                b.Caption = barItem2MObject[b].DisplayName;
            }
        }

        /// <summary>
        /// A null config returns without touching the stored config or the menu.
        /// </summary>
        internal void CreateMenu (BarSubItem mObjectMenu, MatrixConfig mconfig) {
            if (mconfig == null) { return; }
            matrixConfig = mconfig;
            ThreadPool.QueueUserWorkItem(CreateMObjectMenu, mObjectMenu);
            return;
        }

        /// <summary>
        /// The first run is on a pool thread and polls every 500 ms. It then Invokes itself with
        /// the same menu, and on the UI thread the loop exits at once.
        /// </summary>
        private void CreateMObjectMenu (object obj) {
            while (!matrix.IsLoaded) {
                Thread.Sleep(500);
            }
            if (matrix.InvokeRequired) {
                matrix.Invoke(new WaitCallback(CreateMObjectMenu), obj);
                return;
            }
            BarSubItem mobjectMenu = obj as BarSubItem;
            MatrixConfig mconfig = matrixConfig;
            barItem2MObject.Clear();
            int linkIndex = 0;
            // Buttons go to link positions 0, 1, 2 and so on, ahead of any links already in the
            // menu.
            foreach (MatrixObject mo in mconfig.Objects) {
                BarButtonItem mobjectButton = new BarButtonItem();
                mobjectButton.Caption = mo.DisplayName;
                mobjectButton.ItemClick += new ItemClickEventHandler(item_ItemClick);
                mobjectMenu.ItemLinks.Insert(linkIndex, mobjectButton);
                barItem2MObject.Add(mobjectButton, mo);
                linkIndex++;
            }
            // The menu is enabled only after all buttons are in place.
            mobjectMenu.Enabled = true;
        }

        private void item_ItemClick (object sender, ItemClickEventArgs e) {
            if (barItem2MObject.ContainsKey(e.Item)) {
                matrix.SetMatrixObject(barItem2MObject[e.Item]);
            }
        }

        internal void SaveMObject (MatrixObject mobject, string file) {
            XmlUtil.SerializeFile(mobject, file);
        }

        /// <summary>
        /// Returns null if the file does not deserialize to a MatrixObject.
        /// </summary>
        internal MatrixObject LoadMObject (string file) {
            object obj = XmlUtil.DeserializeFile(typeof(MatrixObject), file);
            return obj as MatrixObject;
        }
         
    }
}
