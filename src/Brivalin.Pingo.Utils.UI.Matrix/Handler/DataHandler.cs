/*
 * Keeps a DevExpress grid (the Matrix) filled from a data source and marks rows that changed
 * recently. MQData queues pushed messages, and a background thread drains the queue through
 * HandleMessage. HandleMessage marshals itself onto the control's thread, finds the registered
 * MatrixMethod for the topic, and merges XML nodes or hashtable rows into InnerRecords. Records
 * are keyed by their key-field values and held both in dataDic and in matrix.DataSource. A full
 * reload clears this state and sets isRefreshing, which pauses the queue thread. It then fetches
 * data from a web service or URL source and feeds it through the same HandleMessage path in
 * chunks. Rows touched by MQ messages enter updateRowList with a timestamp; GridView_RowStyle
 * paints them in UpdateColor until updateRefreshTime has passed, and updateRefreshTimer triggers
 * the repaint that clears expired marks.
 */
using System.Threading;
using System.Xml;
using Brivalin.Pingo.Utils.UI.Matrix.Data;
using Brivalin.Pingo.Utils.UI.Matrix.InsertColumn;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using Brivalin.Common;
using Galvefen.Foundation.Utils.Logger;

namespace Brivalin.Pingo.Utils.UI.Matrix.Handler
{
    /// <summary>
    /// Building one has immediate side effects: the constructor hooks the style events of every
    /// grid view, starts the parse thread and subscribes to the matrix's Disposed event.
    /// </summary>
    public class DataHandler : DataConsumer
    {
        /// <summary>
        /// Foreground colour for rows whose updateRowList entry is younger than updateRefreshTime;
        /// NormalColor is used for every other row.
        /// </summary>
        public Color UpdateColor { get; set; } = Color.Red;

        public Color NormalColor { get; set; } = Color.Black;

        /// <summary>
        /// Wakes the parse thread after MQData enqueues a message. Because it is auto-reset, a Set
        /// that arrives while the thread is still draining stays signalled, so the next WaitOne
        /// returns at once instead of stranding the message.
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);

        private Matrix matrix;

        /// <summary>
        /// Maps a source key to its method. MQ keys are lower-cased and may hold several topic
        /// patterns separated by ';'. WebService and UrlData keys are kept exactly as registered,
        /// and HandleMessage looks them up by TempMsg.Topic.
        /// </summary>
        private Dictionary<string, MatrixMethod> methodDic;

        /// <summary>
        /// Composite key built by GetKey mapped to the record object that was also added to
        /// matrix.DataSource, so writing a field here changes the grid row.
        /// </summary>
        private Dictionary<string, InnerRecord> dataDic;

        /// <summary>
        /// Holds the row index and last update time for each key. Entries are added together with
        /// dataDic entries and cleared together with them, so both dictionaries hold the same keys.
        /// </summary>
        private Dictionary<string, TempRowUpdate> updateRowDic;

        /// <summary>
        /// Rows currently marked as changed, newest first. Entries are only inserted for MQ-sourced
        /// updates and are removed lazily by GridView_RowStyle once expired.
        /// </summary>
        private List<TempRowUpdate> updateRowList;

        /// <summary>
        /// FIFO queue between MQData and ParseMsgThread; every add, remove and clear happens under
        /// lock(msgList).
        /// </summary>
        private List<TempMsg> msgList;

        /// <summary>
        /// Milliseconds, used both as the repaint timer interval and as the highlight lifetime:
        /// 2000 ms is 20,000,000 ticks in GridView_RowStyle.
        /// </summary>
        private int updateRefreshTime = 2000;

        /// <summary>
        /// Debounce delay for Refresh(): each call restarts the one-shot timer, so a reload starts
        /// 1000 ms after the last call.
        /// </summary>
        private int refreshDataDelay = 1000;

        /// <summary>
        /// Set by a test-and-set under refreshLock so RefreshOne and the timer reload never run
        /// together; the parse thread also reads it to hold queued messages back during a reload.
        /// </summary>
        private bool isRefreshing = false;
        private readonly object refreshLock = new object();

        /// <summary>
        /// Both timers are one-shot (AutoReset false), so each fires once per enable.
        /// </summary>
        private System.Timers.Timer updateRefreshTimer;
        private System.Timers.Timer refreshDataTimer;

        private Thread parseThread = null;

        /// <summary>
        /// Returns the live list, not a copy, so callers see and affect GridView_RowStyle's state.
        /// </summary>
        internal List<TempRowUpdate> UpdateRows
        {
            get { return updateRowList; }
        }

        /// <summary>
        /// 构造参数组
        /// </summary>
        /// <param name="m"></param>
        public DataHandler(Matrix m)
        {
            matrix = m;
            // Every view in the control gets the handlers, though GridView_RowStyle resolves row
            // indexes through matrix.GridView.
            foreach (GridView view in matrix.GridControl.ViewCollection)
            {
                view.RowStyle += GridView_RowStyle;
                view.RowCellStyle += GridView_RowCellStyle;
            }

            methodDic = new Dictionary<string, MatrixMethod>();
            dataDic = new Dictionary<string, InnerRecord>();
            updateRowDic = new Dictionary<string, TempRowUpdate>();
            updateRowList = new List<TempRowUpdate>();
            msgList = new List<TempMsg>();

            // 超时时间， 默认2秒
            updateRefreshTimer = new System.Timers.Timer(updateRefreshTime);
            // One-shot, re-armed by HandleMessage after each message, so the repaint lands
            // updateRefreshTime ms after the last change rather than on a fixed beat.
            updateRefreshTimer.Elapsed += updateRefreshTimer_Elapsed;
            updateRefreshTimer.AutoReset = false;

            refreshDataTimer = new System.Timers.Timer(refreshDataDelay);
            refreshDataTimer.Elapsed += refreshDataTimer_Elapsed;
            refreshDataTimer.AutoReset = false;

            // Background thread so it does not keep the process alive; it loops for the handler's
            // whole lifetime.
            parseThread = new Thread(ParseMsgThread);
            parseThread.IsBackground = true;
            parseThread.Start();

            // Ties the timers and the parse thread to the matrix's lifetime.
            m.Disposed += Matrix_Disposed;
        }

