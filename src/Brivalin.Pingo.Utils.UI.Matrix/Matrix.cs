/*
 * A DevExpress grid user control that shows records described by a matrix configuration and colors
 * cells by configured rules. SetParameter, or the Parameter setter, strips column, table-format
 * and toolbar fragments from the parameter XML. It deserializes the rest into ModuleArgs and takes
 * a MatrixConfig inline, from a file under the startup folder, or from a web service.
 * SetMatrixObject then installs one MatrixObject, rebuilding columns and the InnerDataSource and
 * reinitializing the handler objects that reach back into this control. GetParameter serializes
 * the current state into the same XML shape.
 */
using Brivalin.Frame.Controller;
using Brivalin.Frame.Language;
using Brivalin.Frame.Utils;
using Brivalin.Plugin.Imp;
using Brivalin.Pingo.Utils.UI.Matrix.Data;
using Brivalin.Pingo.Utils.UI.Matrix.Handler;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Export;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraExport;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Brivalin.Pingo.Utils.UI.Matrix
{
    public class Matrix : IPluginDevImpl,ILanguage,Pingo.Utils.UI.Matrix.Utils.IMatrix,Brivalin.Common.Format.Imp.FormatListener
    {
        /// <summary>
        /// The handler objects below are created once in the constructor, most of them taking this
        /// control as an argument; SetMatrixObject clears and reinitializes them whenever the
        /// matrix object changes.
        /// </summary>
        MObjectHandler mobjHandler;
        FilterHandler filterHandler;
        ColumnsHandler columnsHandler;
        DataHandler dataHandler;
        MQDataSource mqDataSource;
        MenuItemHandler menuItemHandler;
        PopupHandler popupHandler;
        CustomOptionHandler customOptionHandler;
        SearchHandler searchHandler;

        /// <summary>
        /// matrixConfig holds the whole deserialized configuration, including the Style rules read
        /// by GetMatrixStyle; matrixObject is the result of Clone() on the object last passed to
        /// SetMatrixObject.
        /// </summary>
        MatrixConfig matrixConfig;
        MatrixObject matrixObject;
        /// <summary>
        /// Column color rules keyed by the matrix object's Name, rebuilt on every SetMatrixObject
        /// and applied before the configured Style rules in gridView1_RowCellStyle.
        /// </summary>
        Utils.ColumnColorSet colorSet;

        /// <summary>
        /// Mirrors Start and Stop calls and is reported by IsStarted.
        /// </summary>
        bool isStart = false;
       
        /// <summary>
        /// Maps each localizable bar item to a two-element caption array: index 0 is used for every
        /// language except Chinese, index 1 for Chinese.
        /// </summary>
        Dictionary<BarItem, object[]> languageBarItemDic;
        /// <summary>
        /// Bound to gridControl1 and replaced on each SetMatrixObject; the double-click handler
        /// uses it to turn data-source row indexes back into records.
        /// </summary>
        InnerDataSource dataSource;

        /// <summary>
        /// These internal accessors let the handler classes reach this control's data source,
        /// toolbar items, images, search panel and load state.
        /// </summary>
        internal MQDataSource MQDataSource
        {
            get { return mqDataSource; }
        }

        internal BarItem RefreshButton
        {
            get { return tbiRefresh; }
        }

        internal MatrixConfig MatrixConfig
        {
            get { return matrixConfig; }
        }

        public MatrixObject MatrixObject
        {
            get { return matrixObject; }
        }

        internal BarManager BarManager
        {
            get { return barManager1; }
        }

        internal DevExpress.XtraBars.Bar ToolBar
        {
            get { return this.toolbar; }
        }

        /// <summary>
        /// True once the Load event has fired.
        /// </summary>
        internal bool IsLoaded
        {
            get { return isLoaded; }
        }

        internal DataHandler DataHandler
        {
            get { return dataHandler; }
        }

        internal MenuItemHandler MenuItemHandler
        {
            get { return menuItemHandler; }
        }

        /// <summary>
        /// Format dialog that reports back through this control as its FormatListener; SetFormat
        /// recreates it when it has been disposed.
        /// </summary>
        private Brivalin.Common.Format.FormatObject m_FormatObject = null;
        /// <summary>
        /// Set to true by Copy and returned from it.
        /// </summary>
        private bool m_bIsCopy = false;
        internal DevExpress.Utils.ImageCollection ImageCollection
        {
            get { return this.imageCollection1; }
        }

        /// <summary>
        /// XML fragments, the ColumnsViews and Table elements, captured by SetParameter and applied
        /// to the columns handler in Matrix_Load, after SetMatrixObject has created the columns.
        /// </summary>
        string m_TableColumnsParams = "";
        string m_TableFormatParams = "";

        bool isLoaded = false;

        internal DevExpress.XtraEditors.PanelControl SearchPanel
        {
            get { return pcSearchCondition; }
        }

        /// <summary>
        /// Loading overlay shown and hidden by SetCursor.
        /// </summary>
        internal Brivalin.UI.Loading.Loading load = new Brivalin.UI.Loading.Loading();

        /// <summary>
        /// The last parameter string given to SetParameter or the Parameter setter, with its
        /// ColumnsViews, Table and ToolBarVisiable elements removed; GetParameter returns it while
        /// no configuration is loaded.
        /// </summary>
        string originParam = "";

        /// <summary>
        /// Delegate types used to re-run SetCursor, SetFilterItemEnable and RefreshView on the UI
        /// thread through Control.Invoke.
        /// </summary>
        private delegate void NoParamDel();
        private delegate void SetCursorDel(Cursor cur);
        private delegate void SetEnableDel(bool b);

        /// <summary>
        /// Builds the control and its handlers in a set order. InitializeComponent must run before
        /// the bar items are registered with MenuItemHandler, and DataHandler must exist before
        /// MQDataSource, which is built from it. Any exception is logged at debug level and
        /// swallowed, so a failure part way through leaves the later handlers null.
        /// </summary>
        public Matrix()
        {
            m_FormatObject = new Brivalin.Common.Format.FormatObject();
            m_FormatObject.AddFormatListener(this);
            try
            {
                // Registers this ILanguage with the frame's LanguageHandler when one exists;
                // without it, captions change only through explicit Set calls such as the one at
                // the end of SetParameter.
                LanguageHandler lh = Brivalin.Frame.Controller.HandlerController.GetHandler("LanguageHandler") as LanguageHandler;
                if (lh != null)
                {
                    lh.Registor(this);
                }

                // Adds the summary, count, plus and subtract operations to the static
                // OperationHandler registry; this runs on every construction.
                Brivalin.Pingo.Utils.UI.Matrix.InsertColumn.OperationHandler.Register(new Brivalin.Pingo.Utils.UI.Matrix.InsertColumn.OperationSummary());
                Brivalin.Pingo.Utils.UI.Matrix.InsertColumn.OperationHandler.Register(new Brivalin.Pingo.Utils.UI.Matrix.InsertColumn.OperationCount());
                Brivalin.Pingo.Utils.UI.Matrix.InsertColumn.OperationHandler.Register(new Brivalin.Pingo.Utils.UI.Matrix.InsertColumn.OperationPlus());
                Brivalin.Pingo.Utils.UI.Matrix.InsertColumn.OperationHandler.Register(new Brivalin.Pingo.Utils.UI.Matrix.InsertColumn.OperationSubstract());


                InitializeComponent();
                this.Load += new EventHandler(Matrix_Load);

                // The caption table must be filled before Set runs, because Set iterates it.
                languageBarItemDic = new Dictionary<BarItem, object[]>();
                InitBarItemLanguage();

                this.mobjHandler = new MObjectHandler(this);
                this.filterHandler = new FilterHandler(this);
                this.columnsHandler = new ColumnsHandler(this);

                menuItemHandler = new MenuItemHandler();
                popupHandler = new PopupHandler(this);
                customOptionHandler = new CustomOptionHandler(this);
                searchHandler = new SearchHandler(this);

                // The LinksPersistInfo indexes follow the order the toolbar links are added in
                // InitializeComponent: 0 name, 1 refresh, 2 export, 3 popup, 4 templates, 5
                // tbiFirst, 6 style. Reordering those links requires changing these indexes.
                menuItemHandler.Register(MenuItemHandler.NAME_LABEL, tblName, toolbar.LinksPersistInfo[0]);
                menuItemHandler.Register(MenuItemHandler.REFRESH_BUTTON, tbiRefresh, toolbar.LinksPersistInfo[1]);
                menuItemHandler.Register(MenuItemHandler.EXPORT_BUTTON, tbiExport, toolbar.LinksPersistInfo[2]);
                menuItemHandler.Register(MenuItemHandler.POPUP_BUTTON, tbiPopup, toolbar.LinksPersistInfo[3]);
                menuItemHandler.Register(MenuItemHandler.TEMPLATE_MENU, tbsTemplates, toolbar.LinksPersistInfo[4]);
                menuItemHandler.Register(MenuItemHandler.STYLE_MENU, tbsStyle, toolbar.LinksPersistInfo[6]);
                menuItemHandler.Register(MenuItemHandler.THEFIRST200_BUTTON, tbiFirst, toolbar.LinksPersistInfo[5]);

                this.dataHandler = new DataHandler(this);
                this.mqDataSource = new MQDataSource(this.dataHandler);

                // gridView1 gets its RowCellStyle handler here, while bandedGridView1 gets the
                // same handler in InitializeComponent, so configured colors apply to whichever
                // view is the main view.
                gridView1.RowCellStyle += new RowCellStyleEventHandler(gridView1_RowCellStyle);
                // On disposal, the control unregisters itself from ManagerMatrixs and from the
                // theme event.
                this.Disposed += new EventHandler(Matrix_Disposed);

                ToolbarVisible = false;
            }
            catch (System.Exception ex)
            {

                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Debug(ex); ;
            }

        }

        /// <summary>
        /// Reads matrixObject without a null check, so a matrix object must already be assigned,
        /// normally through SetParameter, before the control loads. Column and table-format
        /// parameters are applied here, after SetMatrixObject has created the columns.
        /// </summary>
        void Matrix_Load(object sender, EventArgs e)
        {
            isLoaded = true;
            // With ImmediateRefresh set, data loading starts as soon as the control appears.
            if (matrixObject.ImmediateRefresh)
            {
                StartRefreshData();
            }

            try
            {

                columnsHandler.SetTableColumnsParam(m_TableColumnsParams);

            }
            catch (Exception ex)
            {
                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Error(ex, ex);
            }

            GridView.EndGrouping += new EventHandler(gridView1_EndGrouping);
            Brivalin.Frame.Utils.ThemeAndMainColor.ThemeChanged += new EventHandler<Brivalin.Frame.Utils.StyleEventArgs>(ThemeAndMainColor_ThemeChanged);
            // Calls the handler once with null arguments so the current theme is applied now, not
            // only on the next change.
            ThemeAndMainColor_ThemeChanged(null, null);
            columnsHandler.SetTableFormatParam(m_TableFormatParams);
            // toolbarVisible stays -1 until a ToolBarVisiable element has been parsed; only 0 or 1
            // overrides the visibility that SetMatrixObject set from BarVisible.
            if (toolbarVisible >= 0)
            {
                toolbar.Visible = toolbarVisible == 1;
            }
        }
     

        /// <summary>
        /// Sets the row fore color from the theme name, compared in lower case: black gives white
        /// text, white gives black text, and any other theme keeps the current color.
        /// DataHandler.NormalColor is then synced to it; the null check covers the time after
        /// disposal, when dataHandler has been cleared.
        /// </summary>
        void ThemeAndMainColor_ThemeChanged(object sender, Brivalin.Frame.Utils.StyleEventArgs e)
        {

            switch (Brivalin.Frame.Utils.ThemeAndMainColor.Theme.ToLower())
            {
                case "black":
                    gridView1.Appearance.Row.ForeColor = System.Drawing.Color.White;
                    break;
                case "white":
                    gridView1.Appearance.Row.ForeColor = System.Drawing.Color.Black;
                    break;
            }
            if (dataHandler != null)
            {
                dataHandler.NormalColor = gridView1.Appearance.Row.ForeColor;
            }
        }

        /// <summary>
        /// Removing a newly created delegate works because delegates compare equal by target and
        /// method. Clearing dataHandler makes the theme handler skip its NormalColor update.
        /// </summary>
        void Matrix_Disposed(object sender, EventArgs e)
        {
            Brivalin.Pingo.Utils.UI.Matrix.Link.ManagerMatrixs.Instant.CancelMatrix(this);
            Brivalin.Frame.Utils.ThemeAndMainColor.ThemeChanged -= new EventHandler<Brivalin.Frame.Utils.StyleEventArgs>(ThemeAndMainColor_ThemeChanged);
            this.dataHandler = null;
        }

        /// <summary>
        /// Installs a matrix object. A null argument is ignored with a warning. If an object is
        /// already shown, its MQ subscriptions are dropped and all handlers cleared first.
        /// UnsubscribeMethods reads MatrixObject, so it must run before matrixObject is replaced;
        /// otherwise the new object's sources would be unsubscribed instead of the old ones.
        /// </summary>
        internal void SetMatrixObject(MatrixObject mobj)
        {
            if (mobj == null)
            {
                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Warn("Matrix Init, matrixObject is null");
                return;
            }

            if (matrixObject != null)
            {
                UnsubscribeMethods();

                dataHandler.Clear();
                filterHandler.Clear();
                columnsHandler.Clear();
                menuItemHandler.Clear();
                customOptionHandler.Clear();
                searchHandler.Clear();

            }
            // colorSet depends on the new object's Name, so it is rebuilt for every object.
            matrixObject = mobj.Clone() as MatrixObject;
            colorSet = new Utils.ColumnColorSet(matrixObject.Name);
            // ViewType chooses between the plain and banded view; any other value leaves the
            // previous main view in place.
            if (matrixObject.ViewType == GridViewType.GridView)
            {
                gridControl1.MainView = this.gridView1;
            }
            else if (matrixObject.ViewType == GridViewType.BandedGridView)
            {
                gridControl1.MainView = this.bandedGridView1;
            }
            // Columns and the data source are replaced between BeginInit and EndInit on the
            // current main view, so the grid is rebuilt in one update.
            this.GridView.BeginInit();
            this.GridView.Columns.Clear();
            columnsHandler.InitColumns();

            dataSource = new InnerDataSource(matrixObject);
            gridControl1.DataSource = dataSource;

            this.GridView.EndInit();
            
           
            menuItemHandler.InitItems(matrixObject.MenuItems);
            customOptionHandler.InitCustomOption();

            mqDataSource.CustomOption = matrixObject.Option;
            // With a visible condition panel the search handler builds its controls; otherwise the
            // filter handler builds its items. FilterItemValues reads from whichever handler is
            // chosen here.
            if (matrixObject.ConditionVisible)
            {
                searchHandler.InitControls();
            }
            else
            {
                filterHandler.InitFilters();
            }
            // RegisterMethods registers the refresh method and every method plainly;
            // SubscribeMethods then registers each MQ-sourced method again under the id that
            // MQDataSource returns for its subscription.
            RegisterMethods();

            SubscribeMethods();

            tblName.Caption = matrixObject.DisplayName;
            toolbar.Visible = matrixObject.BarVisible;

            // The splitter stays hidden. The search panel is shown only when the object allows
            // conditions, and SetPanelVisible then applies the object's ShowCondition.
            splitterControl1.Visible = false;
            pcSearchCondition.Visible = matrixObject.ConditionVisible;
            if (matrixObject.ConditionVisible)
            {
                tbiShowCdt.Visibility = BarItemVisibility.Always;
                SetPanelVisible(matrixObject.ShowCondition);
            }
            else
            {
                tbiShowCdt.Visibility = BarItemVisibility.Never;
            }
        }



        /// <summary>
        /// Acts only on WaitCursor and Default: WaitCursor shows the loading overlay over this
        /// control and Default hides it, while any other cursor does nothing. Calls from other
        /// threads are re-run synchronously on the UI thread.
        /// </summary>
        internal void SetCursor(Cursor cur)
        {
            if (this.InvokeRequired)
            {
                SetCursorDel del = new SetCursorDel(SetCursor);
                this.Invoke(del, new object[] { cur });
            }
            else
            {
                if (cur == Cursors.WaitCursor)
                {
                    load.Show(this);
                }
                if(cur == Cursors.Default)
                {
                    load.Hide();
                }
            }
        }

        /// <summary>
        /// Each source is handled in its own try block, so a failed unsubscribe is logged and the
        /// remaining methods are still processed.
        /// </summary>
        void UnsubscribeMethods()
        {
            foreach (MatrixMethod method in MatrixObject.Methods)
            {
                try
                {
                    if (method.Source.Type == MatrixSourceType.MQ)
                    {
                        mqDataSource.Unsubscribe(method.Source.Value);
                    }
                }
                catch (System.Exception ex)
                {
                    Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Error(ex,ex);
                }
            }
        }

        /// <summary>
        /// For every method whose source type is MQ, subscribes its Source.Value and ties the
        /// returned id to the method in DataHandler; a failing subscription is logged and skipped
        /// without stopping the loop.
        /// </summary>
        void SubscribeMethods()
        {
            foreach (MatrixMethod method in MatrixObject.Methods)
            {
                try
                {
                    if (method.Source.Type == MatrixSourceType.MQ)
                    {
                        string id = mqDataSource.Subscribe(method.Source.Value);
                        dataHandler.RegisterMethod(id, method);
                    }
                }
                catch (System.Exception ex)
                {
                    Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Error(ex, ex);
                }

            }
        }

        void RegisterMethods()
        {
            this.dataHandler.RegisterMethod(this.MatrixObject.RefreshMethod);

            foreach (MatrixMethod method in MatrixObject.Methods)
            {
                dataHandler.RegisterMethod(method);
            }
        }

        /// <summary>
        /// Enables or disables the filter items together with the refresh button; it can be called
        /// from any thread.
        /// </summary>
        internal void SetFilterItemEnable(bool b)
        {
            if (this.InvokeRequired)
            {
                SetEnableDel del = new SetEnableDel(SetFilterItemEnable);
                this.Invoke(del, new object[] { b });
            }
            else
            {
                filterHandler.SetItemEnable(b);
                tbiRefresh.Enabled = b;
            }
        }

        /// <summary>
        /// Returns the current query values. With a condition panel, this is a one-element array
        /// holding the search handler's condition string; otherwise it is the filter handler's
        /// values. Requires matrixObject to be set.
        /// </summary>
        internal string[] FilterItemValues()
        {
            string[] result = null;
            if (matrixObject.ConditionVisible)
            {
                string condition = searchHandler.CreateConditionString();
                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Debug("condition string: " + condition);
                result = new string[] { condition };
            }
            else
            {
                result = filterHandler.GetFilterItemValues();
            }
            return result;
        }

        /// <summary>
        /// Does nothing before the window handle exists or after disposal, which also keeps Invoke
        /// from being called on a control that cannot process it. On the UI thread, under a lock on
        /// gridControl1, it rebinds the grid to its data source, turns off auto column width and
        /// best-fits gridView1's columns.
        /// </summary>
        internal void RefreshView()
        {
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    NoParamDel del = new NoParamDel(RefreshView);
                    this.Invoke(del);
                }
                else
                {
                      lock (gridControl1)
                    {
                        gridControl1.RefreshDataSource();
                        GridView.OptionsView.ColumnAutoWidth = false;
                        gridView1.BestFitColumns();
                    }
                  
                }
            }
        }

        /// <summary>
        /// Shows the loading overlay and clears the selection before DataHandler reloads, so no
        /// selection carries over onto the new rows.
        /// </summary>
        internal void StartRefreshData()
        {
            SetCursor(Cursors.WaitCursor);
            this.gridView1.ClearSelection();
            dataHandler.Refresh();
        }

        /// <summary>
        /// Loads a template XML through MObjectHandler and installs it; a null result is ignored
        /// and any exception is shown in a message box.
        /// </summary>
        private void loadMobjButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = "Load Template";
            openFileDialog.Filter = "XML Documents|*.xml";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = openFileDialog.FileName;

                try
                {
                    MatrixObject mobj = mobjHandler.LoadMObject(fileName);
                    if (mobj != null)
                    {
                        SetMatrixObject(mobj);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Saves the current matrix object to the chosen XML file; does nothing when no object is
        /// set.
        /// </summary>
        private void saveMobjButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (matrixObject == null)
            {
                return;
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = "Save Template";
            saveFileDialog.Filter = "XML Documents|*.xml";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = saveFileDialog.FileName;
                try
                {
                    mobjHandler.SaveMObject(matrixObject, fileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }

        private void refreshButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            StartRefreshData();
        }

        /// <summary>
        /// Like StartRefreshData, this shows the overlay first, but it passes value to
        /// DataHandler.Refresh and leaves the selection alone.
        /// </summary>
        public void RefreshMatrix(string value)
        {
            SetCursor(Cursors.WaitCursor);

            dataHandler.Refresh(value);
        }

        /// <summary>
        /// Installing an empty MatrixObject also drops the previous object's MQ subscriptions and
        /// clears every handler's state.
        /// </summary>
        private void clearMobjButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetMatrixObject(new MatrixObject());
        }

        private void Matrix_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    this.GridView.ClearSelection();
                    break;
            }
        }

        private void ShowStyle_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetFormat(null);
        }

        private void gridView1_EndGrouping(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Maps the clicked point to a view row handle and then to a data-source index, because
        /// sorting or grouping makes the two differ. The matching record is passed to the popup
        /// handler on its own, and a null record is ignored. Failures are logged as warnings, and
        /// the cursor is reset in finally.
        /// </summary>
        private void Matrix_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                int index = GridView.CalcHitInfo(e.Location).RowHandle;
                index = GridView.GetDataSourceRowIndex(index);
                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Debug("double click: " + index.ToString());
                InnerRecord record = dataSource.ObjectByIndex(index);
                if (record != null)
                    popupHandler.HandleRecords(new InnerRecord[] { record });
            }
            catch (System.Exception ex)
            {
                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Warn(ex.Message, ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Sends every selected record to the popup handler as one batch.
        /// </summary>
        private void popupButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            InnerRecord[] records = popupHandler.GetSelectedRecord();
            popupHandler.HandleRecords(records);
        }

        public void ChangeFontSize(float size)
        {
            columnsHandler.ChangeFontSize(size);
        }


        /// <summary>
        /// Copies the current view's selection to the clipboard and always reports success.
        /// </summary>
        public bool Copy()
        {
            GridView.CopyToClipboard();
            m_bIsCopy = true;
            return m_bIsCopy;
        }

        public bool Cut()
        {
            return false;
        }

        public void ExchangeMessage(object msg)
        {

        }

        public string GetAboutInfo()
        {
            return "";
        }

        public string GetClassName()
        {
            return this.GetType().FullName;
        }

        /// <summary>
        /// Builds the Args XML that SetParameter reads: a Content-type Value holding a MatrixConfig
        /// with the configuration's formats and styles but only the object currently shown, then
        /// the column and table-format fragments and the toolbar visibility. The serialized text is
        /// cut at its first &lt;MatrixConfig&gt; tag, so the serializer output must contain that
        /// exact tag. Without a loaded configuration, the stripped input parameter is returned.
        /// </summary>
        public string GetParameter()
        {
            if (matrixConfig != null)
            {

                MatrixConfig mc = new MatrixConfig();
                mc.Formats = matrixConfig.Formats;
                mc.Style = matrixConfig.Style;
                mc.Objects.Add(matrixObject);

                string matrixConfigStr = XmlUtil.Serialize(mc);
                StringBuilder sb = new StringBuilder();
                sb.Append("<Args Type='Content'> <Value>");
                sb.Append(matrixConfigStr.Substring(matrixConfigStr.IndexOf("<MatrixConfig>")));
                sb.Append("</Value> ");
                sb.Append(this.columnsHandler.GetTableColumnsParam());
                sb.Append(this.columnsHandler.GetTableFormatParam());
                sb.Append("<ToolBarVisiable>" + this.toolbar.Visible.ToString() + "</ToolBarVisiable>");
                sb.Append("</Args>");
                return sb.ToString();
            }
            else
            {
                return originParam;
            }
        }

        public string GetUID()
        {
            return this.GetType().Name;
        }

        public string GetVersion()
        {
            return "";
        }

        public int IsEditAble()
        {
            return 100;
        }

        public int IsFormatAble()
        {
            return 1;
        }

        public bool IsStarted()
        {
            return isStart;
        }

        public void LinkedMessage(string msg)
        {

        }

        public bool Paste()
        {
            return false;
        }

        public void Pause(bool bFlag)
        {
        }

        public void RefreshPlugin()
        {
            StartRefreshData();
        }

        /// <summary>
        /// Opens the format dialog modally, recreating it first if needed; the format argument is
        /// not consulted, and any exception from the dialog is swallowed.
        /// </summary>
        public void SetFormat(Brivalin.Plugin.FormateObject format)
        {
            try
            {
                if (m_FormatObject == null || m_FormatObject.IsDisposed)
                {
                    m_FormatObject = new Brivalin.Common.Format.FormatObject();
                    m_FormatObject.AddFormatListener(this);
                }
                m_FormatObject.ShowDialog();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Toolbar override taken from the parameter XML: -1 means none, 0 hidden, 1 shown.
        /// </summary>
        int toolbarVisible = -1;
        /// <summary>
        /// Parses the plugin parameter XML in three steps. First, the ColumnsViews, Table and
        /// ToolBarVisiable elements are read with an XML parser for later use, and parse errors are
        /// ignored. Second, the same elements are cut from the text so the remainder deserializes
        /// as ModuleArgs. Third, the ArgsType decides both where the MatrixConfig comes from and
        /// whether one object is shown or a template menu is built.
        /// </summary>
        public void SetParameter(string strParameter)
        {

            ModuleArgs args;
            try
            {
                XmlDataDocument doc = new XmlDataDocument();
                doc.LoadXml(strParameter);
                XmlNode root = doc.DocumentElement;
                XmlNode cols = root.SelectSingleNode("ColumnsViews");
                if (cols != null)
                {
                    m_TableColumnsParams = cols.OuterXml;

                }
                XmlNode table = root.SelectSingleNode("Table");
                if (table != null)
                {
                    m_TableFormatParams = table.OuterXml;
                }
                XmlNode toolbarNode = root.SelectSingleNode("ToolBarVisiable");
                // A value that bool.Parse rejects, such as yes, leaves toolbarVisible unchanged.
                if (toolbarNode != null && !string.IsNullOrEmpty(toolbarNode.InnerText))
                {
                    try
                    {
                        this.toolbarVisible = bool.Parse(toolbarNode.InnerText) ? 1 : 0;
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            // Without RegexOptions.Singleline, the dot does not match line breaks, so each pattern
            // removes an element only when its start and end tags are on one line. Being greedy, a
            // pattern spans from the first opening tag to the last closing tag on that line.
            strParameter = System.Text.RegularExpressions.Regex.Replace(strParameter, "<ColumnsViews>.*</ColumnsViews>", "");
            strParameter = System.Text.RegularExpressions.Regex.Replace(strParameter, "<Table>.*</Table>", "");
            strParameter = System.Text.RegularExpressions.Regex.Replace(strParameter, "<ToolBarVisiable>.*</ToolBarVisiable>", "");
            Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Debug("Matrix SetParameter(strParameter): strParameter = " + strParameter);
            originParam = strParameter;
            args =  XmlUtil.Deserialize(typeof(ModuleArgs), strParameter) as ModuleArgs;
            if (args != null)
            {

                // The inner XML of Value is the payload: colon-separated web-service arguments, a
                // file path relative to the startup folder, or the configuration XML itself.
                string valueStr = args.Value.InnerXml;

                string[] strs = null;
                string configXml = null;
                switch (args.Type)
                {
                    case ArgsType.WebService:
                    case ArgsType.WebServiceAll:
                        // For a value a:b, the call receives a and b; with no colon, strs has one
                        // element and reading strs[1] throws.
                        strs = valueStr.Split(':');
                        configXml = InvokeUtil.InvokeWebService(strs[0], strs[1], null);
                        break;
                    case ArgsType.File:
                    case ArgsType.FileAll:
                        break;
                    case ArgsType.Content:
                    case ArgsType.ContentAll:
                        configXml = valueStr;
                        break;
                }

                // The File types leave configXml null and read the file at Application.StartupPath
                // + "/" + value instead.
                switch (args.Type)
                {
                    case ArgsType.WebService://单例模式，webservies：返回的mqconfig的xml值
                    case ArgsType.WebServiceAll://多例模式，webservies：返回的mqconfig的xml值
                    case ArgsType.Content://单例模式，配置内容（mqconfig）
                    case ArgsType.ContentAll://多例模式，配置内容（mqconfig）
                        matrixConfig = XmlUtil.Deserialize(typeof(MatrixConfig), configXml) as MatrixConfig;
                        break;
                    case ArgsType.File://单例模式，配置文件（mqconfig）
                    case ArgsType.FileAll://多例模式，配置文件（mqconfig）
                        matrixConfig = XmlUtil.DeserializeFile(typeof(MatrixConfig), Application.StartupPath + "/" + valueStr) as MatrixConfig;
                        break;
                }



                // The non-All types show one object from the configuration; the All types hand
                // every object to the template menu.
                switch (args.Type)
                {
                    case ArgsType.WebService://单例模式，webservies：返回的mqconfig的xml值
                    case ArgsType.File://单例模式，配置文件（mqconfig）
                    case ArgsType.Content://单例模式，配置内容（mqconfig）
                        HandleSingleMatrix();
                        break;
                    case ArgsType.WebServiceAll://多例模式，webservies：返回的mqconfig的xml值
                    case ArgsType.FileAll://多例模式，配置文件（mqconfig）
                    case ArgsType.ContentAll://多例模式，配置内容（mqconfig）
                        HandleMultiMatrix();
                        break;
                }

                // Reapplies captions in the current language, because SetMatrixObject has just
                // rebuilt the headers, labels and menu items.
                Set(Brivalin.Frame.Language.LanguageHandler.CurrentLanguage);

                // Every object name in the configuration is registered with ManagerMatrixs against
                // this control, not only the one shown.
                if (matrixConfig != null)
                {
                    foreach (MatrixObject mo in matrixConfig.Objects)
                    {
                        Brivalin.Pingo.Utils.UI.Matrix.Link.ManagerMatrixs.Instant.RegisterMatrix(this, mo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Single mode hides the template menu and shows the first configured object, or an empty
        /// one when the list is empty. With no configuration, it only logs a warning and keeps the
        /// current object.
        /// </summary>
        void HandleSingleMatrix()
        {
            tbsTemplates.Visibility = BarItemVisibility.Never;
            if (matrixConfig == null)
            {
                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Warn("matrixConfig is null");
                return;
            }
            if (matrixConfig.Objects.Count > 0)
            {
                tempMatrix = matrixConfig.Objects[0];
            }
            else
            {
                tempMatrix = new MatrixObject();
            }
            this.loadTempMatrix = true;
            SetMatrixObject(tempMatrix);
        }
        /// <summary>
        /// These record the object chosen in single mode.
        /// </summary>
        bool loadTempMatrix = false;
        MatrixObject tempMatrix = null;
        /// <summary>
        /// Multi mode builds the template menu from the configuration and starts with an empty
        /// MatrixObject.
        /// </summary>
        void HandleMultiMatrix()
        {
            mobjHandler.CreateMenu(tbsTemplates, matrixConfig);
            SetMatrixObject(new MatrixObject());
        }

        public void Start()
        {
            isStart = true;
        }

        /// <summary>
        /// Keeps the toolbar, the condition toggle and the search panel in step with an external
        /// tool strip's visibility; the sender must be a BrivalinToolStrip.
        /// </summary>
        private void MemuToolStrip_VisibleChanged(object sender, System.EventArgs e)
        {
            toolbar.Visible = (sender as Brivalin.PowerSplitPanel.BrivalinToolStrip).Visible;
            tbiShowCdt.Checked = toolbar.Visible;
            SetPanelVisible(tbiShowCdt.Checked);
        }

        public void Stop()
        {
            isStart = false;
        }

        public bool IsExist()
        {
            return !this.IsDisposed;
        }

        /// <summary>
        /// Lists English and Chinese captions for each bar item. tblName's Chinese entry is empty,
        /// but Set overwrites its caption with the display name once a matrix object exists.
        /// </summary>
        void InitBarItemLanguage()
        {
            languageBarItemDic.Add(tblName, new object[] { "Name", "" });
            languageBarItemDic.Add(tbiRefresh, new object[] { "Refresh", "刷新" });
            languageBarItemDic.Add(tbsTemplates, new object[] { "Templates", "模板" });
            languageBarItemDic.Add(tbsStyle, new object[] { "Style", "样式" });
            languageBarItemDic.Add(loadMobjButton, new object[] { "&Load", "打开模板(&L)" });
            languageBarItemDic.Add(saveMobjButton, new object[] { "&Save", "保存(&S)" });
            languageBarItemDic.Add(clearTempButton, new object[] { "&Clear", "清除(&C)" });
            languageBarItemDic.Add(tbiExport, new object[] { "Export", "导出" });

            languageBarItemDic.Add(barButtonItem2, new object[] { "Format", "格式" });
        }

        /// <summary>
        /// Updates the cached captions, then asks every handler to relabel its own items and
        /// headers. The name label ends up showing the object's DisplayName whenever an object is
        /// set.
        /// </summary>
        public void Set(Brivalin.Frame.Language.LanguageEnum language)
        {

           
            foreach (BarItem item in languageBarItemDic.Keys)
            {
                switch (language)
                {
                    default:
                        item.Caption = languageBarItemDic[item][0].ToString();
                        break;

                    case LanguageEnum.Chinese:
                        item.Caption = languageBarItemDic[item][1].ToString();
                        break;
                }
            }

            this.mobjHandler.SetBarItemsText();

            menuItemHandler.SetItemsText();
            columnsHandler.SetColumnsHeader();
            filterHandler.SetLabel();
            searchHandler.SetLabelText();
            if (matrixObject != null)
            {              
                this.tblName.Caption = matrixObject.DisplayName;
            }
        }

        /// <summary>
        /// XML describing the selected rows, built by the popup handler.
        /// </summary>
        public string SelectedRows
        {
            get
            {
                return popupHandler.CreateSelectedRowsXml();
            }
        }

        /// <summary>
        /// 当前GridView.
        /// </summary>
        public DevExpress.XtraGrid.Views.Grid.GridView GridView
        {
            // Casts whichever view SetMatrixObject made the main view; the banded view derives
            // from GridView, so both cases yield a value.
            get { return this.gridControl1.MainView as DevExpress.XtraGrid.Views.Grid.GridView; }
        }

        public GridControl GridControl
        {
            get
            { return this.gridControl1; }
        }

        public InnerDataSource DataSource
        {
            get { return dataSource; }
        }

        #region IMatrix接口的具体实现

        #region 左键点击获取SearchCondition接口的实现

        #region IMatrix接口的属性SearchCondition实现
        /// <summary>
        /// 左键点击获取SearchCondition值属性的实现
        /// </summary>
        public string SearchCondition
        {
            // Always returns an empty string.
            get { return ""; }
        }
        #endregion

        #endregion

        #endregion

        #region 导出Excel

        /// <summary>
        /// Text, HTML and XML exports share one path: pick a file, then export the current view. An
        /// empty file name skips the export.
        /// </summary>
        private void txtExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string fileName = ShowExportSaveFileDialog("Text Document", "Text Files|*.txt");
            if (fileName != "")
                ExportTo(new ExportTxtProvider(fileName));
        }

        private void htmlExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string fileName = ShowExportSaveFileDialog("HTML Document", "HTML Documents|*.html");
            if (fileName != "")
                ExportTo(new ExportHtmlProvider(fileName));
        }

        private void xmlExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string fileName = ShowExportSaveFileDialog("XML Document", "XML Documents|*.xml");
            if (fileName != "")
                ExportTo(new ExportXmlProvider(fileName));
        }

        /// <summary>
        /// Takes the display name after its last dot and passes it twice as the title arguments.
        /// For example, A.B.Report has its last dot at index 3, so lastDot is 4 and the title
        /// becomes Report. A name without a dot gives LastIndexOf -1, so lastDot is 0 and the name
        /// is used whole. The toolbar export button is wired here.
        /// </summary>
        private void xlsExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string title = this.matrixObject.DisplayName ?? "";
            int lastDot = title.LastIndexOf(".") + 1;
            if (lastDot > 0)
            {
                title = title.Substring(lastDot, title.Length - lastDot);
            }
            Brivalin.Pingo.Utils.Public.FileUtils.ExportExcel(title, title, gridControl1);
        }

        protected void OpenFile(string fileName)
        {
            Brivalin.Pingo.Utils.Public.FileUtils.OpenFile(fileName);
        }

        /// <summary>
        /// 导出线程提示.
        /// </summary>
        private Thread _ExportThread;
        private bool _ExportStop;

        /// <summary>
        /// After a 400 ms delay, returns at once if _ExportStop is already set, so exports shorter
        /// than that show no form. Otherwise it shows an ExportForm and pumps messages every 100 ms
        /// until _ExportStop is set, then disposes the form.
        /// </summary>
        private void StartExport()
        {
            Thread.Sleep(400);
            if (_ExportStop)
                return;
            ExportForm d = new ExportForm();
            d.Show();
            try
            {
                while (!_ExportStop)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
            }
            catch
            {
            }
            d.Dispose();
        }

        /// <summary>
        /// Signals StartExport to stop and waits for _ExportThread to end; _ExportThread must have
        /// been assigned and started before this is called.
        /// </summary>
        private void EndExport()
        {
            _ExportStop = true;
            _ExportThread.Join();
        }

        /// <summary>
        /// 显示导出保存文件对话框.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string ShowExportSaveFileDialog(string title, string filter)
        {
            string fileName = "";

            // The display name, or an empty string when it is null, goes to the shared save dialog
            // together with the given title and filter.
            string displayName = this.matrixObject.DisplayName ?? "";

            fileName = Brivalin.Pingo.Utils.Public.FileUtils.SaveFileDialog(displayName, title, filter);

            return fileName;
        }

        /// <summary>
        /// 导出.
        /// </summary>
        /// <param name="provider"></param>
        private void ExportTo(IExportProvider provider)
        {
            // Saves the current cursor, shows a wait cursor and repaints the form before the
            // export blocks the UI thread; afterwards the provider is disposed and the cursor
            // restored.
            Cursor cur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            this.FindForm().Refresh();
            // ExpandAll is turned off so group rows are not expanded in the export; the cast
            // requires the link to be a GridViewExportLink.
            BaseExportLink link = GridView.CreateExportLink(provider);
            (link as GridViewExportLink).ExpandAll = false;
            link.ExportTo(true);
            provider.Dispose();
            Cursor.Current = cur;
        }

        #endregion

        private void tbiShowCdt_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetPanelVisible(tbiShowCdt.Checked);
        }

        /// <summary>
        /// Shows or hides the condition panel and keeps the toggle and ShowCondition in step. A
        /// request to show a panel that has no child controls is reversed: the panel is hidden, the
        /// toggle flips back from true to false, and ShowCondition becomes false. The call is
        /// ignored while no matrix object is set.
        /// </summary>
        private void SetPanelVisible(bool visible)
        {
            if (matrixObject == null)
                return;

            this.pcSearchCondition.Visible = visible;
            tbiShowCdt.Checked = visible;
            matrixObject.ShowCondition = visible;
            if (visible)
            {

                if (pcSearchCondition.Controls.Count <= 0)
                {
                    this.pcSearchCondition.Visible = false;
                    tbiShowCdt.Checked = !tbiShowCdt.Checked;
                    matrixObject.ShowCondition = false;
                }
            }
        }

        #region 

        /// <summary>
        /// Captures the current view's formatting into a property table for the format dialog;
        /// SetFormatTable writes such a table back onto the same view.
        /// </summary>
        public Common.Format.Table.FormatPropertyTable GetFormatTable()
        {
            Common.Format.Table.FormatPropertyTable table = new Common.Format.Table.FormatPropertyTable();
            Brivalin.Common.Format.FormatObject.GetPropertyTable(GridView, table);

            return table;
        }

        public void SetFormatTable(Common.Format.Table.FormatPropertyTable obj)
        {
            Brivalin.Common.Format.FormatObject.SetPropertyTable(GridView, obj);
        }

        #endregion

        #region 动态修改颜色信息
        /// <summary>
        /// Skips calls with negative row handles, such as group rows, and calls with no column. The
        /// column color set is applied first and the configured Style rule second, so a matching
        /// rule wins where both set the same color. Errors are logged so one bad rule does not stop
        /// painting.
        /// </summary>
        private void gridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (e.RowHandle < 0 || e.Column == null)
            {
                return;
            }
            try
            {
                colorSet.ChangeCellStyle(e);
                ChangeRowCellStyle(e);
            }
            catch (Exception ex)
            {
                Brivalin.Common.LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Row rules color every cell of the matched row; Cel and Colum rules color only the cell
        /// whose FieldName equals ColName. BackOrFore selects the back or fore color, and any other
        /// value changes nothing.
        /// </summary>
        private void ChangeRowCellStyle(RowCellStyleEventArgs e)
        {
            MatrixStyle ms = null;
            if (GetMatrixStyle(e.RowHandle, e.Column, out ms) && ms != null)
            {
                if (ms.StyleType == StyleType.Row)
                {
                    if (ms.BackOrFore == AppColorType.BackColor)
                    {
                        e.Appearance.BackColor = ms.ColorInt.Color;
                    }
                    else if (ms.BackOrFore == AppColorType.ForeColor)
                    {
                        e.Appearance.ForeColor = ms.ColorInt.Color;
                    }
                }
                else if (ms.StyleType == StyleType.Cel || ms.StyleType == StyleType.Colum)
                {
                    if (e.Column.FieldName == ms.ColName)
                    {
                        if (ms.BackOrFore == AppColorType.BackColor)
                        {
                            e.Appearance.BackColor = ms.ColorInt.Color;
                        }
                        else if (ms.BackOrFore == AppColorType.ForeColor)
                        {
                            e.Appearance.ForeColor = ms.ColorInt.Color;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares a cell value to a rule operand: String uses string.CompareTo, and Decimal
        /// parses both sides with the current culture. Any other type, a null value or a parse
        /// failure yields -1, which counts as less-than and can satisfy Less, LessOrEqual, Out and
        /// OutOrEqual rules. Under String, 10 compared to 9 is negative, because the comparison is
        /// by text.
        /// </summary>
        private int CompareValue(object value, ValueDataType dataType, string inV)
        {
            try
            {
                if (dataType == ValueDataType.String)
                {
                    return (value as string).CompareTo(inV);
                }
                else if (dataType == ValueDataType.Decimal)
                {
                    decimal dv = decimal.Parse(value as string);
                    decimal iv = decimal.Parse(inV);
                    return dv.CompareTo(iv);
                }
            }
            catch
            {
            }

            return -1;
        }

        /// <summary>
        /// Returns the first rule in matrixConfig.Style that applies to the cell, so rule order
        /// sets precedence. Cel rules for other columns are skipped, and Colum rules match on
        /// column name alone. Every other rule, including Row rules and Cel rules on this column,
        /// tests the row's value in ms.ColName, which must be non-null and, for Decimal rules,
        /// parse as a decimal. Requires matrixConfig to be set.
        /// </summary>
        private bool GetMatrixStyle(int rowIndex, GridColumn column, out MatrixStyle matrixStyle)
        {
            foreach (MatrixStyle ms in matrixConfig.Style)
            {
                if (ms.StyleType == StyleType.Cel && ms.ColName != column.FieldName)
                {
                    continue;
                }
                if (ms.StyleType == StyleType.Colum)
                {
                    if (ms.ColName.CompareTo(column.FieldName) == 0)
                    {
                        matrixStyle = ms;
                        return true;
                    }
                }
                else
                {
                    // Row rules read their test column rather than the painted column, so one
                    // column's value can color the whole row.
                    object value = this.GridView.GetRowCellValue(rowIndex, ms.ColName);
                    decimal dv;
                    if (value != null && (ms.ValueDataType != ValueDataType.Decimal || decimal.TryParse(value.ToString(), out dv)))
                    {
                        //等于 指标值等于输入的值
                        if (ms.Op == Option.Equal)
                        {
                            if (CompareValue(value.ToString(), ms.ValueDataType, ms.Value) == 0)
                            {
                                matrixStyle = ms;
                                return true;
                            }
                        }
                        //大于等于 指标值大于等于输入的值
                        else if (ms.Op == Option.GreaterOrEqual)
                        {
                            if (CompareValue(value.ToString(), ms.ValueDataType, ms.Value) >= 0)
                            {
                                matrixStyle = ms;
                                return true;
                            }
                        }
                        //小于 指标值小于输入的值
                        else if (ms.Op == Option.Less)
                        {
                            if (CompareValue(value.ToString(), ms.ValueDataType, ms.Value) < 0)
                            {
                                matrixStyle = ms;
                                return true;
                            }
                        }
                        // 小于等于 指标值小于等于输入的值
                        else if (ms.Op == Option.LessOrEqual)
                        {
                            if (CompareValue(value.ToString(), ms.ValueDataType, ms.Value) <= 0)
                            {
                                matrixStyle = ms;
                                return true;
                            }
                        }
                        //范围内 指标在范围内的值
                        else if (ms.Op == Option.In)
                        {
                            // Range rules expect lo~hi with exactly one tilde. In is exclusive:
                            // with 10~20, 15 matches but 20 does not. InOrEqual includes both
                            // ends, so 20 matches. A value with no tilde, or with more than one,
                            // never matches.
                            string v = ms.Value;
                            if (v.Contains("~"))
                            {
                                string[] strs = v.Split('~');
                                if (strs.Length == 2)
                                {
                                    if (CompareValue(value.ToString(), ms.ValueDataType, strs[0]) > 0
                                             && CompareValue(value.ToString(), ms.ValueDataType, strs[1]) < 0)
                                    {
                                        matrixStyle = ms;
                                        return true;
                                    }
                                }
                            }
                        }
                        //范围外 指标在范围外的值
                        else if (ms.Op == Option.Out)
                        {
                            // Out matches values below lo or above hi: with 10~20, 5 and 25 match
                            // while 10 does not; OutOrEqual also matches 10 and 20.
                            string v = ms.Value;
                            if (v.Contains("~"))
                            {
                                string[] strs = v.Split('~');
                                if (strs.Length == 2)
                                {
                                    if (CompareValue(value.ToString(), ms.ValueDataType, strs[0]) < 0
                                            || CompareValue(value.ToString(), ms.ValueDataType, strs[1]) > 0)
                                    {
                                        matrixStyle = ms;
                                        return true;
                                    }
                                }
                            }
                        }
                        //范围内包括边界 指标在范围内的值
                        else if (ms.Op == Option.InOrEqual)
                        {
                            string v = ms.Value;
                            if (v.Contains("~"))
                            {
                                string[] strs = v.Split('~');
                                if (strs.Length == 2)
                                {
                                    if (CompareValue(value.ToString(), ms.ValueDataType, strs[0]) >= 0
                                            && CompareValue(value.ToString(), ms.ValueDataType, strs[1]) <= 0)
                                    {
                                        matrixStyle = ms;
                                        return true;
                                    }
                                }
                            }
                        }
                        //范围外包括边界 指标在范围外的值
                        else if (ms.Op == Option.OutOrEqual)
                        {
                            string v = ms.Value;
                            string[] strs = v.Split('~');
                            if (v.Contains("~"))
                            {
                                if (strs.Length == 2)
                                {
                                    if (CompareValue(value.ToString(), ms.ValueDataType, strs[0]) <= 0
                                            || CompareValue(value.ToString(), ms.ValueDataType, strs[1]) >= 0)
                                    {
                                        matrixStyle = ms;
                                        return true;
                                    }
                                }
                            }
                        }
                        // 正则表达式判断 满足正则表达式
                        else if (ms.Op == Option.Regex)
                        {
                            // Matches when the pattern occurs anywhere in the value text; a
                            // whole-value match needs ^ and $ in the pattern.
                            if (Regex.IsMatch(value.ToString(), ms.Value))
                            {
                                matrixStyle = ms;
                                return true;
                            }
                        }
                    }
                }
            }
            matrixStyle = null;
            return false;
        }
        #endregion


        #region 系统扩展接口 Pingo.UI/IPluginDevImpl
        /// <summary>
        /// 系统扩展属性
        /// </summary>
        public override string Parameter
        {
            #region 系统扩展属性 Parameter
            // Builds the same XML as GetParameter, or returns the stripped input parameter when no
            // configuration is loaded.
            get
            {
                if (matrixConfig != null)
                {

                    MatrixConfig mc = new MatrixConfig();
                    mc.Formats = matrixConfig.Formats;
                    mc.Style = matrixConfig.Style;
                    mc.Objects.Add(matrixObject);

                    string matrixConfigStr = XmlUtil.Serialize(mc);
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<Args Type='Content'> <Value>");
                    sb.Append(matrixConfigStr.Substring(matrixConfigStr.IndexOf("<MatrixConfig>")));
                    sb.Append("</Value> ");
                    sb.Append(this.columnsHandler.GetTableColumnsParam());
                    sb.Append(this.columnsHandler.GetTableFormatParam());
                    sb.Append("<ToolBarVisiable>" + this.toolbar.Visible.ToString() + "</ToolBarVisiable>");
                    sb.Append("</Args>");
                    return sb.ToString();
                }
                else
                {
                    return originParam;
                }
            }
            #endregion

            // Repeats SetParameter's parsing, with one difference: null entries in
            // matrixConfig.Objects are skipped when names are registered with ManagerMatrixs.
            set
            {
                #region 系统扩展属性set
                string strParameter = value;
                try
                {
                    XmlDataDocument doc = new XmlDataDocument();
                    doc.LoadXml(strParameter);
                    XmlNode root = doc.DocumentElement;
                    XmlNode cols = root.SelectSingleNode("ColumnsViews");
                    if (cols != null)
                    {
                        m_TableColumnsParams = cols.OuterXml;

                    }
                    XmlNode table = root.SelectSingleNode("Table");
                    if (table != null)
                    {
                        m_TableFormatParams = table.OuterXml;
                    }
                    XmlNode toolbarNode = root.SelectSingleNode("ToolBarVisiable");
                    if (toolbarNode != null && !string.IsNullOrEmpty(toolbarNode.InnerText))
                    {
                        try
                        {
                            this.toolbarVisible = bool.Parse(toolbarNode.InnerText) ? 1 : 0;
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
                strParameter = System.Text.RegularExpressions.Regex.Replace(strParameter, "<ColumnsViews>.*</ColumnsViews>", "");
                strParameter = System.Text.RegularExpressions.Regex.Replace(strParameter, "<Table>.*</Table>", "");
                strParameter = System.Text.RegularExpressions.Regex.Replace(strParameter, "<ToolBarVisiable>.*</ToolBarVisiable>", "");

                Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger().Debug("Matrix SetParameter(strParameter): strParameter = " + strParameter);
                originParam = strParameter;

                ModuleArgs args = XmlUtil.Deserialize(typeof(ModuleArgs), strParameter) as ModuleArgs;
                if (args != null)
                {

                    string valueStr = args.Value.InnerXml;

                    string[] strs = null;
                    string configXml = null;
                    switch (args.Type)
                    {
                        case ArgsType.WebService:
                        case ArgsType.WebServiceAll:
                            strs = valueStr.Split(':');
                            configXml = InvokeUtil.InvokeWebService(strs[0], strs[1], null);
                            break;
                        case ArgsType.File:
                        case ArgsType.FileAll:
                            break;
                        case ArgsType.Content:
                        case ArgsType.ContentAll:
                            configXml = valueStr;
                            break;
                    }

                    switch (args.Type)
                    {
                        case ArgsType.WebService://单例模式，webservies：返回的mqconfig的xml值
                        case ArgsType.WebServiceAll://多例模式，webservies：返回的mqconfig的xml值
                        case ArgsType.Content://单例模式，配置内容（mqconfig）
                        case ArgsType.ContentAll://多例模式，配置内容（mqconfig）
                            matrixConfig = XmlUtil.Deserialize(typeof(MatrixConfig), configXml) as MatrixConfig;
                            break;
                        case ArgsType.File://单例模式，配置文件（mqconfig）
                        case ArgsType.FileAll://多例模式，配置文件（mqconfig）
                            matrixConfig = XmlUtil.DeserializeFile(typeof(MatrixConfig), Application.StartupPath + "/" + valueStr) as MatrixConfig;
                            break;
                    }



                    switch (args.Type)
                    {
                        case ArgsType.WebService://单例模式，webservies：返回的mqconfig的xml值
                        case ArgsType.File://单例模式，配置文件（mqconfig）
                        case ArgsType.Content://单例模式，配置内容（mqconfig）
                            HandleSingleMatrix();
                            break;
                        case ArgsType.WebServiceAll://多例模式，webservies：返回的mqconfig的xml值
                        case ArgsType.FileAll://多例模式，配置文件（mqconfig）
                        case ArgsType.ContentAll://多例模式，配置内容（mqconfig）
                            HandleMultiMatrix();
                            break;
                    }

                    Set(Brivalin.Frame.Language.LanguageHandler.CurrentLanguage);

                    if (matrixConfig != null)
                    {
                        foreach (MatrixObject mo in matrixConfig.Objects)
                        {
                            if (mo != null)
                                Brivalin.Pingo.Utils.UI.Matrix.Link.ManagerMatrixs.Instant.RegisterMatrix(this, mo.Name);
                        }
                    }
                }
                #endregion



            }
        }

        public override void ShowMenu(System.Drawing.Point screenLocation)
        {
        }

        /// <summary>
        /// _IsStart is separate from isStart; only Start0 sets it, and IsStarted0 reads it.
        /// </summary>
        bool _IsStart = false;

        private bool IsStarted0()
        {
            return _IsStart;
        }

        private void Pause0(bool bFlag)
        {
        }

        private void Start0()
        {
            _IsStart = true;
        }

        private void Stop0()
        {
        }


        #endregion

        private void LookAndFeel_StyleChanged(object sender, EventArgs e)
        {
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the components container, which owns the bar manager and image collection,
        /// before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and layout. The order of the toolbar LinksPersistInfo entries sets
        /// the indexes used in the constructor, and the banded view is also the level template for
        /// Level1. The export button is wired to the Excel export, and tbiFirst starts hidden. The
        /// SetChildIndex calls set the docking order of the panel, grid and bars.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Matrix));
            this.bandedGridView1 = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
            this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.toolbar = new DevExpress.XtraBars.Bar();
            this.tblName = new DevExpress.XtraBars.BarStaticItem();
            this.tbiRefresh = new DevExpress.XtraBars.BarButtonItem();
            this.tbiExport = new DevExpress.XtraBars.BarButtonItem();
            this.tbiPopup = new DevExpress.XtraBars.BarButtonItem();
            this.tbsTemplates = new DevExpress.XtraBars.BarSubItem();
            this.loadMobjButton = new DevExpress.XtraBars.BarButtonItem();
            this.saveMobjButton = new DevExpress.XtraBars.BarButtonItem();
            this.clearTempButton = new DevExpress.XtraBars.BarButtonItem();
            this.tbiFirst = new DevExpress.XtraBars.BarStaticItem();
            this.tbsStyle = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.tbiShowCdt = new DevExpress.XtraBars.BarCheckItem();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.pcSearchCondition = new DevExpress.XtraEditors.PanelControl();
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            ((System.ComponentModel.ISupportInitialize)(this.bandedGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcSearchCondition)).BeginInit();
            this.SuspendLayout();
            // 
            // bandedGridView1
            // 
            this.bandedGridView1.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand1});
            this.bandedGridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.bandedGridView1.GridControl = this.gridControl1;
            this.bandedGridView1.Name = "bandedGridView1";
            this.bandedGridView1.OptionsBehavior.Editable = false;
            this.bandedGridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.bandedGridView1.OptionsSelection.MultiSelect = true;
            this.bandedGridView1.OptionsView.ColumnAutoWidth = false;
            this.bandedGridView1.OptionsView.ShowGroupPanel = false;
            this.bandedGridView1.OptionsView.ShowIndicator = false;
            this.bandedGridView1.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridView1_RowCellStyle);
            this.bandedGridView1.EndGrouping += new System.EventHandler(this.gridView1_EndGrouping);
            // 
            // gridBand1
            // 
            this.gridBand1.Caption = "gridBand1";
            this.gridBand1.Name = "gridBand1";
            this.gridBand1.VisibleIndex = 0;
            // 
            // gridControl1
            // 
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            gridLevelNode1.LevelTemplate = this.bandedGridView1;
            gridLevelNode1.RelationName = "Level1";
            this.gridControl1.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.gridControl1.Location = new System.Drawing.Point(0, 194);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(817, 366);
            this.gridControl1.TabIndex = 4;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1,
            this.bandedGridView1});
            this.gridControl1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Matrix_MouseDoubleClick);
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1});
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsPrint.AutoWidth = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.MultiSelect = true;
            this.gridView1.OptionsView.ColumnAutoWidth = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "gridColumn1";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolbar});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.imageCollection1;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.tblName,
            this.tbiRefresh,
            this.tbsTemplates,
            this.tbsStyle,
            this.loadMobjButton,
            this.saveMobjButton,
            this.clearTempButton,
            this.tbiExport,
            this.barButtonItem2,
            this.tbiPopup,
            this.tbiShowCdt,
            this.tbiFirst});
            this.barManager1.MaxItemId = 14;
            // 
            // toolbar
            // 
            this.toolbar.BarName = "Tools";
            this.toolbar.DockCol = 0;
            this.toolbar.DockRow = 0;
            this.toolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.toolbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.tblName),
            new DevExpress.XtraBars.LinkPersistInfo(this.tbiRefresh, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.tbiExport),
            new DevExpress.XtraBars.LinkPersistInfo(this.tbiPopup),
            new DevExpress.XtraBars.LinkPersistInfo(this.tbsTemplates),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.tbiFirst, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(this.tbsStyle),
            new DevExpress.XtraBars.LinkPersistInfo(this.tbiShowCdt)});
            this.toolbar.OptionsBar.AllowQuickCustomization = false;
            this.toolbar.OptionsBar.DisableClose = true;
            this.toolbar.OptionsBar.DisableCustomization = true;
            this.toolbar.OptionsBar.DrawDragBorder = false;
            this.toolbar.OptionsBar.UseWholeRow = true;
            this.toolbar.Text = "Tools";
            // 
            // tblName
            // 
            this.tblName.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tblName.Caption = "Name";
            this.tblName.Id = 0;
            this.tblName.ItemAppearance.Normal.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
            this.tblName.ItemAppearance.Normal.Options.UseFont = true;
            this.tblName.Name = "tblName";
            // 
            // tbiRefresh
            // 
            this.tbiRefresh.Caption = "Refresh";
            this.tbiRefresh.Id = 1;
            this.tbiRefresh.ImageOptions.ImageIndex = 1;
            this.tbiRefresh.Name = "tbiRefresh";
            this.tbiRefresh.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.tbiRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.refreshButton_ItemClick);
            // 
            // tbiExport
            // 
            this.tbiExport.Caption = "Export";
            this.tbiExport.Id = 8;
            this.tbiExport.ImageOptions.ImageIndex = 4;
            this.tbiExport.Name = "tbiExport";
            this.tbiExport.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.tbiExport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.xlsExport_ItemClick);
            // 
            // tbiPopup
            // 
            this.tbiPopup.Caption = "Popup";
            this.tbiPopup.Id = 10;
            this.tbiPopup.Name = "tbiPopup";
            this.tbiPopup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.popupButton_ItemClick);
            // 
            // tbsTemplates
            // 
            this.tbsTemplates.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.tbsTemplates.Caption = "Templates";
            this.tbsTemplates.Id = 2;
            this.tbsTemplates.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.loadMobjButton, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.saveMobjButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.clearTempButton)});
            this.tbsTemplates.Name = "tbsTemplates";
            // 
            // loadMobjButton
            // 
            this.loadMobjButton.Caption = "&Load";
            this.loadMobjButton.Id = 5;
            this.loadMobjButton.Name = "loadMobjButton";
            this.loadMobjButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.loadMobjButton_ItemClick);
            // 
            // saveMobjButton
            // 
            this.saveMobjButton.Caption = "&Save";
            this.saveMobjButton.Id = 6;
            this.saveMobjButton.Name = "saveMobjButton";
            this.saveMobjButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.saveMobjButton_ItemClick);
            // 
            // clearTempButton
            // 
            this.clearTempButton.Caption = "&Clear";
            this.clearTempButton.Id = 7;
            this.clearTempButton.Name = "clearTempButton";
            this.clearTempButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.clearMobjButton_ItemClick);
            // 
            // tbiFirst
            // 
            this.tbiFirst.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.tbiFirst.Id = 13;
            this.tbiFirst.ItemAppearance.Disabled.ForeColor = System.Drawing.Color.Red;
            this.tbiFirst.ItemAppearance.Disabled.Options.UseForeColor = true;
            this.tbiFirst.Name = "tbiFirst";
            this.tbiFirst.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // tbsStyle
            // 
            this.tbsStyle.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.tbsStyle.Caption = "Style";
            this.tbsStyle.Id = 4;
            this.tbsStyle.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem2)});
            this.tbsStyle.Name = "tbsStyle";
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "Format";
            this.barButtonItem2.Id = 9;
            this.barButtonItem2.Name = "barButtonItem2";
            this.barButtonItem2.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ShowStyle_ItemClick);
            // 
            // tbiShowCdt
            // 
            this.tbiShowCdt.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.tbiShowCdt.Caption = "Panel";
            this.tbiShowCdt.Id = 12;
            this.tbiShowCdt.ImageOptions.ImageIndex = 5;
            this.tbiShowCdt.Name = "tbiShowCdt";
            this.tbiShowCdt.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.tbiShowCdt_ItemClick);
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(6, "导出.png");
            this.imageCollection1.Images.SetKeyName(7, "更新.png");
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(817, 24);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 560);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(817, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 536);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(817, 24);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 536);
            // 
            // pcSearchCondition
            // 
            this.pcSearchCondition.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pcSearchCondition.Dock = System.Windows.Forms.DockStyle.Top;
            this.pcSearchCondition.Location = new System.Drawing.Point(0, 48);
            this.pcSearchCondition.Name = "pcSearchCondition";
            this.pcSearchCondition.Size = new System.Drawing.Size(817, 146);
            this.pcSearchCondition.TabIndex = 5;
            // 
            // splitterControl1
            // 
            this.splitterControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitterControl1.Location = new System.Drawing.Point(0, 194);
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.Size = new System.Drawing.Size(817, 10);
            this.splitterControl1.TabIndex = 6;
            this.splitterControl1.TabStop = false;
            // 
            // Matrix
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.gridControl1);
            this.Controls.Add(this.pcSearchCondition);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "Matrix";
            this.Size = new System.Drawing.Size(817, 560);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Matrix_KeyDown);
            this.Controls.SetChildIndex(this.barDockControlTop, 0);
            this.Controls.SetChildIndex(this.barDockControlBottom, 0);
            this.Controls.SetChildIndex(this.barDockControlRight, 0);
            this.Controls.SetChildIndex(this.barDockControlLeft, 0);
            this.Controls.SetChildIndex(this.pcSearchCondition, 0);
            this.Controls.SetChildIndex(this.gridControl1, 0);
            this.Controls.SetChildIndex(this.splitterControl1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bandedGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcSearchCondition)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// tbiRefresh, toolbar, barManager1, imageCollection1 and pcSearchCondition are exposed to
        /// the handlers through the internal properties near the top of the class.
        /// </summary>
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar toolbar;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarStaticItem tblName;
        private DevExpress.XtraBars.BarButtonItem tbiRefresh;
        private DevExpress.XtraBars.BarSubItem tbsTemplates;
        private DevExpress.XtraBars.BarSubItem tbsStyle;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraBars.BarButtonItem loadMobjButton;
        private DevExpress.XtraBars.BarButtonItem saveMobjButton;
        private DevExpress.XtraBars.BarButtonItem clearTempButton;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraBars.BarButtonItem tbiExport;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem tbiPopup;
        private DevExpress.XtraEditors.PanelControl pcSearchCondition;
        private DevExpress.XtraEditors.SplitterControl splitterControl1;
        private DevExpress.XtraBars.BarCheckItem tbiShowCdt;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView1;
        private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand1;
        private DevExpress.XtraBars.BarStaticItem tbiFirst;
    }
}
