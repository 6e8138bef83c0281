/*
 * Holds the definition of a matrix view: fields, methods, filters, menu items, search conditions,
 * grid bands, display flags and value maps, mostly set through XML serialization. Derived data is
 * built on demand. Rehash indexes fields by name and records which fields depend on each one, Keys
 * caches the key fields, Option is created from a class name, and the first GetValueFromFieldMaps
 * call builds a display-value table. Rehash has to run after Fields is loaded or replaced, or name
 * lookups go stale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brivalin.Frame.Language;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using System.Xml.Serialization;
using Ats.Foundation.Utils.Logger;
using Ats.Message;
using System.Data;
using Ats.Pingo.Common;

namespace Brivalin.Pingo.Utils.UI.Matrix.Object
{
    public class MatrixObject : LanguageObject, ICloneable
    {
        //初始化所有字段对应的按钮菜单内容
        private List<FieldMapObject> fieldMaps;

        public List<FieldMapObject> FieldMaps
        {
            get { return fieldMaps; }
            set { fieldMaps = value; }
        }

        //根据fieldName，主键对应的内容获取需要显示的结果
        private Dictionary<string, Hashtable> fieldMapsDic = null;
        /// <summary>
        /// The first call builds one Hashtable per field map, from inner ID to a language object,
        /// and caches them all, so later edits to FieldMaps are not seen. A missing field name or
        /// key leaves refValue empty and returns false.
        /// </summary>
        public bool GetValueFromFieldMaps(string fieldName, string key, ref string refValue)
        {
            refValue = "";
            //初始化FieldMaps的对应的字典数据
            if (fieldMapsDic == null)
            {
                Dictionary<string, Hashtable> maps = new Dictionary<string, Hashtable>();
                //根据FieldMaps初始化整个字典数据结构                    
                foreach (FieldMapObject fieldMap in FieldMaps)
                {
                    // A later map with the same name replaces an earlier one.
                    if (maps.ContainsKey(fieldMap.Name))
                    {
                        maps.Remove(fieldMap.Name);
                    }

                    Hashtable dataSubDic = new Hashtable();

                    //如果是ADB类型，系统从ADB中获取Choices选项
                    if (fieldMap.Type == FieldMapType.ADBChoices)
                    {
                        // Each component of the query result becomes one entry; fields other than
                        // ITEMDISPLAYNAME and INTERNALVALUE are ignored.
                        ATSFeedMessage choicesLib = ADBChoicesServer.Select(fieldMap.Value);
                        while (choicesLib.NextComponent() != null)
                        {
                            IField f = null;
                            LanguageObjectNew obj = new LanguageObjectNew();
                            while ((f = choicesLib.Next()) != null)
                            {
                                switch (f.GetFieldName())
                                {
                                    case "ITEMDISPLAYNAME":
                                        obj.ViewName = obj.ViewNameCN = f.GetFieldValue();
                                        break;
                                    case "INTERNALVALUE":
                                        obj.InnerID = f.GetFieldValue();
                                        break;
                                }
                            }
                            // A repeated internal value makes Add throw; the exception leaves the
                            // method and the cache stays unset.
                            dataSubDic.Add(obj.InnerID, obj);
                        }
                    }
                    else
                    {
                        // Value holds entries split by ';', each "id,name,nameCN";
                        // "1,Open,OpenCN;2,Closed,ClosedCN" gives keys "1" and "2". Entries with
                        // fewer than three parts are skipped and parts after the third ignored.
                        string tValue = fieldMap.Value;

                        string[] tSplits = tValue.Split(';');

                        foreach (string item in tSplits)
                        {
                            string[] tWords = item.Split(',');
                            if (tWords.Length < 3)
                            {
                                continue;
                            }

                            LanguageObjectNew lan = new LanguageObjectNew();
                            lan.InnerID = tWords[0];
                            lan.ViewName = tWords[1];
                            lan.ViewNameCN = tWords[2];

                            dataSubDic.Add(lan.InnerID, lan);
                        }
                    }

                    maps.Add(fieldMap.Name, dataSubDic);
                }
                // Assigned only after every map is built, so a throw while building leaves it null
                // and the next call starts over.
                fieldMapsDic = maps;
            }

            if (fieldMapsDic.ContainsKey(fieldName))
            {
                try
                {
                    Hashtable dDic = fieldMapsDic[fieldName];
                    // A missing key gives null here, and reading DisplayName then throws into the
                    // catch, which returns false.
                    LanguageObjectNew mefo = dDic[key] as LanguageObjectNew;
                    refValue = mefo.DisplayName;
                    return true;
                }
                catch
                {

                }
            }


            return false;
        }

        //用于存放栏位合并Band对象
        private List<MatrixGridBand> gridBounds;
        public List<MatrixGridBand> GridBounds
        {
            get { return gridBounds; }
            set { gridBounds = value; }
        }

        //设置矩阵显示的类型
        private GridViewType viewType = GridViewType.GridView;

        [XmlAttribute]
        public GridViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }

        private string name = "";
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// These flags are XML attributes; BarVisible, ImmediateRefresh and ShowCondition default
        /// to true and ConditionVisible to false when the attribute is absent.
        /// </summary>
        private bool barVisible = true;
        [XmlAttribute]
        public bool BarVisible
        {
            get
            {
                return barVisible;
            }
            set
            {
                barVisible = value;
            }
        }


        private bool conditionVisible = false;
        [XmlAttribute]
        public bool ConditionVisible
        {
            get
            {
                return conditionVisible;
            }
            set
            {
                conditionVisible = value;
            }
        }


        private bool immediateRefresh = true;
        [XmlAttribute]
        public bool ImmediateRefresh
        {
            get
            {
                return immediateRefresh;
            }
            set
            {
                immediateRefresh = value;
            }
        }

        private bool showCondition = true;
        [XmlAttribute]
        public bool ShowCondition
        {
            get
            {
                return showCondition;
            }
            set
            {
                showCondition = value;
            }
        }

        private List<MatrixMenuItem> menuItems;
        public List<MatrixMenuItem> MenuItems
        {
            get { return menuItems; }
            set { menuItems = value; }
        }

        private MatrixPopup popup;
        public MatrixPopup Popup
        {
            get { return popup; }
            set
            {
                popup = value;
            }
        }

        MatrixClass customOption;
        public MatrixClass CustomOption
        {
            get { return customOption; }
            set
            {
                customOption = value;
            }
        }

        CustomOption option = null;
        [XmlIgnore]
        public CustomOption Option
        {
            get
            {
                // Created once from CustomOption's class name and cached; on failure or a type
                // that is not a CustomOption it stays null, the error is logged, and the next read
                // retries.
                if (option == null)
                {
                    if (customOption != null)
                    {
                        try
                        {
                            option = InvokeUtil.CreateInstance(customOption.ClassName) as CustomOption;
                        }
                        catch (Exception ex)
                        {
                            LoggerManager.Instance().GetRootLogger().Error(ex, ex);
                        }
                    }
                }
                return option;
            }
        }

        private MatrixMethod refreshMethod = null;
        public MatrixMethod RefreshMethod
        {
            get { return refreshMethod; }
            set { refreshMethod = value; }
        }

        private List<MatrixField> fields;
        public List<MatrixField> Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        private List<MatrixMethod> methods;
        public List<MatrixMethod> Methods
        {
            get { return methods; }
            set
            {
                methods = value;
            }
        }

        private List<MatrixFilter> filters;
        public List<MatrixFilter> Filters
        {
            get { return filters; }
            set { filters = value; }
        }

        List<MatrixSearchCondition> searchConditions;
        public List<MatrixSearchCondition> SearchConditions
        {
            get { return searchConditions; }
            set
            {
                searchConditions = value;
            }
        }
        public MatrixObject()
        {
            // Every collection and index starts empty so lookups work before any load; FieldMaps,
            // Popup, CustomOption and RefreshMethod stay null.
            fields = new List<MatrixField>();
            methods = new List<MatrixMethod>();
            indexDic = new Dictionary<string, MatrixField>();
            linkedFields = new Dictionary<string, List<MatrixField>>();
            filters = new List<MatrixFilter>();
            menuItems = new List<MatrixMenuItem>();
            searchConditions = new List<MatrixSearchCondition>();
            gridBounds = new List<MatrixGridBand>();
        }

        private List<MatrixField> keys = null;
        public List<MatrixField> Keys()
        {
            return Keys(false);
        }
        /// <summary>
        /// With flag true the key list is rebuilt from the current fields; otherwise the list
        /// cached by the first call is returned even if Fields changed since.
        /// </summary>
        public List<MatrixField> Keys(bool flag)
        {
            if (flag)
            {
                keys = CreateKeys();
            }
            else
            {
                if (keys == null)
                {
                    keys = CreateKeys();
                }
            }
            return keys;
        }
        private List<MatrixField> CreateKeys()
        {
            List<MatrixField> keys = new List<MatrixField>();
            foreach (MatrixField field in fields)
            {
                if (field.IsKey)
                {
                    keys.Add(field);
                }
            }
            return keys;
        }
        /// <summary>
        /// Filled only by Rehash and InsertField; before either runs, IndexOfField gives -1 and
        /// FieldByName null for every name.
        /// </summary>
        private Dictionary<string, MatrixField> indexDic;
        public int IndexOfField(string field)
        {
            if (indexDic.ContainsKey(field))
            {
                // Returns the field's own Index property, not its position in Fields.
                return indexDic[field].Index;
            }
            else
                return -1;
        }

        public MatrixField FieldByName(string field)
        {
            if (indexDic.ContainsKey(field))
            {
                return indexDic[field];
            }
            else
                return null;
        }

        public MatrixGridBand BandByName(string name)
        {
            if (GridBounds != null)
            {
                foreach (MatrixGridBand band in GridBounds)
                {
                    if (band.Name == name)
                    {
                        return band;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each field name to the fields whose Operation arguments include that name, i.e. the
        /// fields affected when it changes.
        /// </summary>
        Dictionary<string, List<MatrixField>> linkedFields;
        /// <summary>
        /// Two passes are needed: every name must be in linkedFields before dependencies are
        /// recorded, or a field naming a later field would be missed. Two fields with the same name
        /// make Add throw partway through.
        /// </summary>
        public void Rehash()
        {
            indexDic.Clear();
            linkedFields.Clear();
            foreach (MatrixField oField in fields)
            {
                indexDic.Add(oField.Name, oField);
                linkedFields.Add(oField.Name, new List<MatrixField>());
            }
            foreach (MatrixField field in fields)
            {
                InitAffectFields(field);
            }
        }

        private void InitAffectFields(MatrixField field)
        {
            // Fields without an Operation depend on nothing, and argument names matching no field
            // are ignored. If field C has arguments A and B, C joins the lists of A and B, so
            // AffectFields("A") returns [C].
            if (field.Operation == null)
                return;
            foreach (string name in field.Operation.ArgsList)
            {
                if (linkedFields.ContainsKey(name))
                {
                    List<MatrixField> aField = linkedFields[name];
                    aField.Add(field);
                }
            }
        }

        /// <summary>
        /// 在某个位置插入栏位
        /// </summary>
        /// <param name="index"></param>
        /// <param name="mf"></param>
        /// <returns></returns>
        public bool InsertField(int index,MatrixField mf)
        {
            if (indexDic.ContainsKey(mf.Name))
            {
                // A name already indexed is rejected and nothing changes.
                return false;
            }
            else
            {
                indexDic.Add(mf.Name, mf);
                linkedFields.Add(mf.Name, new List<MatrixField>());
                // Only links the new field to fields it names; existing fields that name it in
                // their arguments are not linked until Rehash runs.
                InitAffectFields(mf);
                // On an empty list the index is ignored and the field appended; otherwise Insert
                // throws for an index outside 0..Count, after the indexes were already updated.
                if(fields.Count<=0)
                {
                    fields.Add(mf);
                }
                else
                {
                    fields.Insert(index, mf);
                }
                return true;
            }
        }

        public List<MatrixField> AffectFields(string field)
        {
            if (linkedFields.ContainsKey(field))
            {
                // Returns the stored list itself, so a caller's changes alter the recorded
                // dependencies; unknown names get a new empty list.
                return linkedFields[field];
            }
            else
                return new List<MatrixField>();
        }


        public object Clone()
        {
            // The copy gets new lists holding the same field, method, filter, menu, search
            // condition and band objects, and shares FieldMaps, Popup, CustomOption and
            // RefreshMethod.
            MatrixObject mo = new MatrixObject();

            mo.Name = Name;
            mo.ViewName = ViewName;
            mo.ViewNameCN = ViewNameCN;

            mo.RefreshMethod = RefreshMethod;
            mo.Popup = Popup;
            mo.CustomOption = CustomOption;
            mo.FieldMaps = FieldMaps;
            mo.BarVisible = BarVisible;
            mo.ConditionVisible = ConditionVisible;
            mo.ImmediateRefresh = ImmediateRefresh;
            mo.ShowCondition = ShowCondition;
            mo.ViewType = ViewType;

            foreach (MatrixField mf in Fields)
            {
                mo.Fields.Add(mf);
            }

            foreach (MatrixMethod mm in Methods)
            {
                mo.Methods.Add(mm);
            }

            foreach (MatrixFilter mm in Filters)
            {
                mo.Filters.Add(mm);
            }

            foreach (MatrixMenuItem mm in MenuItems)
            {
                mo.MenuItems.Add(mm);
            }

            foreach (MatrixSearchCondition msc in SearchConditions)
            {
                mo.SearchConditions.Add(msc);
            }

            foreach (MatrixGridBand mgb in GridBounds)
            {
                mo.GridBounds.Add(mgb);
            }


            // Builds the copy's own name index and dependencies; its key list and field-map table
            // are built on first use.
            mo.Rehash();

            return mo;
        }
    }
}
