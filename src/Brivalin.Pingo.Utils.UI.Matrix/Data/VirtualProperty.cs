/*
 * Describes one column of an InnerDataSource for data binding; its name, type and read-only flag
 * are fixed at construction. Reads and writes go to the owning list by column name, with the
 * component being the row index that the list hands out.
 */
using System;
using System.ComponentModel;

namespace Brivalin.Pingo.Utils.UI.Matrix.Data
{
	public class VirtualProperty: PropertyDescriptor
	{
		private string propertyName;
		private Type propertyType;
		private bool isReadOnly;
		private InnerDataSource virtualList;

		public VirtualProperty(InnerDataSource vl, string propName, Type t, bool isROnly)
			: base(propName,null)
		{
			virtualList = vl;
			propertyName = propName;
			propertyType = t;
			isReadOnly = isROnly;
		}

		// Implement abstract methods
		public override bool CanResetValue(object component)	{return false;}
		public override Type ComponentType	{get { return typeof(InnerDataSource); }}
		public override object GetValue(object component)
		{
			return virtualList.GetRowValue(propertyName, component);
		}

		public override bool IsReadOnly	{get { return isReadOnly;}}
		public override string Name	{get	{return propertyName;}}
		public override Type PropertyType {get	{return propertyType;}}
		public override void ResetValue(object component){}
		/// <summary>
		/// Goes through SetRowValue, which also raises ItemChanged for the row so bound views
		/// refresh.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			virtualList.SetRowValue(propertyName, component, value, this);
		}
		public override bool ShouldSerializeValue(object component)	{return true;}

	}
}
