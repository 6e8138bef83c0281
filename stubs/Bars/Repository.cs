// Stand-in for DevExpress.XtraEditors.Repository (RepositoryItem, RepositoryItemComboBox) and the combo's
// item collection: plain holders that tell their editor when their items change.
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Items can only be added in this stub; the DevExpress collection also has Remove, Insert,
    /// AddRange and Clear.
    /// </summary>
    public class ComboBoxItemCollection : IEnumerable<object>
    {
        private readonly List<object> items = new List<object>();

        public event EventHandler Changed;

        public int Count
        {
            get { return items.Count; }
        }

        public object this[int index]
        {
            get { return items[index]; }
        }

        public int Add(object item)
        {
            items.Add(item);
            OnChanged();
            return items.Count - 1;
        }

        private void OnChanged()
        {
            EventHandler h = Changed;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
        public event EventHandler Changed;

        protected void OnChanged()
        {
            EventHandler h = Changed;
            if (h != null)
                h(this, EventArgs.Empty);
        }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        private TextEditStyles textEditStyle;

        public RepositoryItemComboBox()
        {
            Items = new ComboBoxItemCollection();
            Items.Changed += delegate { OnChanged(); };
        }

        public ComboBoxItemCollection Items { get; private set; }

        public TextEditStyles TextEditStyle
        {
            get { return textEditStyle; }
            set { textEditStyle = value; OnChanged(); }
        }
    }
}
