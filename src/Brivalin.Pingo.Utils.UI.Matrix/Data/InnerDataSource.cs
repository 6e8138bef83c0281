/*
 * Exposes matrix rows to data binding as a list whose columns are virtual properties built from
 * the matrix fields. Rows are InnerRecord objects held in list. The int indexer hands out the row
 * index itself, so VirtualProperty gets that index back as the component, reads a cell through
 * GetRowValue and writes one through SetRowValue, which raises ItemChanged. After a field change
 * the descriptors are rebuilt and PropertyDescriptorAdded is raised, so bound views can pick up
 * the new column.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Brivalin.Pingo.Utils.UI.Matrix.Object;

namespace Brivalin.Pingo.Utils.UI.Matrix.Data
{
	public class InnerDataSource : IBindingList, IList, ITypedList
	{
		/// <summary>
		/// Source of the column definitions; the descriptors are rebuilt from its Fields list.
		/// </summary>
		private MatrixObject matrixObject;
		/// <summary>
		/// Cached descriptors returned by GetItemProperties. CreatePropertiesCollection replaces
		/// them wholesale, with one VirtualProperty per field.
		/// </summary>
		private PropertyDescriptorCollection propCollection;
		/// <summary>
		/// Rows in display order; a row's position here is the row identity used by GetRowValue and
		/// SetRowValue.
		/// </summary>
		private List<InnerRecord> list;
		private Dictionary<string, InnerRecord> dic;
		/// <summary>
		/// Backing delegate for the explicit ListChanged event; it stays null until a handler
		/// subscribes.
		/// </summary>
		ListChangedEventHandler listChangedHandler;

		internal List<InnerRecord> Data
		{
			get
			{
				return list;
			}
		}

		public InnerDataSource(MatrixObject m)
		{
			matrixObject = m;

			// The descriptors are built before the row list exists, so they reflect the fields
			// present at construction.
			CreatePropertiesCollection();

			list = new List<InnerRecord>();
			dic = new Dictionary<string, InnerRecord>();
		}

		public void InsertField(int index, MatrixField mf)
		{
			// Index is set to the current field count. The descriptors are rebuilt from
			// matrixObject.Fields, so the new column appears only if mf is already in that
			// collection; the event reports the caller's index.
			mf.Index = matrixObject.Fields.Count;
			CreatePropertiesCollection();
			RaiseListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorAdded,index,-1));
		}

		public object GetRowValue(string field, object row)
		{
			// row is the boxed int handed out by the int indexer; rows at or past Count read as
			// null instead of throwing.
			if ((int)row >= Count) return null;
			return list[(int)row][field];
		}

		public void SetRowValue(string field, object row, object obj, PropertyDescriptor propertyDesc)
		{
			if ((int)row >= Count) return;

			list[(int)row][field] = obj;
			// Raising ItemChanged with the row index and this column's descriptor lets a bound
			// view refresh that cell after the write.
			RaiseListChanged( new ListChangedEventArgs(ListChangedType.ItemChanged, (int)row, propertyDesc));
		}

		/// <summary>
		/// Appends and returns the new row index, for example 3 for a list that held 3 rows; no
		/// ListChanged is raised.
		/// </summary>
		public int Add(InnerRecord record)
		{
			list.Add(record);
			return list.Count - 1;
		}
		/// <summary>
		/// Puts the record at the top, so every existing row index shifts up by one: the record
		/// that was at 0 is now at 1.
		/// </summary>
		public int Insert(InnerRecord record)
		{
			list.Insert(0, record);
			return 0;
		}

		public int IndexOf(InnerRecord record)
		{
			return list.IndexOf(record);
		}

		private string GetKey(InnerRecord record)
		{
			string _key = "";

			List<MatrixField> keys = matrixObject.Keys();
			foreach (MatrixField field in keys)
			{
				_key += "." + record[field.Name];
			}

			return _key;
		}

		/// <summary>
		/// Bounds-checked lookup that returns null for negative or out-of-range indexes instead of
		/// throwing.
		/// </summary>
		public InnerRecord ObjectByIndex(int index)  
		{
			if ((index<list.Count) && (index>=0))
			{
				return list[index];
			}
			return null; 
		}

		#region ITypedList Members

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return propCollection;
		}

		private void CreatePropertiesCollection()
		{
			VirtualProperty[] propArray = new VirtualProperty[matrixObject.Fields.Count];
			for(int i=0; i < propArray.Length; i++)
			{
				// Every column is writable (last argument false), and each is named and typed from
				// the field at the same position.
				propArray[i] = new VirtualProperty(this, matrixObject.Fields[i].Name, ValueTypeToSystemType(matrixObject.Fields[i].Type),false);
			}
			propCollection = new PropertyDescriptorCollection(propArray);
		}

		/// <summary>
		/// Maps a column value type to the CLR type the grid works with: Integer to int, Double and
		/// ClearSign to double, DateTime to DateTime, and anything else to string.
		/// </summary>
		public static Type ValueTypeToSystemType(MatrixValueType vt)
		{
			Type type = null;

			switch (vt)
			{
				case MatrixValueType.Integer:
					type = typeof(int);
					break;
				case MatrixValueType.Double:
					type = typeof(double);
					break;
				case MatrixValueType.DateTime:
					type = typeof(DateTime);
					break;
				case MatrixValueType.ClearSign:
					type = typeof(double);
					break;
				default:
					type = typeof(string);
					break;
			}
			return type;
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IBindingList Members

		public void AddIndex(PropertyDescriptor property)
		{
			throw new NotImplementedException();
		}

		public object AddNew()
		{
			throw new NotImplementedException();
		}

		public bool AllowEdit
		{
			get { return false; }
		}

		public bool AllowNew
		{
			get { return false; }
		}

		public bool AllowRemove
		{
			get { return false; }
		}

		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			throw new NotImplementedException();
		}

		public int Find(PropertyDescriptor property, object key)
		{
			throw new NotImplementedException();
		}

		public bool IsSorted
		{
			get { return false; }
		}

		/// <summary>
		///    Fires the event indicating that the contents of the list
		///    have changed.
		/// </summary>
		public event ListChangedEventHandler ListChanged
		{
			add
			{
				listChangedHandler += value;
			}
			remove
			{
				listChangedHandler -= value;
			}
		}

		/// <summary>
		///    Fires the event indicating that the contents 
		///    of the list has changed.
		/// </summary>
		protected virtual void RaiseListChanged(ListChangedEventArgs args)
		{
			// Skipped when nobody has subscribed, so changes made before binding raise nothing.
			if (listChangedHandler != null)
				listChangedHandler(this, args);
		}

		public void RemoveIndex(PropertyDescriptor property)
		{
			throw new NotImplementedException();
		}

		public void RemoveSort()
		{
			throw new NotImplementedException();
		}

		public ListSortDirection SortDirection
		{
			get { throw new NotImplementedException(); }
		}

		public PropertyDescriptor SortProperty
		{
			get { throw new NotImplementedException(); }
		}

		public bool SupportsChangeNotification
		{
			get { return true; }
		}

		public bool SupportsSearching
		{
			get { return false; }
		}

		public bool SupportsSorting
		{
			get { return false; }
		}

		#endregion

		#region IList Members

		public int Add(object value)
		{
			throw new NotImplementedException();
		}

		public void Clear()
		{
			// Empties the rows and the keyed lookup without raising ListChanged.
			list.Clear();
			dic.Clear();
		}

		public bool Contains(object value)
		{
			throw new NotImplementedException();
		}

		public int IndexOf(object value)
		{
			throw new NotImplementedException();
		}

		public void Insert(int index, object value)
		{
			throw new NotImplementedException();
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Remove(object value)
		{
			throw new NotImplementedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotImplementedException();
		}

		public object this[int index]
		{
			get
			{
				// Returns the index itself, not the record; VirtualProperty passes this boxed int
				// back as the component, and GetRowValue casts it to find the row.
				return index;
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		#endregion

		#region ICollection Members

		public void CopyTo(Array array, int index)
		{
			throw new NotImplementedException();
		}

		public int Count
		{
			// Number of rows; it is also the bound checked by GetRowValue and SetRowValue.
			get { return list.Count; }
		}

		public bool IsSynchronized
		{
			get { return true; }
		}

		public object SyncRoot
		{
			get { return list; }
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			// Enumerates the InnerRecord objects, not the indexes the int indexer returns.
			return list.GetEnumerator();
		}

		#endregion
	}
}
