/*
 * Builds toolbar combo filters for the current matrix object and keeps them in step with data
 * loading and message-queue subscriptions. InitFilters adds a label and a disabled combo for each
 * Select filter. Each combo is filled on a thread-pool worker that fetches its items and marshals
 * back to the UI thread, and once every combo is filled the matrix starts refreshing data.
 * Changing a combo refreshes again and, for filters with an MQ FilterMethod, resubscribes to a
 * topic built by putting other filters' values into @field! placeholders. Clear disposes the items
 * and unsubscribes before a new InitFilters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.Text.RegularExpressions;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;



namespace Brivalin.Pingo.Utils.UI.Matrix.Handler {
    public class FilterHandler {
        private const string TOPIC_REPLACE_BEGIN = "@";
        private const string TOPIC_REPLACE_END = "!";

        /// <summary>
        /// Lets a worker thread re-run SetComboItem on the matrix's UI thread.
        /// </summary>
        private delegate void SetComboItemDel (string[] strs, BarEditItem editItem, MatrixFilter filter);

        private Matrix matrix;
        private Dictionary<MatrixFilter, BarEditItem> filter2BarItem;
        private Dictionary<BarEditItem, MatrixFilter> barItem2Filter;
        private Dictionary<MatrixFilter, string> filterToCustomSrc;
        private Dictionary<string, MatrixFilter> fieldToFilter;
        private List<BarItem> labelList;

        /// <summary>
        /// Counts the combos that have been filled. Data refresh waits until this reaches
        /// filter2BarItem.Count.
        /// </summary>
        int initBarItemCount = 0;

        public FilterHandler (Matrix m) {
            this.matrix = m;
            filter2BarItem = new Dictionary<MatrixFilter, BarEditItem>();
            barItem2Filter = new Dictionary<BarEditItem, MatrixFilter>();
            filterToCustomSrc = new Dictionary<MatrixFilter, string>();
            fieldToFilter = new Dictionary<string, MatrixFilter>();
            labelList = new List<BarItem>();
        }

        /// <summary>
        /// Resetting the count makes the next InitFilters wait again for every combo. The removal
        /// runs inside BeginInit/EndInit, and every stored topic is unsubscribed before the maps
        /// are emptied.
        /// </summary>
        internal void Clear () {
            initBarItemCount = 0;
            matrix.BarManager.BeginInit();
            foreach (BarItem b in filter2BarItem.Values) {
                if (b != null) {
                    b.Dispose();
                }
            }
            filter2BarItem.Clear();
            foreach (BarItem bar in labelList) {
                if (bar != null) {
                    bar.Dispose();
                }
            }
            labelList.Clear();
            barItem2Filter.Clear();
            foreach (string s in filterToCustomSrc.Values) {
                matrix.MQDataSource.Unsubscribe(s);
            }
            filterToCustomSrc.Clear();
            fieldToFilter.Clear();
            matrix.BarManager.EndInit();
        }

        /// <summary>
        /// labelList[i] is paired with the i-th key of filter2BarItem. InitFilters fills both in
        /// the same order, one label per Select filter.
        /// </summary>
        internal void SetLabel () {
            List<MatrixFilter> filters = new List<MatrixFilter>(filter2BarItem.Keys);
            for (int i = 0; i < labelList.Count; i++) {
                MatrixField mf = matrix.MatrixObject.FieldByName(filters[i].Field);
                if (mf != null) {
                    labelList[i].Caption = mf.DisplayName;
                }
            }
        }

        internal void SetItemEnable (bool b) {
            foreach (BarItem item in filter2BarItem.Values) {
                item.Enabled = b;
            }
        }

        /// <summary>
        /// Every filter is linked by field, but only Select filters get a combo, and it starts
        /// disabled. With no combos, refresh starts at once. Otherwise the refresh button is
        /// disabled, and SetComboItem starts the refresh when the last combo fills. Workers are
        /// queued only after EndInit.
        /// </summary>
        internal void InitFilters () {
            matrix.BarManager.BeginInit();
            MatrixObject mo = matrix.MatrixObject;
            for (int i = 0; i < mo.Filters.Count; i++) {
                MatrixFilter mf = mo.Filters[i];
                LinkFieldToFilter(mf);
                BarEditItem item = null;
                switch (mf.Type) {
                    case FilterType.Select:
                        item = CreateFilterCombo(mf, i);
                        break;
                    case FilterType.Input:
                    default:
                        break;
                }
                if (item != null) {
                    filter2BarItem.Add(mf, item);
                    barItem2Filter.Add(item, mf);
                    item.Enabled = false;
                }
            }
            if (filter2BarItem.Keys.Count > 0) {
                matrix.RefreshButton.Enabled = false;
            }
            else {
                matrix.StartRefreshData();
            }
            matrix.BarManager.EndInit();
            foreach (MatrixFilter mf in filter2BarItem.Keys) {
                ThreadPool.QueueUserWorkItem(InitFilterThread, mf);
            }
            return;
        }

        private void LinkFieldToFilter (MatrixFilter filter) {
            // Add throws if two filters name the same field, ignoring case.
            fieldToFilter.Add(filter.Field.ToLower(), filter);
        }

        private MatrixFilter FilterByField (string field) {
            field = field.ToLower();
            if (fieldToFilter.ContainsKey(field)) {
                return fieldToFilter[field];
            }
            return null;
        }

        /// <summary>
        /// Items are fetched before the wait, which polls IsLoaded every 100 ms. A null result
        /// becomes an empty array, so the combo is still enabled and counted.
        /// </summary>
        private void InitFilterThread (object obj) {
            MatrixFilter filter = obj as MatrixFilter;
            if (filter != null) {
                MatrixMethod method = filter.DataSource;
                BarEditItem editItem = filter2BarItem[filter];
                string[] strs = GetStringsFromMethod(method);
                while (!matrix.IsLoaded) {
                    Thread.Sleep(100);
                }
                switch (filter.Type) {
                    case FilterType.Select:
                        SetComboItem(strs ?? new string[0], editItem, filter);
                        break;
                    case FilterType.Input:
                    default:
                        break;
                }
            }
            return;
        }

        /// <summary>
        /// A String source is split on commas, so "a,b,c" gives three items. A WebService source is
        /// split on ':' and called, and the XML reply is searched with the first update's RootNode
        /// XPath. An empty first entry is added, so two nodes X and Y give {"", "X", "Y"}.
        /// EN_CN_String and other types return null.
        /// </summary>
        public static string[] GetStringsFromMethod (MatrixMethod dataSource) {
            string[] strs = null;
            switch (dataSource.Source.Type) {
                case MatrixSourceType.String:
                    strs = dataSource.Source.Value.Split(',');
                    break;
                case MatrixSourceType.WebService:
                    string[] wstrs = dataSource.Source.Value.Split(':');
                    string retStr = InvokeUtil.InvokeWebService(wstrs[0], wstrs[1], null);
                    XmlDocument xdocument = new XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities.
                    xdocument.XmlResolver = null;
                    xdocument.LoadXml(retStr);
                    XmlNodeList xnodelist = xdocument.SelectNodes(dataSource.Updates[0].RootNode);
                    strs = new string[xnodelist.Count + 1];
                    strs[0] = "";
                    for (int i = 0; i < strs.Length - 1; i++) {
                        strs[i + 1] = xnodelist[i].InnerText;
                    }
                    break;
                case MatrixSourceType.EN_CN_String:
                    break;
            }
            return strs;
        }

        private void SetComboItem (string[] strs, BarEditItem editItem, MatrixFilter filter) {
            // Invoke blocks the worker until the UI thread has run this same method with the same
            // arguments.
            if(matrix.InvokeRequired) {
                SetComboItemDel setComboItemCB = new SetComboItemDel(SetComboItem); 
                matrix.Invoke(setComboItemCB, new object[] { strs, editItem, filter });
            }
            else {
                if (editItem != null && strs != null) {
                    RepositoryItemComboBox combo = editItem.Edit as RepositoryItemComboBox;
                    // ShowAll adds a blank first item and selects it. Otherwise the first string
                    // is selected. Setting EditValue raises EditValueChanged, whose refresh is
                    // held back by the count.
                    if(filter.ShowAll) {
                        combo.Items.Add("");
                    }
                    foreach (string s in strs) {
                        combo.Items.Add(s);
                    }
                    if(filter.ShowAll) {
                        editItem.EditValue = "";
                    }
                    else if (strs.Length > 0) {
                        editItem.EditValue = strs[0];
                    }
                    editItem.Width = filter.Width;
                    editItem.Enabled = true;
                    // The count rises after EditValue is set. With three combos, the third one's
                    // initial change runs at count 2 and skips the refresh, then the count reaches
                    // 3 and the refresh starts here once.
                    initBarItemCount++;
                    if (initBarItemCount >= filter2BarItem.Count) {
                        matrix.StartRefreshData();
                    }
                }
            }
        }

        /// <summary>
        /// The label and the combo are each inserted before the refresh button's link, so filters
        /// appear in order to its left. The filter's field must exist, because its DisplayName is
        /// read.
        /// </summary>
        private BarEditItem CreateFilterCombo (MatrixFilter filter, int index) {
            BarItemLink refreshLink = matrix.MenuItemHandler.BarLinkByName(MenuItemHandler.REFRESH_BUTTON); 
            BarStaticItem label = new BarStaticItem();
            MatrixField field = matrix.MatrixObject.FieldByName(filter.Field);
            label.Caption = field.DisplayName + ":";
            label.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            matrix.BarManager.Items.Add(label);
            matrix.ToolBar.InsertItem(refreshLink, label);
            labelList.Add(label);

            BarEditItem item = new BarEditItem();
            RepositoryItemComboBox repositoryItemComboBox = new RepositoryItemComboBox();
            // Disabling the text editor limits the combo to its listed items.
            repositoryItemComboBox.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            item.Edit = repositoryItemComboBox;
            item.EditValueChanged += new EventHandler(editItem_EditValueChanged);
            matrix.BarManager.Items.Add(item);
            matrix.ToolBar.InsertItem(refreshLink, item);
            return item;
        }

        /// <summary>
        /// Refresh waits until every combo is filled. After that, an MQ filter also resubscribes
        /// with the new values.
        /// </summary>
        private void editItem_EditValueChanged (object sender, EventArgs e) {
            if (initBarItemCount >= filter2BarItem.Count) {
                matrix.StartRefreshData();
            }
            BarEditItem item = sender as BarEditItem;
            if (item != null) {
                if (barItem2Filter.ContainsKey(item)) {
                    MatrixFilter mf = barItem2Filter[item];
                    if (mf.FilterMethod == null || mf.FilterMethod.Source == null) {
                        return;
                    }
                    switch (mf.FilterMethod.Source.Type) {
                        case MatrixSourceType.MQ:
                            HandleFilterMethod(mf);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The previous topic is unsubscribed, or an entry is reserved for a new filter. For each
        /// placeholder field with a filter, an empty value becomes "*". Otherwise that filter's
        /// FilterMethod replacements are applied on top of its own. With no replacements,
        /// "q.@Region!.@Code!" with Region "" and Code "A1" gives "q.*.A1". Placeholders with no
        /// filter stay unchanged.
        /// </summary>
        private void HandleFilterMethod (MatrixFilter filter) {
            if (filterToCustomSrc.ContainsKey(filter)) {
                matrix.MQDataSource.Unsubscribe(filterToCustomSrc[filter]);
            }
            else {
                filterToCustomSrc.Add(filter, "");
            }
            string src = filter.FilterMethod.Source.Value;
            if (src == null) { src = ""; }
            List<string> replaceList = StringUtil.InnerTextList(src, TOPIC_REPLACE_BEGIN, TOPIC_REPLACE_END);
            foreach (string field in replaceList) {
                MatrixFilter mf = FilterByField(field);
                if (mf != null) {
                    string v = FilterItemValue(mf);
                    if (string.IsNullOrEmpty(v)) {
                        v = "*";
                    }
                    else if (mf.FilterMethod != null) {
                        foreach (FilterReplacement r in mf.FilterMethod.Replacements) {
                            if (r.IsRegex) {
                                v = Regex.Replace(v, r.Src, r.Dest);
                            }
                            else {
                                v = v.Replace(r.Src, r.Dest);
                            }
                        }
                    }
                    src = src.Replace(TOPIC_REPLACE_BEGIN + field + TOPIC_REPLACE_END, v);
                }
            }
            // The method is registered under both the built topic and the string Subscribe
            // returns. The returned string is stored for the next Unsubscribe.
            matrix.DataHandler.RegisterMethod(src, filter.FilterMethod);
            src = matrix.MQDataSource.Subscribe(src);
            matrix.DataHandler.RegisterMethod(src, filter.FilterMethod);
            filterToCustomSrc[filter] = src;
         }

        /// <summary>
        /// Values follow the order of mo.Filters. Filters without a combo give "".
        /// </summary>
        internal string[] GetFilterItemValues () {
            MatrixObject mo = matrix.MatrixObject;
            string[] vs = new string[mo.Filters.Count];
            for (int i = 0; i < vs.Length; i++) {
                vs[i] = FilterItemValue(mo.Filters[i]);
            }
            return vs;
        }

        /// <summary>
        /// A null EditValue gives "". Replacements run in list order, each working on the previous
        /// result.
        /// </summary>
        internal string FilterItemValue (MatrixFilter filter) {
            string s = "";
            if (filter2BarItem.ContainsKey(filter)) {
                BarEditItem item = filter2BarItem[filter];
                if (item != null) {
                    s = item.EditValue?.ToString() ?? "";

                    foreach (FilterReplacement r in filter.Replacements) {
                        if (r.IsRegex) {
                            s = Regex.Replace(s, r.Src, r.Dest);
                        }
                        else {
                            s = s.Replace(r.Src, r.Dest);
                        }
                    }
                }
            }
            return s;
        }
    }
}
