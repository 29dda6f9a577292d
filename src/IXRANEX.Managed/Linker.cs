/*
 * Holds a T target and round-trips it through XML as a hex "key" attribute plus the target's full
 * name as text. ReadXml only records the key and name, and the lookup runs the first time Object
 * is read. Assigning Object drops any lookup still pending.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// XML form of a reference: writes the target's key and full name, finds the target again when read.
	/// </summary>
	[Serializable]
	public class Linker<T> : IXmlSerializable
	{
		protected T m_obj;
		// target as read from XML, resolved when Object is first read
		[NonSerialized]
		private string m_strReadName;
		[NonSerialized]
		private ulong m_nReadKey;

		public Linker()
		{
		}

		public Linker(T obj)
		{
			m_obj = obj;
		}

		public virtual T Object
		{
			get
			{
				ResolveRead();
				return m_obj;
			}
			set
			{
				m_strReadName = null;
				m_nReadKey = 0;
				m_obj = value;
			}
		}

		public static implicit operator T(Linker<T> linker)
		{
			return (linker == null) ? default(T) : linker.Object;
		}

		public static implicit operator Linker<T>(T obj)
		{
			return new Linker<T>(obj);
		}

		/// <summary>Finds the object read from XML: by key when its name still matches, else the newest live object of that full name.</summary>
		private void ResolveRead()
		{
			if (m_strReadName == null && m_nReadKey == 0)
			{
				return;
			}
			string strName = m_strReadName;
			ulong nKey = m_nReadKey;
			// The pending state is cleared before searching, so a failed lookup is not retried and
			// m_obj stays default(T).
			m_strReadName = null;
			m_nReadKey = 0;

			object found = null;
			if (nKey != 0)
			{
				ObjectBase ob = ObjectBase.GetObjectByKey(new UIntPtr(nKey));
				// A key hit counts only when the object is a T and, if a name was read, its full
				// name still matches; otherwise the name search below runs.
				if (ob is T && (string.IsNullOrEmpty(strName) || strName == ob.FullName))
				{
					found = ob;
				}
			}
			if (found == null && !string.IsNullOrEmpty(strName))
			{
				// Each match overwrites found, so the last match in enumeration order wins; an
				// object whose check throws is traced and skipped.
				foreach (ObjectBase ob in ObjectBase.GetLiveObjects())
				{
					try
					{
						if (ob is T && !ob.IsDestroyed && strName == ob.FullName)
						{
							found = ob;
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex.ToString());
					}
				}
			}
			if (found != null)
			{
				Object = (T)found;
			}
		}

		#region IXmlSerializable
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			reader.MoveToContent();
			string strKey = reader.GetAttribute("key");
			ulong nKey = 0;
			// Only keys with a "0x" prefix are parsed: "0x1A" gives 26, while "1A" or bad hex
			// leaves 0.
			if (strKey != null && strKey.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			{
				ulong.TryParse(strKey.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nKey);
			}
			string strName = null;
			if (reader.IsEmptyElement)
			{
				reader.Read();
			}
			else
			{
				strName = reader.ReadElementContentAsString();
			}
			m_obj = default(T);
			m_nReadKey = nKey;
			m_strReadName = string.IsNullOrEmpty(strName) ? null : strName;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Reading Object resolves a pending lookup first; a null target writes an empty
			// element, which reads back with nothing pending.
			T obj = Object;
			ObjectBase ob = obj as ObjectBase;
			if (ob != null)
			{
				writer.WriteAttributeString("key", "0x" + ob.Key.ToUInt64().ToString("X"));
			}
			INamed named = obj as INamed;
			if (named != null)
			{
				writer.WriteString(named.FullName);
			}
		}
		#endregion
	}
}
