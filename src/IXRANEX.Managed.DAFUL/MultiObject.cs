/*
 * An abstract entity that pairs a container of base/action targets with a list of connection
 * templates and enumerates generated objects, one per template for each target. The container and
 * connections are held through Child wrappers bound to this object. The Connections property drops
 * entries with no connection whenever it is read or written. The enumerator gives each generated
 * object a unique name for the current target, and on Dispose writes the recorded original names
 * back to the connection objects. Foreach disposes it, which is what undoes the renaming.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>
	/// ・・・のようなものを多数作り出す機能を保持するクラス
	/// </summary>
	[Serializable]
	public abstract class MultiObject : SubEntity
	{
        private Child<MultiObjectContainer, ObjectBase.None> container;
        private List<Child<MultiObjectConnection, ObjectBase.None>> lstConnections;

        public MultiObject()
            :this(String.Empty)
		{
		}

		public MultiObject( string strName )
			: base( strName )
		{
            // Both fields are initialised here; the parameterless constructor chains to this one
            // with an empty name.
            container = new Child<MultiObjectContainer, ObjectBase.None>(this);
            lstConnections = new List<Child<MultiObjectConnection, ObjectBase.None>>();
		}

		// ■ビルダー
		[XmlElement( "Container", typeof( AbstractXmlSerializer<MultiObjectContainer> ) )]
        public MultiObjectContainer MultiObjectContainer
        {
            set { this.container.Object = value; }
            get { return this.container.Object; }
        }

		// ■コネクタ（リンク）
        [XmlArray("Connections")]
        [XmlArrayItem( "Connection", typeof(AbstractXmlSerializer<MultiObjectConnection>))]
        public MultiObjectConnection[] Connections
        {
            set
            {
                // メモリリーク防止
                foreach (Child<MultiObjectConnection, ObjectBase.None> child in this.lstConnections)
                {
                    child.Object = null;
                }
                this.lstConnections.Clear();
                foreach (MultiObjectConnection connection in value)
                {
                    // Connection が null のデータは取り込まない
                    if (connection.Connection != null)
                    {
			            this.lstConnections.Add( new Child<MultiObjectConnection, ObjectBase.None>( this, connection ) );
                    }
                }
            }
            get 
            {
                // Connection が null のものは取り除く
                List<Child<MultiObjectConnection, ObjectBase.None>> buf = new List<Child<MultiObjectConnection, ObjectBase.None>>();
                // Reading also changes the list: wrappers with no object or no Connection are
                // removed first, so the returned array holds only usable connections, in list
                // order.
                foreach (Child<MultiObjectConnection, ObjectBase.None> child in this.lstConnections)
                {
                    if (child.Object == null)
                    {
                        buf.Add(child);
                    }
                    else if (child.Object.Connection == null)
                    {
                        buf.Add(child);
                    }
                }
                foreach (Child<MultiObjectConnection, ObjectBase.None> child in buf)
                {
                    lstConnections.Remove(child);
                }

                MultiObjectConnection[] array = new MultiObjectConnection[ this.lstConnections.Count ];
			    for( int i = 0; i < this.lstConnections.Count; i++ )
			    {
				    array[ i ] = this.lstConnections[ i ].Object;
			    }
			    return array;
            }
        }

		// オブジェクトエニュメレーター（MultiObject 設定が変更となっても動作に影響がでないよう）
		public IEnumerable<ObjectBase> Enumerable
		{
			// Returns a new enumerable each time. It reads the container and connections when an
			// enumerator is created, not when this property is read.
			get { return new MultiObjectEnumerable(this); }
		}

		public void AddConnection( MultiObjectConnection connection )
		{
			// Adds without the null-Connection filter used by the setter; such entries are dropped
			// the next time Connections is read.
			this.lstConnections.Add( new Child<MultiObjectConnection, ObjectBase.None>( this, connection ) );
		}

		public bool RemoveConnection( MultiObjectConnection connection )
		{
			foreach( Child<MultiObjectConnection, ObjectBase.None> item in this.lstConnections )
			{
				// Removes the first wrapper holding this exact instance, compared by reference,
				// and returns at once, so the list is not changed while the loop continues.
				if( item.Object == connection )
				{
					this.lstConnections.Remove( item );
					return true;
				}
			}
			return false;
		}

		#region イテレータ
		class MultiObjectEnumerable : IEnumerable<ObjectBase>
		{
			public MultiObjectEnumerable( MultiObject ob )
			{
				this.Object = ob;
			}
			private MultiObject Object { set; get; }

			IEnumerator<ObjectBase> IEnumerable<ObjectBase>.GetEnumerator()
			{
				return new MultiObjectEnumerator( this.Object );
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return new MultiObjectEnumerator( this.Object );
			}
		}

		class MultiObjectEnumerator : IEnumerator<ObjectBase>
		{
			public MultiObjectEnumerator( MultiObject ob )
			{
				// Connections is taken through the pruning getter, so this snapshot excludes
				// entries without a connection.
				this.Container = ob.MultiObjectContainer;
                this.Connections = ob.Connections;
                // Index -1 means before the first MoveNext; -2 marks that enumeration has ended.
                this.CurrentConnectionIndex = -1;
                this.CurrentObjectIndex = -1;
                this.CurrentTargetEnumerator = this.Container.Collection.GetEnumerator();

                // パラメーターサーベイ用のユニークな命名処理
                this.OriginalNames = new string[this.Connections.Length];
                int i = 0;
                foreach( MultiObjectConnection con in this.Connections )
                {
                    if (con.Connection != null)
                    {
                        INamed iname = con.Connection;
                        this.OriginalNames[i++] = iname.Name;
                    }
                }
			}

			private MultiObjectContainer Container{ set; get; }
			private MultiObjectConnection[] Connections { set; get; }
			private int CurrentConnectionIndex { set; get; }
			private int CurrentObjectIndex { set; get; }
			private IEnumerator<MultiObjectTarget> CurrentTargetEnumerator { set; get; }

			public ObjectBase Current
			{
				get
				{
					// Current is null before the first MoveNext, after Dispose, when the target
					// lacks a base or action object, or when the connection returns nothing.
					if( -1 == this.CurrentConnectionIndex || null == this.CurrentTargetEnumerator )
						return null;

					MultiObjectTarget t = this.CurrentTargetEnumerator.Current;
					if( null == t.BaseObject || null == t.ActionObject )
						return null;

                    if (this.Connections.Length == 0)
                        return null;

                    ObjectBase child = this.Connections[this.CurrentConnectionIndex].GetConnection(t.BaseObject, t.ActionObject);
					if( null == child )
						return null;

                    // パラメーターサーベイ用のユニークな命名処理
                    INamed childname = child;

                    // The name is built from the recorded original name, the 1-based target number
                    // in two digits, the generated object's type name, and the first path segment
                    // of the base and action full names. For example, original "Spring", second
                    // target, base "/BodyA/M1" and action "/BodyB/M2" give
                    // "Spring_02/<type>_BodyA_BodyB".
                    string baseName = ((INamed)t.BaseObject).FullName.TrimStart(new char[] { '/' });
                    string[] baseNameSplits = baseName.Split(new char[]{'/'});
                    string actionName = ((INamed)t.ActionObject).FullName.TrimStart(new char[] { '/' });
                    string[] actionNameSplits = actionName.Split(new char[] { '/' });
		            childname.Name = string.Format("{0}_{1:d2}/{2}_{3}_{4}", this.OriginalNames[ this.CurrentConnectionIndex ], 
                        this.CurrentObjectIndex+1, child.GetType().Name, baseNameSplits[0], actionNameSplits[0]);

                    return child;
				}
			}

			public void Dispose()
			{
                // パラメーターサーベイ用のユニークな命名処理
                int i = 0;
                // Writes the recorded names back to each connection object in the order they were
                // recorded, then releases the target enumerator.
                foreach (MultiObjectConnection con in this.Connections)
                {
                    INamed iname = con.Connection;
                    iname.Name = this.OriginalNames[i++];
                }

				if( null != this.CurrentTargetEnumerator )
				{
					this.CurrentTargetEnumerator.Dispose();
					this.CurrentTargetEnumerator = null;
				}
				this.CurrentConnectionIndex = -1;
				this.CurrentObjectIndex = -1;
			}

			object System.Collections.IEnumerator.Current
			{
				get { return this.Current; }
			}

            /// <summary>
            /// Steps through the connections for the current target, and after the last connection
            /// moves on to the next target. For example, with 2 connections and 2 targets the calls
            /// return true four times (target 1 with connections 0 and 1, then target 2 likewise)
            /// and false on the fifth.
            /// </summary>
            public bool MoveNext()
            {
                if (-2 == this.CurrentConnectionIndex)
                {
                    // 終端要素を既にサーベイした（MoveNext の結果がfalse）状態での呼び出し
                    return false;
                }

                // 2015.04.22 項番266 対応
                if (this.CurrentConnectionIndex >= this.Connections.Length - 1)
                {
                    // 最後の接続オブジェクトまで進んだ場合は、次の対象に移る

                    if (false == this.CurrentTargetEnumerator.MoveNext())
                    {
                        // リセットしておくべき
                        foreach (MultiObjectConnection con in this.Connections)
                        {
                            // When the targets run out, each connection that has a connection
                            // object is reset and the index is set to -2, so any further call
                            // returns false at once.
                            if (con.Connection != null)
                                con.Reset();
                        }
                        this.CurrentConnectionIndex = -2;

                        return false;
                    }
                    this.CurrentConnectionIndex = 0;
                    ++this.CurrentObjectIndex;
                }
                else
                {
                    ++this.CurrentConnectionIndex;

                    // 最初の呼び出しの場合
                    if (this.CurrentConnectionIndex == 0)
                    {
                        // 対象を最初の要素に進め、オブジェクトのインデックスを進める
                        ++this.CurrentObjectIndex;
                        // On the first call the index goes from -1 to 0, and the result depends on
                        // whether the target enumerator has a first element.
                        return this.CurrentTargetEnumerator.MoveNext();
                    }
                }

                return true;
            }

			public void Reset()
			{
				// Returns to the initial state and rewinds the target enumerator; names changed by
				// Current are not restored here.
				this.CurrentConnectionIndex = -1;
				this.CurrentObjectIndex = -1;
				this.CurrentTargetEnumerator.Reset();
			}
            // 接続オブジェクトの元の名称（命名処理の復元用）
            string[] OriginalNames;
		}
		#endregion

	}
}
