/*
 * Holds one row as a map from field name to value, with a settable Key string kept alongside.
 */
using System.Text;
using System.Collections.Generic;

namespace Brivalin.Pingo.Utils.UI.Matrix.Data
{
	public class InnerRecord
	{
		Dictionary<string, object> data;
		string key;

		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		public InnerRecord()
		{
			data = new Dictionary<string, object>();
		}

	
		/// <summary>
		/// 根据key获取对象
		/// </summary>
		public object this[string key]
		{
			get
			{
				try
				{
					// A missing name reads as null; a null name makes the dictionary throw, and
					// the catch turns that into null too.
					if (data.ContainsKey(key))
					{
						return data[key];
					}
					else
					{
						return null;
					}
				}
				catch
				{
					return null;
				}
			}
			set
			{
				try
				{
					// Remove followed by Add overwrites an existing value. Failures such as a null
					// name are swallowed, so the write is silently dropped.
					if (data.ContainsKey(key))
					{
						data.Remove(key);

					}
					data.Add(key, value);
				}
				catch
				{

				}
			}
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			//获取哈希值的迭代器

			foreach (string i in data.Keys)
			{
				result.Append(i).Append("=").Append(data[i]).Append("\n");

			}

			return result.ToString();
		}
	}
}
