/*
 * Named coordinate frame whose placement lives in an owned TransformBase held by an Update Child
 * slot, so changes to the transform reach LinkRequestUpdate. Moving or re-layering the frame
 * raises a Transform update and calls ReDraw. ReDraw creates a canvas from the Document3D on first
 * use and clears it on later calls. It then draws the triad icon unless the frame is on the hidden
 * layer. The canvas is not serialized and is disposed when the frame is destroyed. The frame also
 * answers relation queries by broadcasting GetRelationInfoEventArgs, and it adds itself to
 * reference lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using IXRANEX.Managed.Render;

namespace IXRANEX.Managed
{
	/// <summary>Named coordinate frame, drawn as a triad icon; base of the markers.</summary>
	[Serializable]
	public class DesignFrame : SubEntity, IDesignFrame, IDraw, ITransformable, IVisible, IReferencable, IEntityRelation, IEnable, INavigatorItem
	{
		/// <summary>
		/// Owning slot of the Update kind: the transform belongs to the frame and the frame hears
		/// of its updates.
		/// </summary>
		private Child<TransformBase, LinkContainer.Update> m_transf;
		/// <summary>
		/// Created lazily in ReDraw, disposed in LinkRequestDestroy, and absent after
		/// deserialization until the next redraw.
		/// </summary>
		[NonSerialized]
		private Canvas m_canvas;

		public DesignFrame()
			: base()
		{
			m_transf = new Child<TransformBase, LinkContainer.Update>(this, new TransformMatrix());
		}

		public DesignFrame(string strName)
			: base(strName)
		{
			m_transf = new Child<TransformBase, LinkContainer.Update>(this, new TransformMatrix());
		}

		public override void Initialize(Unit.ConvertFactor factor)
		{
			base.Initialize(factor);
			// Ensures a transform exists even when an assignment left the slot empty.
			if (m_transf.Object == null)
			{
				m_transf.Object = new TransformMatrix();
			}
		}

		// Gives the new entity the name of the entity it replaces
		public virtual void SetOldNameWithNewEntity(ObjectBase obNew, ObjectBase obOld)
		{
			((SubEntity)obNew).Name = ((SubEntity)obOld).Name;
		}

		#region Placement

		[XmlElement(typeof(AbstractXmlSerializer<TransformBase>))]
		public TransformBase Transformation
		{
			get { return m_transf.Object; }
			set
			{
				// Assigning the slot detaches the previous transform before the frame is marked
				// modified, notified and redrawn.
				m_transf.Object = value;
				SetModified();
				raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Transform));
				ReDraw();
			}
		}

		[XmlIgnore]
		public TMatrix TransformationMatrix
		{
			// Reads through Transformation, so this requires a non-null transform.
			get { return Transformation.TransformationMatrix; }
		}

		/// <summary>Position (live: writing it moves the frame).</summary>
		[XmlIgnore]
		public VectorBase Position
		{
			get { return Transformation.Position; }
		}

		/// <summary>Orientation (live: writing it turns the frame).</summary>
		[XmlIgnore]
		public OMatrix Orientation
		{
			get { return Transformation.Orientation; }
		}

		/// <summary>Moves the frame by matT (global = matT * current).</summary>
		public void Transform(TMatrix matT)
		{
			// matT is multiplied on the left of the current matrix, then dependants get a
			// Transform update and the icon is redrawn.
			Transformation.TransformationMatrix = matT * Transformation.TransformationMatrix;
			raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Transform));
			ReDraw();
		}

		void ITransformable.CanBeTransformed(QueryTransform query)
		{
			// a frame can always be moved
		}

		void ITransformable.Transform(TMatrix matT)
		{
			this.Transform(matT);
		}

		#endregion

		#region Visible / Draw

		[XmlIgnore]
		public virtual Layer Layer
		{
			get { return IVisibleImpl.GetLayer(this); }
			set
			{
				// Changing the layer redraws at once, so moving to the hidden layer erases the
				// icon.
				IVisibleImpl.SetLayer(this, value);
				ReDraw();
			}
		}

		bool IVisible.FaceVisible
		{
			get { return false; }
		}

		/// <summary>Type name of the icon the renderer draws for this frame.</summary>
		protected virtual string FrameIconName
		{
			// Subclasses override this to have the renderer draw a different icon.
			get { return "IXRANEX.Managed.DesignFrame"; }
		}

		public virtual void Draw(Canvas canvas)
		{
			IconInfo iinfo = new IconInfo();
			iinfo.Type = this.FrameIconName;
			iinfo.Transforms = new TMatrix[] { this.TransformationMatrix };
			// The key is written as upper-case hex; a key of 255 gives "0xFF".
			iinfo.Key = "0x" + this.Key.ToUInt64().ToString("X");
			canvas.DrawIcon(iinfo);
		}

		/// <summary>Redraws the icon on the document's canvas (erased while on the hidden layer).</summary>
		public void ReDraw()
		{
			// Drawing failures are written to the trace and not rethrown, so callers such as
			// property setters are never interrupted by rendering.
			try
			{
				Document3D doc = this.Document as Document3D;
				// Outside a Document3D, or without a transform, nothing is drawn and no canvas is
				// created.
				if (doc == null || this.Transformation == null)
				{
					return;
				}
				if (m_canvas == null)
				{
					m_canvas = doc.CreateCanvas();
				}
				else
				{
					// Clearing before drawing keeps only one icon per frame on the canvas.
					m_canvas.Clear();
				}
				Layer layer = this.Layer;
				// A frame with no layer is drawn. On the hidden layer the cleared canvas stays
				// empty.
				if (layer == null || layer != doc.LayerManager.HiddenLayer)
				{
					this.Draw(m_canvas);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
		}

		#endregion

		#region Links

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			// A Redraw request is handled here alone and is not passed to the base class.
			if (arg != null && arg.Reason == NotifyReason.Redraw)
			{
				ReDraw();
				return;
			}
			// Transform changes, AfterSet, and any update coming from the owned transform redraw
			// first, then go on to the base class.
			if (arg != null && (arg.Reason == NotifyReason.Transform || arg.Reason == NotifyReason.AfterSet || objNotifier == this.Transformation))
			{
				ReDraw();
			}
			base.LinkRequestUpdate(objNotifier, arg);
		}

		public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			// The base teardown runs first, then the canvas is disposed and dropped so a later
			// ReDraw would create a new one.
			base.LinkRequestDestroy(objNotifier, arg);
			if (m_canvas != null)
			{
				m_canvas.Dispose();
				m_canvas = null;
			}
		}

		protected override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			// A frame deserialized without a transform slot gets a fresh slot holding a new
			// TransformMatrix.
			if (m_transf == null)
			{
				m_transf = new Child<TransformBase, LinkContainer.Update>(this, new TransformMatrix());
			}
		}

		#endregion

		#region IEntityRelation

		IEnumerable<ObjectBase> IEntityRelation.GetChildList()
		{
			List<ObjectBase> lst = new List<ObjectBase>();
			GetRelationInfoEventArgs arg = new GetRelationInfoEventArgs();
			// Dependants fill the args during the broadcast. Sub-entities come first, then
			// relations, each kept once in first-seen order.
			this.raise_OnUpdate(this, arg);
			foreach (ObjectBase ob in arg.SubEntityList)
			{
				if (!lst.Contains(ob))
				{
					lst.Add(ob);
				}
			}
			foreach (ObjectBase ob in arg.RelationList)
			{
				if (!lst.Contains(ob))
				{
					lst.Add(ob);
				}
			}
			return lst;
		}

		#endregion

		#region IReferencable

		void IReferencable.Instantiate(Reference reference, Canvas canvas)
		{
			IReferencableImpl.Instantiate(this, reference, canvas);
		}

		void IReferencable.MakeReference(LinkedList<Reference> lstRef)
		{
			this.MakeReferenceImpl(lstRef);
		}

		bool IReferencable.Referencable
		{
			get { return true; }
		}

		bool IReferencable.Visible
		{
			get { return true; }
		}

		protected virtual void MakeReferenceImpl(LinkedList<Reference> lstRef)
		{
			// One ReferenceDesignFrame for this frame is appended to the end of the list.
			lstRef.AddLast(new ReferenceDesignFrame(this));
		}

		#endregion
	}
}
