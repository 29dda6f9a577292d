/*
 * Stores extra simulation-configuration data by string name, each value wrapped in a Child linked
 * to this LinkContainer. The public dictionary members wrap values on the way in and unwrap them
 * through Child.Object on the way out. SimulationConfigurationExtraValueCollection,
 * SimulationConfigurationExtraValueEnumerator and SimulationConfigurationExtraCollectionEnumerator
 * are thin adapters that do the same unwrapping over the inner dictionary's live values and
 * enumerator. In XML, each entry becomes one ExtraConfig element with a name attribute around an
 * AbstractXmlSerializer element. ReadXml reads that shape back and WriteXml produces it. Entry
 * pairs cannot be added, removed, searched for or copied through the ICollection of pairs.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using IXRANEX.Managed.Utility;

namespace IXRANEX.Managed.Simulation
{
    /// <summary>
    /// シミュレーション条件で使われる追加データを管理するコレクション
    /// クラスです。
    /// </summary>
    [Serializable()]
    public class ConfigurationExtraCollection : LinkContainer,
        IDictionary<string, SimulationConfigurationExtraBase>,
        IXmlSerializable
    {
        /// <summary>
        /// Keyed by extra-data name; every value is a Child whose owner is this collection, created
        /// in Add, in the indexer setter or in ReadXml.
        /// </summary>
        private Dictionary<string, Child<SimulationConfigurationExtraBase,
            LinkContainer.Update>> m_dicSimConfigExtra;

        /// <summary>
        /// extraコレクションクラスの新しいインスタンスを初期化します。
        /// </summary>
        public ConfigurationExtraCollection()
        {
            m_dicSimConfigExtra = new Dictionary<string,
                Child<SimulationConfigurationExtraBase,
                LinkContainer.Update>>();
        }

        #region IXmlSerializable メンバ

        /// <summary>
        /// null です。
        /// </summary>
        /// <returns></returns>
        public virtual System.Xml.Schema.XmlSchema GetSchema( )
        {
            return null;
        }

        /// <summary>
        /// XML ストリームからオブジェクトを生成します。
        /// </summary>
        /// <param name="reader">シリアル化されたオブジェクトが格納された ValueReader が渡されます。</param>
        public virtual void ReadXml( System.Xml.XmlReader reader )
        {
            // Working on a subtree reader keeps the parsing inside this collection's own element,
            // however the nested content is shaped.
            XmlReader subTree = reader.ReadSubtree();
            try
            {
                //各追加データに対するExtraConfigプロパティについて
                if (subTree.ReadToDescendant("ExtraConfig"))
                {
                    // The loop continues while the reader sits on an element with a name
                    // attribute; at the closing tag of the collection GetAttribute returns null
                    // and the loop ends.
                    while (subTree.GetAttribute("name") != null)
                    {
                        string name = subTree.GetAttribute("name");
                        XmlReader subTree2 = null;
                        try
                        {
                            subTree2 = subTree.ReadSubtree();
                            // Moves to the AbstractXmlSerializer wrapper element, which is where
                            // XmlSerializer expects to start deserializing.
                            subTree2.ReadToDescendant("AbstractXmlSerializerOfSimulationConfigurationExtraBase");
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AbstractXmlSerializer<SimulationConfigurationExtraBase>));
                            AbstractXmlSerializer<SimulationConfigurationExtraBase> xmlExtra =
                                (AbstractXmlSerializer<SimulationConfigurationExtraBase>)xmlSerializer.Deserialize(subTree2);

                            // Dictionary.Add throws ArgumentException if two ExtraConfig elements
                            // have the same name, and the outer catch then logs and rethrows it.
                            m_dicSimConfigExtra.Add(name,
                                new Child<SimulationConfigurationExtraBase,LinkContainer.Update>(this,xmlExtra.Data ));
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            subTree2.Close();
                        }
                        // Closing subTree2 leaves subTree on the end tag of this ExtraConfig;
                        // ReadEndElement consumes that tag and moves on to the next sibling, which
                        // the loop condition then tests.
                        subTree.ReadEndElement();
                    }
                }
            }
            catch (Exception e)
            {
                Utility.Log.Trace(e.Message);
                System.Diagnostics.Trace.WriteLine(e.StackTrace);
                // Reading errors are logged and then propagated, so a damaged entry stops the
                // whole read instead of being skipped.
                throw;
            }
            finally
            {
                subTree.Close();
            }
            // After the subtree reader closes, Skip moves the outer reader past this collection's
            // element, so the caller continues with the next sibling.
            reader.Skip();
        }

        /// <summary>
        /// オブジェクトを出力します。
        /// </summary>
        /// <param name="writer">シリアル化された書式を含む ValueWriter。</param>
        public virtual void WriteXml( System.Xml.XmlWriter writer )
        {
            // Writes one ExtraConfig element per entry in dictionary enumeration order, which is
            // the shape ReadXml expects.
            foreach( KeyValuePair<string,Child<IXRANEX.Managed.Simulation.SimulationConfigurationExtraBase, LinkContainer.Update> > kvp in m_dicSimConfigExtra )
            {
                writer.WriteStartElement("ExtraConfig");
                writer.WriteAttributeString("name", kvp.Key);
                // kvp.Value is a Child, so this depends on Child converting implicitly to the
                // wrapped object; the indexer getter depends on the same conversion.
                AbstractXmlSerializer<SimulationConfigurationExtraBase> xmlExtra =
                    new AbstractXmlSerializer<SimulationConfigurationExtraBase>(kvp.Value);
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(xmlExtra.GetType());
                serializer.Serialize(writer, xmlExtra);
                writer.WriteEndElement();
            }
        }

        #endregion

        #region IDictionary<string,SimulationConfigurationExtraBase> メンバ

        public virtual SimulationConfigurationExtraBase this[ string strKey ]
        {
            get
            {
                // A missing key throws KeyNotFoundException from the inner dictionary.
                return m_dicSimConfigExtra[strKey];
            }
            set
            {
                // A new Child wrapper is made on every set, and it replaces any existing entry
                // under the same key.
                m_dicSimConfigExtra[strKey] = new Child<SimulationConfigurationExtraBase,LinkContainer.Update>(this, value);
            }
        }

        public virtual ICollection<string> Keys
        {
            get
            {
                // This is the inner dictionary's live key view, so later additions and removals
                // show up in it.
                return m_dicSimConfigExtra.Keys;
            }
        }

        #endregion

        #region ICollection<SimulationConfigurationExtraBase> メンバ

        public virtual int Count
        {
            get
            {
                return m_dicSimConfigExtra.Count;
            }
        }

        public virtual void Clear()
        {
            m_dicSimConfigExtra.Clear();
        }

        public virtual void Add( string key, SimulationConfigurationExtraBase value )
        {
            // Throws ArgumentException when the key already exists; use the indexer to overwrite.
            m_dicSimConfigExtra.Add( key, new Child<SimulationConfigurationExtraBase,LinkContainer.Update>(this, value) );
        }

        public virtual bool ContainsKey( string key )
        {
            return m_dicSimConfigExtra.ContainsKey( key );
        }

        public virtual bool Remove( string key )
        {
            // Returns false, and changes nothing, when the key is absent.
            return m_dicSimConfigExtra.Remove( key );
        }

        public virtual bool TryGetValue( string key, out SimulationConfigurationExtraBase value )
        {
            Child<SimulationConfigurationExtraBase, LinkContainer.Update> child = null;
            bool b = m_dicSimConfigExtra.TryGetValue(key,out child);
            if (b)
            {
                // Callers receive the unwrapped object and never the Child wrapper.
                value = child.Object;
            }
            else
            {
                value = null;
            }
            return b;
        }

        public virtual ICollection<SimulationConfigurationExtraBase> Values
        {
            get
            {
                // A new adapter is made on each access, but it wraps the live value collection, so
                // it reflects later changes.
                return new SimulationConfigurationExtraValueCollection(m_dicSimConfigExtra.Values);
            }
        }

        #endregion

        #region ICollection<KeyValuePair<string,SimulationConfigurationExtraBase>> メンバ

        void ICollection<KeyValuePair<string, SimulationConfigurationExtraBase>>.Add( KeyValuePair<string, SimulationConfigurationExtraBase> item )
        {
            // Only the key-and-value members are supported for changes; the pair-based ICollection
            // operations all throw.
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<string, SimulationConfigurationExtraBase>>.Contains( KeyValuePair<string, SimulationConfigurationExtraBase> item )
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<string, SimulationConfigurationExtraBase>>.CopyTo( KeyValuePair<string, SimulationConfigurationExtraBase>[] array, int arrayIndex )
        {
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<string, SimulationConfigurationExtraBase>>.IsReadOnly
        {
            // Reports the collection as writable because Add(key, value), the indexer, Remove(key)
            // and Clear all change it.
            get { return false; }
        }

        bool ICollection<KeyValuePair<string, SimulationConfigurationExtraBase>>.Remove( KeyValuePair<string, SimulationConfigurationExtraBase> item )
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,SimulationConfigurationExtraBase>> メンバ

        public virtual IEnumerator<KeyValuePair<string, SimulationConfigurationExtraBase>> GetEnumerator()
        {
            // The returned enumerator builds an unwrapped pair from the inner dictionary
            // enumerator each time Current is read.
            return new SimulationConfigurationExtraCollectionEnumerator(m_dicSimConfigExtra.GetEnumerator());
        }

        #endregion

        #region IEnumerable メンバ

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

    }

    /// <summary>
    /// simulation configuration extra collection value enumerator
    /// </summary>
    internal class SimulationConfigurationExtraValueEnumerator :
        IEnumerator<SimulationConfigurationExtraBase>
    {
        /// <summary>
        /// Enumerator over the Child wrappers; Current returns each wrapper's Object.
        /// </summary>
        private IEnumerator<Child<SimulationConfigurationExtraBase, LinkContainer.Update>> m_itf;
        
        /// <summary>
        /// simulation configuratino extra value enumerator.
        /// </summary>
        /// <param name="itf"></param>
        public SimulationConfigurationExtraValueEnumerator(IEnumerator<Child<SimulationConfigurationExtraBase, LinkContainer.Update>> itf)
        {
            m_itf = itf;
            // The field is assigned before the null test, so a null argument throws
            // ArgumentNullException as soon as the object is built.
            if (m_itf == null)
            {
                throw new System.ArgumentNullException();
            }
        }

        #region IEnumerator<SimulationConfigurationExtraBase> メンバ

        public virtual SimulationConfigurationExtraBase Current
        {
            get 
            {
                // Reading Current before the first MoveNext, or after the end, behaves as the
                // wrapped enumerator does.
                return m_itf.Current.Object;
            }
        }

        #endregion

        #region IDisposable メンバ

        void System.IDisposable.Dispose()
        {
            m_itf.Dispose();
        }

        #endregion

        #region IEnumerator メンバ

        object System.Collections.IEnumerator.Current
        {
            get 
            { 
                return Current;
            }
        }

        public virtual bool MoveNext()
        {
            return m_itf.MoveNext();
        }

        public virtual void Reset()
        {
            m_itf.Reset();
        }

        #endregion

    }

    /// <summary>
    /// simulation configuration extra value collection
    /// </summary>
    internal class SimulationConfigurationExtraValueCollection :
        ICollection<SimulationConfigurationExtraBase>
    {
        private ICollection<Child<SimulationConfigurationExtraBase, LinkContainer.Update>> m_coll;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="coll"></param>
        public SimulationConfigurationExtraValueCollection(
            ICollection<Child<SimulationConfigurationExtraBase, LinkContainer.Update>> coll )
        {
            m_coll = coll;
            if( m_coll == null )
            {
                throw new ArgumentNullException();
            }
        }

        #region ICollection<SimulationConfigurationExtraBase> member

        public virtual int Count
        {
            get { return m_coll.Count; }
        }

        public virtual bool IsReadOnly
        {
            get { return true; }
        }

        public virtual void Add( SimulationConfigurationExtraBase item )
        {
            throw new NotSupportedException();
        }

        public virtual void Clear()
        {
            m_coll.Clear();
        }

        public virtual bool Contains( SimulationConfigurationExtraBase item )
        {
            // A linear scan that compares each unwrapped object with ==.
            foreach( Child<SimulationConfigurationExtraBase,LinkContainer.Update> child in m_coll )
            {
                if( item == child.Object )
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void CopyTo( SimulationConfigurationExtraBase[] array, int arrayIndex )
        {
            // Fills the array in sequence from arrayIndex: three entries with arrayIndex 2 fill
            // slots 2, 3 and 4, so the array needs a length of at least 5 or an
            // IndexOutOfRangeException is thrown.
            int n = arrayIndex;
            foreach( Child<SimulationConfigurationExtraBase,LinkContainer.Update> child in m_coll )
            {
                array[ n++ ] = child.Object;
            }
        }

        public virtual bool Remove( SimulationConfigurationExtraBase item )
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable<SimulationConfigurationExtraBase> メンバ

        public virtual IEnumerator<SimulationConfigurationExtraBase> GetEnumerator()
        {
            return new SimulationConfigurationExtraValueEnumerator(m_coll.GetEnumerator());
        }

        #endregion

        #region IEnumerable メンバ

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

    }

    /// <summary>
    /// Enumerator of SimulationConfigurationExtra extend System.Collections.Generic.Ienumerator
    /// </summary>
    internal class SimulationConfigurationExtraCollectionEnumerator :
        IEnumerator<KeyValuePair<string, SimulationConfigurationExtraBase>>
    {
        /// <summary>
        /// Enumerator of the inner dictionary, advanced and reset directly by this adapter.
        /// </summary>
        private IEnumerator<KeyValuePair<string, Child<SimulationConfigurationExtraBase, LinkContainer.Update>>> m_enum;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="e">enumerator of the extra data dictionary</param>
        public SimulationConfigurationExtraCollectionEnumerator(
            IEnumerator<KeyValuePair<string, Child<SimulationConfigurationExtraBase,
            LinkContainer.Update>>> e )
        {
            m_enum = e;
            if( m_enum == null )
            {
                throw new ArgumentNullException();
            }
        }

        #region IEnumerator<KeyValuePair<string,SimulationConfigurationExtraBase>> member

        public virtual KeyValuePair<string, SimulationConfigurationExtraBase> Current
        {
            get
            {
                KeyValuePair<string, Child<SimulationConfigurationExtraBase,
                    LinkContainer.Update>> kv = m_enum.Current;
                // A new pair is built on every read of Current, using the key and the wrapper's
                // Object at the inner enumerator's position.
                return new KeyValuePair<string, SimulationConfigurationExtraBase>( kv.Key, m_enum.Current.Value.Object );
            }
        }

        #endregion

        #region IDisposable member

        void System.IDisposable.Dispose()
        {
            m_enum.Dispose();
        }

        #endregion

        #region IEnumerator member

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public virtual bool MoveNext()
        {
            return m_enum.MoveNext();
        }

        public virtual void Reset()
        {
            m_enum.Reset();
        }

        #endregion

    }

}
