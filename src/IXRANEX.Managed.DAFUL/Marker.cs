/*
 * A design frame attached to a parent connectable through a link, which reacts to update and
 * destroy notifications from that parent and from its owner, and writes its own and its parent's
 * description into model-navigator XML. Update notifications are dispatched by reason: parent
 * connect-state changes destroy the containing object, geometry changes redraw, and naming and
 * navigator requests refresh the document entry. Destroy notifications go to the owner, the base
 * class or local handling depending on the sender, the destroy type and the owner's type, so
 * deletion spreads through owners. Navigator XML is built in two stages: the outer method wraps
 * the result and reports errors, and the core fills in attributes and the parent entry.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using IXRANEX.Managed;
using IXRANEX.Managed.Render;
using IXRANEX.Managed.Utility;
using IXRANEX.Managed.DAFUL.Properties;

namespace IXRANEX.Managed.DAFUL
{
	[Serializable]
	public class Marker : DesignFrame, IXRANEX.Managed.IArgument, IArgument, IXRANEX.Managed.IMarker
	{
		/// <summary>
		/// Link to the parent connectable, created with this marker as its holder; both the
		/// user-facing and the serialization properties read and write through it.
		/// </summary>
		private Link<IConnectable, ObjectBase.None, ObjectBase.Update, ObjectBase.None> lnkParentConnectable;

		public Marker()
			:base()
		{
			// Both constructors must create the link, since ParentConnectable dereferences it
			// without a null check.
			this.lnkParentConnectable = new Link<IConnectable, ObjectBase.None, ObjectBase.Update, ObjectBase.None>( this );
		}

		public Marker( string strName )
			:base( strName )
		{
			this.lnkParentConnectable = new Link<IConnectable, ObjectBase.None, ObjectBase.Update, ObjectBase.None>( this );
		}

		// 初期化を行う処理
		public override void Initialize( Unit.ConvertFactor factor )
		{
			base.Initialize( factor );
		}

		// 新しいエンティティに旧エンティティの名称を設定する
		public sealed override void SetOldNameWithNewEntity( ObjectBase obNew, ObjectBase obOld )
		{
			((SubEntity)obNew).Name = ((SubEntity)obOld).Name;
		}

		// 連結情報（ユーザー向け）
		[XmlIgnore]
		public IConnectable ParentConnectable
		{
			set { this.lnkParentConnectable.Object = value; }
			get { return this.lnkParentConnectable.Object; }
		}

		// 連結情報（出力用）
		[XmlElement( "ParentConnectable", typeof( Linker<IConnectable> ) )]
		public Linker<IConnectable> _ParentConnectable
		{
			// The serialization setter copies only the wrapped object into the existing link, so
			// this marker keeps its own link instance instead of adopting the deserialized one.
			set { this.lnkParentConnectable.Object= value.Object; }
			get { return this.lnkParentConnectable; }
		}

		// リンクからのアップデート通知
		public override void LinkRequestUpdate( object objNotifier, LinkEventArgs arg )
		{
			// ParentConnectableが親、自分がOwnerの時に、親が先に消滅した場合は、Ownerのみの消滅で処理を行うようにする
			DestroyEventArgs DestrArg = arg as DestroyEventArgs;
			// This check runs before the reason dispatch, so such an event goes to the base
			// handler whatever its reason.
			if( ( this.ParentConnectable != objNotifier ) && ( DestrArg != null ) && ( (int)DestroyType.WithoutOwner == (int)DestrArg.Type ) )
			{
				// 親を削除して、親ごと消される場合には消滅しない
				// 親を消してしまうと不整合が発生するので、親を消す前にMarkerの所有者を消しておくべき
				base.LinkRequestUpdate( objNotifier, arg );
				return;
			}
			
			// パーツ サイズ変更 対応
            if( arg.Reason == NotifyReason.ConnectState )
            {
				// Only connect-state changes from the parent act; from any other notifier this
				// branch neither handles the event nor forwards it.
				if( this.ParentConnectable == objNotifier )
				{
					try
					{
                        IXRANEX.Managed.LinkEventArgs OriArgs = arg;
                        if (arg != null && arg.InnerEventArgument != null)
                        {
                            // Unwraps nested arguments to the innermost one. For example, a
                            // ConnectState argument wrapping a DestroyEventArgs yields the destroy
                            // argument, and that decides between the two removal paths below.
                            while (OriArgs.InnerEventArgument != null)
                            {
                                OriArgs = OriArgs.InnerEventArgument;
                            }
                        }
                        DestroyEventArgs destroyArgs = OriArgs as DestroyEventArgs;
                        // The container is asked to destroy through the link path with the
                        // original, still-wrapped argument, so the destroy type travels on;
                        // otherwise it is destroyed directly. Any exception here is swallowed.
                        if (destroyArgs != null)
                        {
                            ((ObjectBase)this.Container).LinkRequestDestroy(null, arg);
                        }
                        else
                        {
						    ((ObjectBase)this.Container).DestroyObject();
                        }
					}
					catch (System.Exception)
					{
					}
				}
            }
            else if (arg.Reason == NotifyReason.RenameName && objNotifier is ICompPt)
            {
                //バーチャルメンバが自身で改名した場合
                string buf = (this as INavigatorItem).GetModelNavigateorRenameRemoveInfo();
                (this.Document as Document3D).ChildRename(this, buf);
            }
            else if (arg.Reason == NotifyReason.Geometry)
            {
                // Redraws first, then lets the base pass the geometry change on.
                this.ReDraw();
                base.LinkRequestUpdate(objNotifier, arg);
            }
            else if (arg.Reason == NotifyReason.ProvideNavigatorInformation)
            {
                string buf = (this as INavigatorItem).GetModelNavigatorInformation();
                (this.Document as Document3D).ChildRename(this, buf);
            }
			else if( arg.Reason == NotifyReason.GetRelationInfo )
			{
				// Only the parent's query adds this marker's container, and only if that container
				// is an IConnector; failures are ignored.
				if (objNotifier == this.ParentConnectable)
				{
					try
					{
						IConnector connector = this.Container as IConnector;
						if (connector != null)
						{
							GetRelationInfoEventArgs gris_args = arg as GetRelationInfoEventArgs;
							gris_args.AddRelationList((ObjectBase)connector);
						}
					}
					catch (System.Exception)
					{
					}
				}
			}
            else
            {
                // Any reason not matched above goes to the base handler.
                base.LinkRequestUpdate(objNotifier, arg);
            }
		}

		// リンクよりの削除通知
		public override void LinkRequestDestroy( object objNotifier, LinkEventArgs arg )
		{
			// パーツの移動・回転 時の DestroyEventArgs をこの Marker を持つ BodyProperty もしくは Player のみの Delete として処理を行う
			// NotifyReason.ConnectState である場合は、内部イベント引数を最も内側まで辿って確認する
			LinkEventArgs OriArg = arg;
			// Unwraps only ConnectState arguments; otherwise OriArg stays equal to arg, including
			// when arg is null.
			if( arg != null )
			{
				if( ( arg.Reason == NotifyReason.ConnectState ) && ( arg.InnerEventArgument != null ) )
				{
					while( OriArg.InnerEventArgument != null )
						OriArg = OriArg.InnerEventArgument;
				}
			}
			DestroyEventArgs OriDtEvArg = OriArg as DestroyEventArgs;
			DestroyEventArgs DtEvArg = arg as DestroyEventArgs;
			// First branch: a direct destroy argument while an owner exists.
			if( DtEvArg != null && base.Owner != null )
			{
				// When the owner itself notifies, the request is sent back to the owner with this
				// marker as notifier, so the owner drives the deletion.
				if( this.Owner == objNotifier )
				{
					// 自身、もしくはParentConnectableが消滅する等の理由で、Ownerが削除される
					// 親に削除させて、消滅イベントを拡散させ、不整合等の不都合ができないようにする
					base.Owner.LinkRequestDestroy( this, arg );
					return;
				}
				// WithOwner、Onlyの場合に、Bodyの所有する場合には、Deleteをさせない
				// Ownerから削除命令が来る場合も、しない。
				if( ( (int)DestroyType.WithOwner == (int)DtEvArg.Type ) || ( (int)DestroyType.WithoutOwner == (int)DtEvArg.Type ) )
				{
					// For WithOwner and WithoutOwner under a BodyProperty or SwitchableBody owner,
					// a CenterMarker hands deletion to the owner and any other marker deletes only
					// itself. Under other owners a CenterMarker deletes only itself and other
					// markers hand off to the owner. Other destroy types fall through to the
					// checks below.
					if( typeof( BodyProperty ).IsInstanceOfType( this.Owner ) || typeof( SwitchableBody ).IsInstanceOfType( this.Owner ) )
					{
						// BodyPropertyが所有する場合には、Owner は削除しない
						if ( this is CenterMarker )
						{
							// CenterMarkerの場合には、Owner に削除を行わせる
							this.Owner.LinkRequestDestroy( this, arg );
							return;
						}
						base.LinkRequestDestroy( objNotifier, arg );
						return;
					}
					else
					{
						// CenterMarkerは BodyPropertyでも、SwitchableBodyでもない場合の対応
						if ( this is CenterMarker )
						{
							base.LinkRequestDestroy( objNotifier, arg );
							return;
						}
					}
					// それ以外の場合は、Ownerに削除を行わせる
					this.Owner.LinkRequestDestroy( this, arg );
					return;
				}
			}
			// Second branch: an innermost WithOwner destroy or any ConnectState argument, sent by
			// exactly a DirectionLink or PointLink. Subclasses do not match, because the types are
			// compared with Equals.
			if( ( ( OriDtEvArg != null && (int)DestroyType.WithOwner == (int)OriDtEvArg.Type ) || ( arg != null && (int)NotifyReason.ConnectState == (int)arg.Reason ) ) &&
				( objNotifier != null ) )
			{
				if( ( typeof( DirectionLink ).Equals( objNotifier.GetType() ) || typeof( PointLink ).Equals( objNotifier.GetType() ) ) )
				{
					// パーツの移動・回転時に Link から DestroyType.WithOwner での DestroyEventArgs が送られてくる
					if( !typeof( BodyProperty ).IsInstanceOfType( this.Owner ) )
					{
						// Forwards to the owner unless there is none or the event just came from
						// it, which stops the request bouncing back to its sender; otherwise
						// deletes locally.
						if( this.Owner != null && arg.PreviousEventNotifier != this.Owner )
						{
							// Ownerがある場合には、Ownerに処理させる
							base.Owner.LinkRequestDestroy( objNotifier, arg );
							return;
						}
						else
						{
							// もし、Ownerがない場合には、自身で処理を実施
							base.LinkRequestDestroy( objNotifier, arg );
							return;
						}
					}
				}
			}
			// Ownerから通知された場合
			if( objNotifier == this.Owner )
			{
				// ConnectState の引数で包んで削除を行う
				base.LinkRequestDestroy( objNotifier, new LinkEventArgs( NotifyReason.ConnectState, arg, objNotifier ) );
				return;
			}else{
				// それ以外は自身で削除を行う
				base.LinkRequestDestroy( objNotifier, arg );
				return;
			}
		}

        protected override bool GetModelNavigatorInformationImpl( XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild )
        {
            try
            {
                // マーカー情報を子要素として追加する
                XmlElement caEle = xmlDom.CreateElement("EntityInfo");
                // The marker's entry is built in a fresh EntityInfo element and appended to xmlEle
                // only if the core succeeds, so a failure leaves xmlEle unchanged.
                if (!this.GetModelNavigatorInformationImplCore(xmlDom, caEle, bHasChild))
                {
                    return false;
                }
                xmlEle.AppendChild(caEle);
                return true;
            }
			catch (System.Exception ex)
			{
				// Exceptions are shown to the user in an error dialog and reported as failure
				// instead of being thrown.
				System.Windows.Forms.MessageBox.Show( ex.Message, Resource.GetText("ID_CAPTION_ERROR"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
				return false;
			}
        }

        protected bool GetModelNavigatorInformationImplCore( XmlDocument xmlDom, XmlElement xmlMarkerEle, bool bHasChild )
        {
            // Base information fills xmlMarkerEle first; the type check below reads the type
            // attribute it wrote.
            if (base.GetModelNavigatorInformationImpl(xmlDom, xmlMarkerEle, bHasChild) != true)
            {
                return false;
            }
            XmlElement caEle = null;
            INamed namParent = this.ParentConnectable as INamed;   //接続パーツの親名称を取得する
            // A CenterMarker entry gets not_delete set to 0x0 unless the base already supplied
            // that attribute.
            if (typeof(CenterMarker).ToString().Equals(xmlMarkerEle.Attributes["type"].Value) == true)
            {
                if (xmlMarkerEle.Attributes["not_delete"] == null)
                {
                    xmlMarkerEle.SetAttribute("not_delete", "0x0");
                }
            }
            // A parent entry is added only when children are requested and the parent implements
            // INamed.
            if (bHasChild && (namParent != null))
            {
                caEle = xmlDom.CreateElement("EntityInfo");
                IGeometricalComponent icParentGeometry = namParent as IGeometricalComponent;
                if (icParentGeometry != null)
                {
                    // ジオメトリ
                    if (icParentGeometry.GetGeometryNavigatorInformation(xmlDom, caEle))
                    {
                        // A geometric parent without a display_key gets one from its object key,
                        // written as 0x plus uppercase hex; for example, key 255 becomes "0xFF".
                        if ("" == caEle.GetAttribute("display_key"))
                        {
                            nuint nukKey = ((ObjectBase)namParent).Key;
                            //16進数で保存のため
                            String key = "0x" + ((UIntPtr)nukKey).ToUInt64().ToString("X");
                            if (key == null || key.Equals(""))
                            {
                                return false;
                            }
                            caEle.SetAttribute("display_key", key);
                        }
                    }
                }
                else
                {
                    // SubEntity
                    INavigatorItem inaParent = namParent as INavigatorItem;
                    // Non-geometric parents fill the entry through their navigator base
                    // information, without recursing.
                    inaParent.GetModelNavigatorInformationBase(xmlDom, caEle, false);
                    // A Ground parent's own entry is flagged not_delete 0x0 when the marker entry
                    // carries no not_delete attribute.
                    if (typeof(Ground).ToString().Equals(caEle.Attributes["type"].Value) == true)
                    {
                        if (xmlMarkerEle.Attributes["not_delete"] == null)
                        {
                            caEle.SetAttribute("not_delete", "0x0");
                        }
                    }
                }
                xmlMarkerEle.AppendChild(caEle);
            }
            return true;
        }


		#region IMarker メンバ
		public string ReferenceType
		{
			get
			{
				return Resources.SIG_Marker;
			}
		}
		#endregion

        #region ILinkContainer下位メンバー実装
        //LinkからIDに変換するとき使用
        protected override string FrameIconName
        {
            get { return "IXRANEX.Managed.DAFUL.Marker"; }
        }
        String IXRANEX.Managed.IMarker.FullName
        {
            get { return base.FullName; }
        }
        String IXRANEX.Managed.IMarker.ParentConnectableName
        {
            get
            {
                // Returns an empty string when there is no parent or the parent is not INamed.
                INamed iname = this.ParentConnectable as INamed;
                if (iname != null)
                {
                    return iname.Name;
                }
                return String.Empty;
            }
        }
        nuint IXRANEX.Managed.IMarker.ParentKey
        {
            get
            {
                // Resolves the key to a body. With no parent it is zero. For a contactable rigid
                // it is the key of its Connectable. Otherwise it is the parent's ConnectableBody
                // key, or zero if there is no such body.
                if (this.ParentConnectable == null)
                {
                    return UIntPtr.Zero;
                }
                if (this.ParentConnectable is IContactableRigid)
                {
                    IContactableRigid contactable = this.ParentConnectable as IContactableRigid;
                    return (contactable.Connectable as ObjectBase).Key;      //ボディ
                }
                else if (this.ParentConnectable is IConnectable)
                {
                    IConnectable icParent = this.ParentConnectable;
                    if (icParent.ConnectableBody == null)
                    {
                        return UIntPtr.Zero;
                    }
                    return icParent.ConnectableBody.Key;
                }
                return ((ObjectBase)this.ParentConnectable).Key;   //バーチャルメンバー・バーチャルポイント
            }
        }
        #endregion
    }
}