        /// <summary>
        /// 行信息事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Only the column named colACCTAMOUNT is recoloured: a value whose text contains '-',
            // such as "-12.5", is red and any other value, including null, is black.
            if (e.Column.Name == "colACCTAMOUNT")
            {
                if (e.CellValue != null && e.CellValue.ToString().Contains("-"))
                    e.Appearance.ForeColor = Color.Red;
                else
                    e.Appearance.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// 矩阵资源清理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Matrix_Disposed(object sender, EventArgs e)
        {
            // Stops both timers and ends the parse thread when the matrix goes away.
            updateRefreshTimer.Dispose();
            refreshDataTimer.Dispose();
            parseThread.Abort();
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        internal void Clear()
        {
            // Unlike RefreshClear, this leaves matrix.DataSource untouched, so grid rows remain
            // while the lookup state is emptied.
            methodDic.Clear();
            dataDic.Clear();
            updateRowDic.Clear();
            updateRowList.Clear();
            lock (msgList) msgList.Clear();
            // Dropping the cached field list forces ExecuteUrlMsg to rebuild it on the next batch.
            _fieldNameList = null;
        }

        /// <summary>
        /// Registers a method under a key whose form depends on the source type. MQ keys are
        /// lower-cased because MQData lower-cases incoming topics, so "Trade.Update" is stored as
        /// "trade.update". WebService and UrlData keys keep their case, and any other source type
        /// is not registered. Registering the same key again replaces the earlier method.
        /// </summary>
        internal void RegisterMethod(string key, MatrixMethod method)
        {
            if (method == null || method.Source == null)
                return;

            switch (method.Source.Type)
            {
                case MatrixSourceType.MQ:
                    key = key.ToLower();
                    break;
                case MatrixSourceType.WebService:
                    break;
                case MatrixSourceType.UrlData:
                    break;
                default:
                    key = null;
                    break;
            }

            // A null key here means the source type was not one of the three handled above.
            if (key != null)
            {
                if (methodDic.ContainsKey(key))
                {
                    methodDic[key] = method;
                }
                else
                {
                    methodDic.Add(key, method);
                }
            }
        }

        /// <summary>
        /// 注册方法
        /// </summary>
        /// <param name="method"></param>
        internal void RegisterMethod(MatrixMethod method)
        {
            if (method == null || method.Source == null)
                return;

            // Uses the source value as the key; the reload paths later send their data with the
            // same Source.Value as topic, so HandleMessage can find the method.
            RegisterMethod(method.Source.Value, method);
        }

        /// <summary>
        /// Accepts web service data but does nothing with it; web service results reach the grid
        /// only through the reload paths.
        /// </summary>
        public void WebServiceData(string str)
        {

        }

        /// <summary>
        /// 实现服务对象数据回调
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="msg"></param>
        public void MQData(string topic, string msg)
        {
            // Logs the topic and the full message body at debug level.
            LoggerManager.Instance().GetRootLogger().Debug("MQData: " + topic);
            LoggerManager.Instance().GetRootLogger().Debug(msg);
            // Lower-casing matches how RegisterMethod stores MQ keys, making exact-topic lookup
            // case-insensitive.
            topic = topic.ToLower();
            if (!methodDic.ContainsKey(topic))
            {
                
                // When no key equals the topic, the first registered key whose patterns match it
                // is used, and the message is queued under that key so HandleMessage's dictionary
                // lookup succeeds.
                string refTopic = FindRefTopic(topic);
                if (string.IsNullOrEmpty(refTopic))
                {
                    return;
                }
                else
                {
                    topic = refTopic;
                }
            }

            lock (msgList) msgList.Add(new TempMsg(topic, msg, true));
            // Wakes the parse thread; the message is already in the queue, so the thread sees it
            // even if it was mid-drain.
            autoResetEvent.Set();
        }

        /// <summary>
        /// 查询匹配的
        /// </summary>
        /// <param name="orgTopic"></param>
        /// <returns></returns>
        private string FindRefTopic(string orgTopic)
        {
            // Returns the first matching key in dictionary enumeration order, or "" when none
            // matches; MQData treats "" as "drop the message".
            foreach (string refTopic in methodDic.Keys)
            {
                if (CompareRefTopic(orgTopic, refTopic))
                {
                    return refTopic;
                }
            }

            return "";
        }

        /// <summary>
        /// 判断
        /// </summary>
        /// <param name="orgTopic"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        internal bool CompareRefTopic(string orgTopic, string str)
        {
            // 一个方法可订阅多个主题（以;分隔），按其中任一主题匹配
            foreach (string one in str.Split(';'))
            {
                // The match is tried with each string in the pattern position, so a wildcard on
                // either the incoming topic or the registered topic can produce a hit.
                if (com.adaptiveMQ2.utils.Utils.matchDestination(orgTopic, one) || com.adaptiveMQ2.utils.Utils.matchDestination(one, orgTopic))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Worker loop: drains the queue one message at a time, repaints the grid once, then blocks
        /// until MQData signals. During a reload it sleeps in 500 ms steps and leaves messages
        /// queued. Exceptions from a single message are swallowed, so one bad message does not stop
        /// the loop.
        /// </summary>
        private void ParseMsgThread()
        {
            while (true)
            {
                try
                {
                    // Count is read without the lock; the dequeue below is locked, so taking and
                    // removing the head stays atomic against MQData and the reload clears.
                    while (msgList.Count > 0)
                    {
                        if (isRefreshing)
                        {
                            Thread.Sleep(500);
                            continue;
                        }

                        TempMsg tempMsg;
                        lock (msgList)
                        {
                            tempMsg = msgList[0];
                            msgList.RemoveAt(0);
                        }
                        try
                        {
                            HandleMessage(tempMsg);
                        }
                        catch
                        {
                        }
                    }

                    // One repaint per drained batch rather than per message.
                    matrix.RefreshView();
                    autoResetEvent.WaitOne();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// filter
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool CheckFilter(System.Collections.Hashtable row)
        {
            // When the condition panel is visible every row passes. Otherwise each non-empty
            // filter value i is compared case-insensitively with the row's value for
            // Filters[i].Field. With filter "SH", a row value of "sh" passes, "SZ" is rejected,
            // and a missing or empty value passes. Filters and FilterItemValues are indexed in
            // parallel.
            if (matrix.MatrixObject.ConditionVisible)
            {
                return true;
            }

            string[] filterValues = matrix.FilterItemValues();

            for (int index = 0; index < filterValues.Length; index++)
            {
                if (!string.IsNullOrEmpty(filterValues[index]))
                {
                    var f = matrix.MatrixObject.Filters[index];
                    // The `as string` cast turns a non-string cell into null, which then passes
                    // the filter.
                    string value = row[f.Field] as string;
                    if (!string.IsNullOrEmpty(value) && !value.Equals(filterValues[index], StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule as the Hashtable overload, reading each field as the first element with that
        /// name anywhere in the node's document.
        /// </summary>
        private bool CheckFilter(XmlDocument doc)
        {
            if (matrix.MatrixObject.ConditionVisible)
            {
                return true;
            }

            string[] filterValues = matrix.FilterItemValues();

            for (int index = 0; index < filterValues.Length; index++)
            {
                if (!string.IsNullOrEmpty(filterValues[index]))
                {
                    var f = matrix.MatrixObject.Filters[index];
                    string value = GetText(doc, "//" + f.Field);
                    if (!string.IsNullOrEmpty(value) && !value.Equals(filterValues[index], StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// filter
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        private bool CheckFilter(string str1, string str2)
        {
            if (matrix.MatrixObject.ConditionVisible)
            {
                return true;
            }

            try
            {
                string[] items1 = str1.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                string[] items2 = str2.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                List<string> itemList1 = new List<string>(items1);

                string[] filterValues = matrix.FilterItemValues();

                for (int index = 0; index < filterValues.Length; index++)
                {
                    if (!string.IsNullOrEmpty(filterValues[index]))
                    {
                        var f = matrix.MatrixObject.Filters[index];
                        string value = items2[itemList1.IndexOf(f.Field)];
                        if (!string.IsNullOrEmpty(value) && !value.Equals(filterValues[index], StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Condition
        /// </summary>
        /// <param name="update"></param>
        /// <param name="row"></param>
        /// <param name="tableRow"></param>
        /// <returns></returns>
        private bool CheckCondition(MatrixUpdate update, InnerRecord row, Hashtable tableRow)
        {
            // Every condition must hold for the update to apply. Each one compares the incoming
            // value (t1) with the record's current value (t2) as integers: with Greater, incoming
            // 5 against stored 3 passes, while 3 against 3 fails. A value that does not parse as
            // an int makes that condition throw and be skipped, and with no conditions the result
            // is true.
            foreach (MatrixCondition condition in update.Conditions)
            {
                try
                {
                    string value1 = tableRow[condition.Field] as string;
                    string value2 = "";
                    // A field the record does not hold yet yields "", which fails int.Parse, so
                    // for a newly created row only key-field conditions can take effect.
                    if (row[condition.Field] != null)
                        value2 = row[condition.Field].ToString();

                    int t1 = int.Parse(value1);
                    int t2 = int.Parse(value2);

                    switch (condition.Type)
                    {
                        case ConditionType.Equal:
                            if (t1 != t2)
                                return false;
                            break;
                        case ConditionType.Greater:
                            if (t1 <= t2)
                                return false;
                            break;
                        case ConditionType.None:
                            break;
                        case ConditionType.NotEqual:
                            if (t1 == t2)
                                return false;
                            break;
                        case ConditionType.NotGreater:
                            if (t1 > t2)
                                return false;
                            break;
                        case ConditionType.NotSmaller:
                            if (t1 < t2)
                                return false;
                            break;
                        case ConditionType.Smaller:
                            if (t1 >= t2)
                                return false;
                            break;
                    }
                }
                catch
                {
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule as the Hashtable overload, with the incoming value read from the node's
        /// document by element name.
        /// </summary>
        private bool CheckCondition(MatrixUpdate update, InnerRecord row, XmlDocument subDoc)
        {
            foreach (MatrixCondition condition in update.Conditions)
            {
                try
                {
                    string value1 = GetText(subDoc, "//" + condition.Field);
                    string value2 = "";
                    if (row[condition.Field] != null)
                        value2 = row[condition.Field].ToString();

                    int t1 = int.Parse(value1);
                    int t2 = int.Parse(value2);

                    switch (condition.Type)
                    {
                        case ConditionType.Equal:
                            if (t1 != t2)
                                return false;
                            break;
                        case ConditionType.Greater:
                            if (t1 <= t2)
                                return false;
                            break;
                        case ConditionType.None:
                            break;
                        case ConditionType.NotEqual:
                            if (t1 == t2)
                                return false;
                            break;
                        case ConditionType.NotGreater:
                            if (t1 > t2)
                                return false;
                            break;
                        case ConditionType.NotSmaller:
                            if (t1 < t2)
                                return false;
                            break;
                        case ConditionType.Smaller:
                            if (t1 >= t2)
                                return false;
                            break;
                    }
                }
                catch
                {
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule again, with the incoming value located by the field's position in the
        /// '|'-separated header str1.
        /// </summary>
        private bool CheckCondition(MatrixUpdate update, InnerRecord row, string str1, string str2)
        {
            List<string> itemList1 = new List<string>(str1.Split(new char[] { '|' }));
            string[] items2 = str2.Split(new char[] { '|' });

            foreach (MatrixCondition condition in update.Conditions)
            {
                try
                {
                    string value1 = items2[itemList1.IndexOf(condition.Field)];
                    string value2 = "";
                    if (row[condition.Field] != null)
                        value2 = row[condition.Field].ToString();
                    int t1 = int.Parse(value1);
                    int t2 = int.Parse(value2);

                    switch (condition.Type)
                    {
                        case ConditionType.Equal:
                            if (t1 != t2)
                                return false;
                            break;
                        case ConditionType.Greater:
                            if (t1 <= t2)
                                return false;
                            break;
                        case ConditionType.None:
                            break;
                        case ConditionType.NotEqual:
                            if (t1 == t2)
                                return false;
                            break;
                        case ConditionType.NotGreater:
                            if (t1 > t2)
                                return false;
                            break;
                        case ConditionType.NotSmaller:
                            if (t1 < t2)
                                return false;
                            break;
                        case ConditionType.Smaller:
                            if (t1 >= t2)
                                return false;
                            break;
                    }
                }
                catch
                {
                }
            }

            return true;
        }

        /// <summary>
        /// Applies one XML message using every update of the method. Each node selected by an
        /// update's RootNode is one record and is treated in one of two ways. With CustomKeys, it
        /// overwrites fields of existing records whose chosen fields match and never creates rows.
        /// Without them, it finds or creates the record by the key fields, then writes the update
        /// fields.
        /// </summary>
        private void ExecuteXmlMsg(string msg, MatrixMethod method, bool isMQMsg)
        {
            XmlDocument doc = new XmlDocument();
            // LoadXml throws on malformed text; the exception leaves this method and is caught by
            // the caller's handler.
            doc.LoadXml(msg);
            foreach (var update in method.Updates)
            {
                List<string> updateFields = new List<string>();
                // The update's explicit field list wins; otherwise all non-key fields without an
                // Operation are written, because computed fields are filled by HandleAffectRow.
                if (update != null && update.UpdateFields.Count > 0)
                {
                    updateFields.AddRange(update.UpdateFields);
                }
                else
                {
                    foreach (MatrixField field in matrix.MatrixObject.Fields)
                    {
                        if (!field.IsKey && field.Operation == null)
                        {
                            updateFields.Add(field.Name);
                        }
                    }
                }

                var nodes = doc.SelectNodes(update.RootNode);
                foreach (XmlNode node in nodes)
                {
                    XmlDocument subDoc = new XmlDocument();
                    // Each node is copied into its own document, so "//Field" lookups see only
                    // this node and not its siblings.
                    subDoc.LoadXml(node.OuterXml);

                    if (!CheckFilter(subDoc))
                    {
                        continue;
                    }

                    if (update.CustomKeys != null && update.CustomKeys.Count > 0)
                    {
                        List<string> keys = new List<string>();
                        List<object> keyValues = new List<object>();
                        List<object> fieldValues = new List<object>();

                        foreach (var customKey in update.CustomKeys)
                        {
                            string[] customKeyItem = null;
                            // A custom key "SRC@DEST" reads element SRC from the message and
                            // compares it with record field DEST; "TRADEID@ID" matches a node's
                            // TRADEID against each record's ID. A key without '@' uses the same
                            // name on both sides.
                            if (customKey.Contains("@"))
                            {
                                customKeyItem = customKey.Split(new char[] { '@' });
                            }
                            else
                            {
                                customKeyItem = new string[2];
                                customKeyItem[0] = customKey;
                                customKeyItem[1] = customKey;
                            }

                            MatrixField field = matrix.MatrixObject.FieldByName(customKeyItem[1]);
                            string val = GetText(subDoc, "//" + customKeyItem[0]);
                            // The text is converted with the target field's type so that Equals
                            // below compares like with like, for example int 42 with int 42.
                            object t = StringToFieldType(val, field);

                            keys.Add(customKeyItem[1]);
                            keyValues.Add(t);
                        }

                        // Values are collected in the same order as updateFields, so index i in
                        // fieldValues belongs to updateFields[i] below.
                        foreach (string updateField in updateFields)
                        {
                            MatrixField field = matrix.MatrixObject.FieldByName(updateField);
                            string val = GetText(subDoc, "//" + updateField);
                            object t = StringToFieldType(val, field);
                            fieldValues.Add(t);
                        }

                        // Every record is scanned and all records whose chosen fields match are
                        // updated, not just the first.
                        foreach (InnerRecord row in dataDic.Values)
                        {
                            bool matched = true;
                            for (int index = 0; index < keyValues.Count; index++)
                            {
                                object obj = keyValues[index];
                                if (!obj.Equals(row[keys[index]]))
                                {
                                    matched = false;
                                    break;
                                }
                            }


                            if (matched)
                            {
                                for (int index = 0; index < fieldValues.Count; index++)
                                {
                                    row[updateFields[index]] = fieldValues[index];
                                    HandleAffectRow(row, updateFields[index]);
                                }

                                // The timestamp restarts the highlight window, but the row joins
                                // updateRowList only for MQ data, so reload data is not
                                // highlighted.
                                if (updateRowDic.ContainsKey(row.Key))
                                {
                                    var rowTemp = updateRowDic[row.Key];
                                    rowTemp.UpdateTime = DateTime.Now.Ticks;
                                    rowTemp.IsMQMsg = isMQMsg;
                                    if (!updateRowList.Contains(rowTemp))
                                    {
                                        if (rowTemp.IsMQMsg)
                                        {
                                            updateRowList.Insert(0, rowTemp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Branch users see only their own data. A node with BRANCH must equal the
                        // user's BranchName, and BRANCHESSHORTNAME, if present, must equal it too.
                        // Without BRANCH, the first present of FOLDER, FOLDERSHORTNAME and
                        // DEALFOLDER must be in the user's folder list. A node with none of these
                        // passes.
                        if ("Y".Equals(LocalEnv.UserInfo.IsBranch))
                        {
                            string branch = GetText(subDoc, "//BRANCH");
                            string orgId = "";
                            if (!string.IsNullOrEmpty(branch) && !"".Equals(branch))
                            {
                                if (!LocalEnv.UserInfo.BranchName.Equals(branch))
                                {
                                    continue;
                                }
                                else
                                {
                                    branch = GetText(subDoc, "//BRANCHESSHORTNAME");

                                    if (!string.IsNullOrEmpty(branch) && !"".Equals(branch))
                                    {
                                        if (!LocalEnv.UserInfo.BranchName.Equals(branch))
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                orgId = GetText(subDoc, "//FOLDER");
                                if (!string.IsNullOrEmpty(orgId) && !"".Equals(orgId))
                                {
                                    if (FolderUtils.GetInstance().GetFolders().IndexOf(orgId) < 0)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    orgId = GetText(subDoc, "//FOLDERSHORTNAME");
                                    if (!string.IsNullOrEmpty(orgId))
                                    {
                                        if (FolderUtils.GetInstance().GetFolders().IndexOf(orgId) < 0)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        orgId = GetText(subDoc, "//DEALFOLDER");
                                        if (!string.IsNullOrEmpty(orgId))
                                        {
                                            if (FolderUtils.GetInstance().GetFolders().IndexOf(orgId) < 0)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The key joins the key-field texts with a leading '.' each: keys ID and
                        // DIR with values 42 and "B" give ".42.B", and a missing ID gives "..B".
                        string key = GetKey(subDoc);

                        InnerRecord row = null;
                        TempRowUpdate rowUpdate = null;
                        bool isNew = false;
                        if (!dataDic.ContainsKey(key))
                        {
                            row = new InnerRecord();
                            row.Key = key;

                            int rowIndex;

                            // A new MQ row is inserted at the top, so every stored RowIndex is
                            // shifted down by one to keep pointing at the same data-source row.
                            // Reload rows are appended with Add instead.
                            if (isMQMsg)
                            {
                                // 新行插入顶部，原有行下移
                                foreach (TempRowUpdate moved in updateRowDic.Values)
                                {
                                    moved.RowIndex++;
                                }

                                rowIndex = matrix.DataSource.Insert(row);
                            }
                            else
                            {
                                rowIndex = matrix.DataSource.Add(row);
                            }

                            // 提示新建行
                            rowUpdate = new TempRowUpdate(rowIndex, 0, isMQMsg);

                            updateRowDic.Add(key, rowUpdate);
                            dataDic.Add(key, row);

                            isNew = true;
                        }
                        else
                        {
                            row = dataDic[key];
                            rowUpdate = updateRowDic[key];
                            rowUpdate.IsMQMsg = isMQMsg;
                        }

                        // Key fields are written first so that conditions and computed fields can
                        // use them.
                        if (isNew)
                        {
                            foreach (MatrixField field in matrix.MatrixObject.Keys())
                            {
                                string val = GetText(subDoc, "//" + field.Name);
                                object t = StringToFieldType(val, field);

                                row[field.Name] = t;
                                HandleAffectRow(row, field.Name);
                            }
                        }

                        // Conditions are checked after creation, so a node that fails them still
                        // leaves a new row holding only its key fields.
                        if (!CheckCondition(update, row, subDoc))
                        {
                            continue;
                        }

                        rowUpdate.UpdateTime = DateTime.Now.Ticks;
                        if (!updateRowList.Contains(rowUpdate))
                        {
                            if (rowUpdate.IsMQMsg)
                            {
                                updateRowList.Insert(0, rowUpdate);
                            }
                        }

                        // Each written field triggers HandleAffectRow so that computed fields
                        // depending on it are refreshed immediately.
                        foreach (string fieldTemp in updateFields)
                        {
                            string val = GetText(subDoc, "//" + fieldTemp);
                            MatrixField field = matrix.MatrixObject.FieldByName(fieldTemp);
                            object t = StringToFieldType(val, field);

                            row[fieldTemp] = t;
                            HandleAffectRow(row, fieldTemp);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Counters for the debug timing line in ExecuteUrlMsg; reset at the start of each call.
        /// </summary>
        int updateCount = 0;
        int rowCount = 0;
        int handledCount = 0;

        /// <summary>
        /// Entry point for both the parse thread and the reload threads. From another thread it
        /// re-invokes itself on the control's thread and waits for completion, so all record and
        /// grid changes happen on the UI thread.
        /// </summary>
        private void HandleMessage(TempMsg tempMsg)
        {
            if (matrix.InvokeRequired)
            {

                matrix.Invoke(new System.Action<TempMsg>(HandleMessage), tempMsg);
                return;
            }


            string topic = tempMsg.Topic;
            bool isMQMsg = tempMsg.IsMQMsg;
            string msg = tempMsg.MsgString;

            // The dictionary indexer throws for an unregistered topic; the callers' catch blocks
            // absorb it and the message is dropped.
            MatrixMethod method = methodDic[topic];

            // A method filter applies only to MQ XML text: it may rewrite the message through the
            // ref argument, and a false result drops the message.
            if (method.Filter != null && isMQMsg)
            {
                if (!tempMsg.IsTable)
                {
                    string msgString = msg;
                    if (!method.Filter.FilterMessage(ref msgString))
                    {
                        return;
                    }

                    msg = msgString;
                }
            }

            DateTime t1 = DateTime.Now;

            // Disabling and re-enabling the one-shot timer restarts its interval, so the repaint
            // that clears highlights fires updateRefreshTime ms after the last handled message.
            updateRefreshTimer.Enabled = false;

            if (tempMsg.IsTable)
            {
                ExecuteUrlMsg(tempMsg.MsgListTable, method, isMQMsg);
            }
            else
            {
                ExecuteXmlMsg(msg, method, isMQMsg);
            }

            DateTime t2 = DateTime.Now;
            // Logs the time spent applying the message in milliseconds.
            LoggerManager.Instance().GetRootLogger().Debug("T_A: >>>>>>>> " + (t2 - t1).TotalMilliseconds);

            updateRefreshTimer.Enabled = true;
        }



        /// <summary>
        /// Field list cached per MatrixUpdate reference, so the chunks of a reload reuse one list
        /// for the same update object; Clear resets it.
        /// </summary>
        private List<string> _fieldNameList = null;
        private MatrixUpdate _fieldNameUpdate = null;

        /// <summary>
        /// Applies a batch of hashtable rows with the same two modes as ExecuteXmlMsg, reading
        /// values by field name from each row. Branch and folder scoping is not applied here, and
        /// new rows are appended with Add even for MQ data. An empty batch is logged and ignored.
        /// </summary>
        private void ExecuteUrlMsg(List<Hashtable> msg, MatrixMethod method, bool isMQMsg)
        {
            updateCount = 0;
            rowCount = 0;
            handledCount = 0;

            if (msg.Count <= 0)
            {
                LoggerManager.Instance().GetRootLogger().Info("查询的结果是空值");
                return;
            }

            
            foreach (MatrixUpdate update in method.Updates)
            {
                updateCount++;
                if (_fieldNameList == null || _fieldNameUpdate != update) // 同一更新第二次开始，就不用循环了
                {
                    _fieldNameUpdate = update;
                    _fieldNameList = new List<string>();
                    if (update != null && update.UpdateFields.Count > 0)
                    {
                        _fieldNameList.AddRange(update.UpdateFields);
                    }
                    else
                    {
                        foreach (MatrixField field in matrix.MatrixObject.Fields)
                        {
                            if (!field.IsKey && field.Operation == null)
                            {
                                _fieldNameList.Add(field.Name);
                            }
                        }
                    }
                }

                // 主要是解析为hashtable
                foreach (System.Collections.Hashtable row in msg)
                {
                    // rowCount is the batch size, while handledCount keeps counting across all
                    // updates of the method.
                    rowCount = msg.Count;
                    handledCount++;
                    DateTime t1 = DateTime.Now;
                    // 过滤
                    if (!CheckFilter(row))
                    {
                        continue;
                    }

                    // 解析
                    if (update.CustomKeys != null && update.CustomKeys.Count > 0)
                    {
                        List<string> keys = new List<string>();
                        List<object> keyValues = new List<object>();
                        List<object> fieldValues = new List<object>();

                        foreach (var customKey in update.CustomKeys)
                        {
                            string[] customKeyItem = null;
                            if (customKey.Contains("@"))
                            {
                                customKeyItem = customKey.Split(new char[] { '@' });
                            }
                            else
                            {
                                customKeyItem = new string[2];
                                customKeyItem[0] = customKey;
                                customKeyItem[1] = customKey;
                            }

                            MatrixField field = matrix.MatrixObject.FieldByName(customKeyItem[1]);
                            // Values are read with `as string`, so a non-string cell converts as
                            // null and typically ends up null after StringToFieldType.
                            string val = row[customKeyItem[0]] as string;
                            object t = StringToFieldType(val, field);

                            keys.Add(customKeyItem[1]);
                            keyValues.Add(t);
                        }

                        foreach (string updateField in _fieldNameList)
                        {
                            MatrixField field = matrix.MatrixObject.FieldByName(updateField);
                            string val = row[updateField] as string;
                            object t = StringToFieldType(val, field);
                            fieldValues.Add(t);
                        }

                        foreach (InnerRecord record in dataDic.Values)
                        {
                            bool matched = true;
                            for (int index = 0; index < keyValues.Count; index++)
                            {
                                object obj = keyValues[index];
                                if (!obj.Equals(record[keys[index]]))
                                {
                                    matched = false;
                                    break;
                                }
                            }

                            if (matched)
                            {
                                // 关键字段完全匹配，认为找到此行，所以这时开始赋值（按照顺序，否则无法赋值）
                                for (int index = 0; index < fieldValues.Count; index++)
                                {
                                    record[_fieldNameList[index]] = fieldValues[index];
                                    HandleAffectRow(record, _fieldNameList[index]);
                                }

                                if (updateRowDic.ContainsKey(record.Key))
                                {
                                    var rowTemp = updateRowDic[record.Key];
                                    rowTemp.UpdateTime = DateTime.Now.Ticks;
                                    rowTemp.IsMQMsg = isMQMsg;
                                    if (!updateRowList.Contains(rowTemp))
                                    {
                                        if (rowTemp.IsMQMsg)
                                        {
                                            updateRowList.Insert(0, rowTemp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // GetKey concatenates the raw texts, so the same key values give the same
                        // key string whether the row came from XML or a hashtable.
                        string key = GetKey(row);

                        InnerRecord record = null;
                        TempRowUpdate rowUpdate = null;
                        bool isNew = false;
                        if (!dataDic.ContainsKey(key))
                        {
                            record = new InnerRecord();
                            record.Key = key;

                            // Add returns the row's data-source index, which is stored for
                            // GridView_RowStyle's lookup.
                            rowUpdate = new TempRowUpdate(matrix.DataSource.Add(record), 0, isMQMsg);

                            updateRowDic.Add(key, rowUpdate);
                            dataDic.Add(key, record);

                            isNew = true;
                        }
                        else
                        {
                            record = dataDic[key];
                            rowUpdate = updateRowDic[key];
                            rowUpdate.IsMQMsg = isMQMsg;
                        }

                        if (isNew)
                        {
                            foreach (MatrixField field in matrix.MatrixObject.Keys())
                            {
                                string val = row[field.Name] as string;
                                object t = StringToFieldType(val, field);

                                record[field.Name] = t;
                                HandleAffectRow(record, field.Name);
                            }
                        }

                        // As in the XML path, a failed condition leaves a newly created row with
                        // only its key fields.
                        if (!CheckCondition(update, record, row))
                        {
                            continue;
                        }

                        rowUpdate.UpdateTime = DateTime.Now.Ticks;
                        if (!updateRowList.Contains(rowUpdate))
                        {
                            if (rowUpdate.IsMQMsg)
                            {
                                updateRowList.Insert(0, rowUpdate);
                            }
                        }

                        foreach (string field in _fieldNameList)
                        {
                            string val = row[field] as string;
                            MatrixField field1 = matrix.MatrixObject.FieldByName(field);
                            object t = StringToFieldType(val, field1);

                            record[field] = t;
                            HandleAffectRow(record, field);
                        }
                    }

                    DateTime t2 = DateTime.Now;
                    LoggerManager.Instance().GetRootLogger().Debug("T_0: >" + updateCount + ">" + rowCount + ">" + handledCount + "> " + (t2 - t1).TotalMilliseconds);

                }
            }
        }

        /// <summary>
        /// string val, MatrixField field
        /// </summary>
        /// <param name="val"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private object StringToFieldType(string val, MatrixField field)
        {
            object t = null;
            switch (field.Type)
            {
                case MatrixValueType.Integer:
                    try
                    {
                        t = int.Parse(val);
                    }
                    catch
                    {
                    }

                    break;
                case MatrixValueType.Double:
                    try
                    {
                        t = double.Parse(val);
                    }
                    catch
                    {
                    }

                    break;
                case MatrixValueType.DateTime:
                    try
                    {
                        t = StringUtil.ParseDateTime(val);
                    }
                    catch
                    {
                        t = null;
                    }

                    break;
                case MatrixValueType.ClearSign:
                    try
                    {
                        t = Math.Abs(double.Parse(val));
                    }
                    catch
                    {
                        t = null;
                    }

                    break;
                default:
                    t = val;
                    break;
            }

            return t;
        }

        /// <summary>
        /// Recomputes each field whose operation depends on the given field, then recurses from the
        /// recomputed field, so a chain A to B to C is updated in one call.
        /// </summary>
        private void HandleAffectRow(InnerRecord row, string field) // 关联字段 A --> B
        {
            List<MatrixField> fields = matrix.MatrixObject.AffectFields(field);
            foreach (MatrixField affectField in fields)
            {
                // When the operation name is unknown, the dependent field keeps its value, but the
                // recursion below still runs for it.
                ColumnOperation operation = OperationHandler.OperationByKey(affectField.Operation.Name);
                if (operation != null)
                {
                    object[] objs = new object[affectField.Operation.ArgsList.Count];
                    int index = 0;
                    foreach (string arg in affectField.Operation.ArgsList)
                    {
                        // An argument "V@x" passes the literal text "x"; any other argument passes
                        // the record's current value of that field. Arguments ["PRICE","V@100"]
                        // become { row["PRICE"], "100" }.
                        objs[index] = arg.StartsWith("V@") ? arg.Substring(2) : row[arg];
                        index++;
                    }

                    object val = operation.Operation(objs);
                    row[affectField.Name] = val;
                }

                HandleAffectRow(row, affectField.Name);
            }
        }

        /// <summary>
        /// Returns the inner text of the first node the XPath selects. A missing node, an invalid
        /// XPath or an empty element all yield "", so those cases cannot be told apart.
        /// </summary>
        private string GetText(XmlDocument doc, string xpath)
        {
            try
            {
                XmlNode node = doc.SelectSingleNode(xpath);
                if (node != null)
                {
                    return node.InnerText;
                }
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Segment order follows Keys(); every GetKey variant uses that same order and '.' prefix,
        /// so one record yields one key string regardless of input form.
        /// </summary>
        private string GetKey(XmlDocument subDoc)
        {
            string str = "";

            List<MatrixField> keys = matrix.MatrixObject.Keys();

            foreach (MatrixField key in keys)
            {
                str = str + "." + GetText(subDoc, "//" + key.Name);
            }

            return str;
        }

        private string GetKey(Hashtable row)
        {
            string str = "";

            List<MatrixField> keys = matrix.MatrixObject.Keys();

            foreach (MatrixField key in keys)
            {
                str = str + "." + row[key.Name];
            }

            return str;
        }

        /// <summary>
        /// Header/value variant: each key's value is taken from the position its name has in the
        /// '|'-separated header.
        /// </summary>
        private string GetKey(string str1, string str2)
        {
            List<string> items1 = new List<string>(str1.Split(new char[] { '|' }));
            string[] items2 = str2.Split(new char[] { '|' });

            string str = "";

            List<MatrixField> keys = matrix.MatrixObject.Keys();

            foreach (MatrixField key in keys)
            {
                str = str + "." + items2[items1.IndexOf(key.Name)];
            }

            return str;
        }

        /// <summary>
        /// Builds the key from a record's stored values; after type conversion their text may
        /// differ from the raw message text used by the other variants.
        /// </summary>
        private string GetKey(InnerRecord record)
        {
            string str = "";

            List<MatrixField> keys = matrix.MatrixObject.Keys();

            foreach (MatrixField key in keys)
            {
                str = str + "." + record[key.Name];
            }

            return str;
        }

        /// <summary>
        /// Debounced reload: restarting the one-shot timer makes several calls within
        /// refreshDataDelay collapse into one reload.
        /// </summary>
        internal void Refresh()
        {
            refreshDataTimer.Enabled = false;
            refreshDataTimer.Enabled = true;
        }

        /// <summary>
        /// Each call starts its own background thread; RefreshOne returns at once if a reload is
        /// already running.
        /// </summary>
        internal void Refresh(string value)
        {
            Thread t = new Thread(RefreshOne);
            t.IsBackground = true;
            t.Start(value);
        }

        /// <summary>
        /// Reloads the grid using one query value instead of the filter values. The value is parsed
        /// as XML after the grid has been cleared, so text that is not well-formed XML ends the
        /// reload in the outer catch with an empty grid.
        /// </summary>
        private void RefreshOne(object value)
        {
            // The test-and-set under the lock makes this reload and the timer reload mutually
            // exclusive.
            lock (refreshLock)
            {
                if (isRefreshing)
                {
                    return;
                }
                isRefreshing = true;
            }

            try
            {
                // Filter inputs are disabled for the duration of the reload and re-enabled in
                // finally.
                matrix.SetFilterItemEnable(false);

                RefreshClear();

                string[] queryValues = new string[] { value as string };

                MatrixObject obj = matrix.MatrixObject;


                XmlDocument doc = new XmlDocument();
                doc.LoadXml(value as string);

                switch (obj.RefreshMethod.Source.Type)
                {
                    case MatrixSourceType.WebService:
                        lock (msgList) msgList.Clear();
                        try
                        {

                            // Source.Value is read as "A:B", and its first two ':' parts become
                            // the two call arguments; a value without ':' throws and is logged.
                            string[] source = obj.RefreshMethod.Source.Value.Split(new char[] { ':' });
                            string str = InvokeUtil.InvokeWebService(source[0], source[1], new object[] { queryValues });


                            // The topic is Source.Value, so the lookup in HandleMessage resolves
                            // only if the refresh method was registered under that value.
                            HandleMessage(new TempMsg(obj.RefreshMethod.Source.Value, str));
                            matrix.RefreshView();
                            break;
                        }
                        catch (Exception ex)
                        {
                            LoggerManager.Instance().GetRootLogger().Debug(ex, ex);
                        }
                        finally
                        {
                        }

                        break;
                    case MatrixSourceType.UrlData:
                        lock (msgList) msgList.Clear();
                        try
                        {

                            string[] source = obj.RefreshMethod.Source.Value.Split(new char[] { ':' });
                            List<Hashtable> msgs = InvokeUtil.InvokeUrlService(source[0], source[1], new object[] { queryValues });

                            // Splits the result into chunks of 200 rows. 450 rows give 450/200+1 =
                            // 3 chunks: 0–199, 200–399 and 400–449. Exactly 400 rows also give 3,
                            // the last one empty, which ExecuteUrlMsg logs and skips. 200 rows or
                            // fewer give a single chunk.
                            int groupCount = msgs.Count > 200 ? msgs.Count / 200 + 1 : 1;
                            List<Hashtable>[] groupMsgs = new List<Hashtable>[groupCount];
                            for (int index = 0; index < groupCount; index++)
                            {
                                if (index == groupCount - 1)
                                {
                                    List<Hashtable> subMsg = new List<Hashtable>();
                                    for (int index2 = index * 200; index2 < msgs.Count; index2++)
                                    {
                                        subMsg.Add(msgs[index2]);
                                    }

                                    groupMsgs[index] = subMsg;
                                }
                                else
                                {
                                    List<Hashtable> subMsg = new List<Hashtable>();
                                    for (int index2 = index * 200; index2 < (index + 1) * 200; index2++)
                                    {
                                        subMsg.Add(msgs[index2]);
                                    }

                                    groupMsgs[index] = subMsg;
                                }
                            }

                            int indexTemp = 0;
                            foreach (List<Hashtable> groupMsg in groupMsgs)
                            {
                                // Each chunk goes through HandleMessage separately, releasing the
                                // UI thread between chunks. The view is repainted after the first
                                // chunk so early rows appear quickly, and once more after the
                                // last.
                                HandleMessage(new TempMsg(obj.RefreshMethod.Source.Value, groupMsg, false));

                                if (indexTemp == 0)
                                {
                                    matrix.RefreshView();
                                    indexTemp++;
                                }
                            }

                            matrix.RefreshView();

                            break;
                        }
                        catch (Exception ex)
                        {
                            LoggerManager.Instance().GetRootLogger().Error(ex, ex);
                        }
                        finally
                        {
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                LoggerManager.Instance().GetRootLogger().Error(ex, ex);
            }
            finally
            {
                // Restores the cursor and the filter inputs and clears isRefreshing, which lets
                // the parse thread resume queued MQ messages.
                matrix.SetCursor(Cursors.Default);
                matrix.SetFilterItemEnable(true);
                isRefreshing = false;
            }
        }

        /// <summary>
        /// Empties the grid rows and all tracking state; MQ messages still queued at this point are
        /// discarded.
        /// </summary>
        private void RefreshClear()
        {
            matrix.DataSource.Clear();
            dataDic.Clear();
            lock (msgList) msgList.Clear();
            updateRowList.Clear();
            updateRowDic.Clear();
        }

        /// <summary>
        /// Runs on a thread-pool thread when the debounce timer fires. It reloads the grid using
        /// the current filter values, in chunks of 300 rows with a repaint after every chunk; 650
        /// rows give chunks of 300, 300 and 50.
        /// </summary>
        private void refreshDataTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (refreshLock)
            {
                if (isRefreshing)
                {
                    return;
                }
                isRefreshing = true;
            }

            try
            {
                // Debug timestamps in milliseconds bracket the reload and the remote call, showing
                // where time is spent.
                LoggerManager.Instance().GetRootLogger().Debug("Start......:" + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond));

                matrix.SetFilterItemEnable(false);

                RefreshClear();

                string[] queryValues = matrix.FilterItemValues();

                // An empty filter array is passed to the source as null; a null array stays null.
                if (queryValues != null && queryValues.Length == 0)
                {
                    queryValues = null;
                }

                MatrixObject obj = matrix.MatrixObject;


                switch (obj.RefreshMethod.Source.Type)
                {
                    case MatrixSourceType.WebService:
                        lock (msgList) msgList.Clear();
                        try
                        {
                            string[] source = obj.RefreshMethod.Source.Value.Split(new char[] { ':' });

                            LoggerManager.Instance().GetRootLogger().Debug("Begin select:" + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond));
                            string str = InvokeUtil.InvokeWebService(source[0], source[1], new object[] { queryValues });

                            LoggerManager.Instance().GetRootLogger().Debug("end   select:" + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond));

                            HandleMessage(new TempMsg(obj.RefreshMethod.Source.Value, str));
                            matrix.RefreshView();
                        }
                        catch (Exception ex)
                        {
                            // Failures of the remote call or of message handling are logged here;
                            // the outer catch silently absorbs anything else.
                            LoggerManager.Instance().GetRootLogger().Error(ex, ex);
                        }
                        finally
                        {
                        }

                        break;
                    case MatrixSourceType.UrlData:
                        lock (msgList) msgList.Clear();
                        try
                        {
                            string[] source = obj.RefreshMethod.Source.Value.Split(new char[] { ':' });
                            List<Hashtable> msgs = InvokeUtil.InvokeUrlService(source[0], source[1], new object[] { queryValues });

                            int groupCount = msgs.Count > 300 ? msgs.Count / 300 + 1 : 1;
                            List<Hashtable>[] groupMsgs = new List<Hashtable>[groupCount];
                            for (int index = 0; index < groupCount; index++)
                            {
                                if (index == groupCount - 1)
                                {
                                    List<Hashtable> subMsg = new List<Hashtable>();
                                    for (int index2 = index * 300; index2 < msgs.Count; index2++)
                                    {
                                        subMsg.Add(msgs[index2]);
                                    }

                                    groupMsgs[index] = subMsg;
                                }
                                else
                                {
                                    List<Hashtable> subMsg = new List<Hashtable>();
                                    for (int index2 = index * 300; index2 < (index + 1) * 300; index2++)
                                    {
                                        subMsg.Add(msgs[index2]);
                                    }

                                    groupMsgs[index] = subMsg;
                                }
                            }

                            // 标识为刷新
                            foreach (List<Hashtable> groupMsg in groupMsgs)
                            {
                                HandleMessage(new TempMsg(obj.RefreshMethod.Source.Value, groupMsg, false));

                                matrix.RefreshView();
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerManager.Instance().GetRootLogger().Error(ex, ex);
                        }

                        break;
                }
            }
            catch
            {
            }
            finally
            {
                matrix.SetCursor(Cursors.Default);
                matrix.SetFilterItemEnable(true);
                isRefreshing = false;
            }

            // Logged after finally, so it marks the end of the reload whether or not it succeeded.
            LoggerManager.Instance().GetRootLogger().Debug("end         :" + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond));

        }

        /// <summary>
        /// The repaint lets GridView_RowStyle see that highlight entries have aged past
        /// updateRefreshTime and drop them.
        /// </summary>
        private void updateRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            matrix.RefreshView(); // 标示重绘
        }

        /// <summary>
        /// 这个方法是 界面绘制时，需要对文本进行标色处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            // 需要判断那些数据更新
            bool update = false;
            // Maps the visible row handle to the data-source index, which is what
            // TempRowUpdate.RowIndex stores, so sorting or filtering the grid does not break the
            // match.
            long now = DateTime.Now.Ticks;
            int rowIndex = matrix.GridView.GetDataSourceRowIndex(e.RowHandle);

            // The list is walked from the end so that RemoveAt does not skip the next entry.
            // Expired entries for this row are removed, and the first live entry marks the row as
            // updated.
            for (int index = updateRowList.Count - 1; index >= 0; index--)
            {
                if (rowIndex == updateRowList[index].RowIndex)
                {
                    // An entry is expired once its age reaches updateRefreshTime converted to
                    // ticks: 2000 ms is 20,000,000 ticks. An entry updated 1.5 s ago stays
                    // highlighted, while one updated 2.5 s ago is removed and the row is painted
                    // NormalColor.
                    if ((now - updateRowList[index].UpdateTime) >= updateRefreshTime * TimeSpan.TicksPerMillisecond)
                    {
                        updateRowList.RemoveAt(index);
                    }
                    else
                    {
                        update = true;
                        break;
                    }
                }
            }

            // 如果更新，标记一下，颜色可以自己设置
            if (update)
            {
                e.Appearance.ForeColor = UpdateColor;
            }
            else
            {
                e.Appearance.ForeColor = NormalColor;
            }
        }
    }
}
