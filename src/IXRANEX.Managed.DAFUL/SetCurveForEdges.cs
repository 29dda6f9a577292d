/*
 * Keeps an ordered list of topology edges together with three sampling limits and a reverse flag,
 * and turns the edges into a piecewise point curve through Edge.GetPiecewiseCurve. It mirrors its
 * edge keys into the Document3D curve-set registry whenever it is added to the document, fixed up
 * or changed by a notification. LinkRequestUpdate reacts to body and edge notifications by
 * rebuilding or trimming the edge list, recording history and raising a Set update. Initialize (or
 * setting the three variables) must run before GetPoints or GetProfilePoint, because both read the
 * Value of all three.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IXRANEX.Managed.CAD;
namespace IXRANEX.Managed.DAFUL
{
	[Serializable]
	public partial class SetCurveForEdges : SetCurveBase, IObjectSet, IReferencable
	{
		private Child<TopologyList<Edge>, Update> m_lstEdges;
		private Child<Variable, Update> m_maxTolerance;
		private Child<Variable, Update> m_maxLength;
		private Child<Variable, Update> m_maxAngle;
		private bool m_bReverseCurveDir;
		/// <summary>
		/// Unlike the named constructor, this one leaves the edge list null, which is why
		/// TopologyList callers such as GetPoints and ResetInvalidEntity check for null.
		/// </summary>
		public SetCurveForEdges()
		{
			this.m_lstEdges = new Child<TopologyList<Edge>, Update>(this);
			this.m_maxTolerance = new Child<Variable, Update>(this);
			this.m_maxLength = new Child<Variable, Update>(this);
			this.m_maxAngle = new Child<Variable, Update>(this);
		}
		public SetCurveForEdges(string strName) : base(strName, "ProxyVMObject_EdgeCurveset")
		{
			this.m_lstEdges = new Child<TopologyList<Edge>, Update>(this);
			this.m_lstEdges.Object = new TopologyList<Edge>();
			this.m_maxTolerance = new Child<Variable, Update>(this);
			this.m_maxLength = new Child<Variable, Update>(this);
			this.m_maxAngle = new Child<Variable, Update>(this);
		}
		public TopologyList<Edge> TopologyList
		{
			get
			{
				return this.m_lstEdges.Object;
			}
			set {
				this.m_lstEdges.Object = value;
			}
		}
		/// <summary>
		/// Excluded from XML; it is a view of the topology list's links and is null when there is
		/// no topology list.
		/// </summary>
		[XmlIgnore]
		public List<Link<Edge, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>> EdgeList
		{
			get
			{
				if (TopologyList != null)
				{
					return TopologyList.LstLnkTopology;
				}
				return null;
			}
		}
		public Variable MaximumTolerance
		{
			get
			{
				return this.m_maxTolerance.Object;
			}
			set {
				this.m_maxTolerance.Object = value;
			}
		}
		public Variable MaximumLength
		{
			get
			{
				return this.m_maxLength.Object;
			}
			set {
				this.m_maxLength.Object = value;
			}
		}
		public Variable MaximumAngle
		{
			get
			{
				return this.m_maxAngle.Object;
			}
			set {
				this.m_maxAngle.Object = value;
			}
		}
		public bool IsReverseCurveDirection
		{
			get
			{
				return this.m_bReverseCurveDir;
			}
			set {
                // SetModified runs only on a real change and before the new value is stored;
                // setting the same value leaves the object unmodified.
                if (value != m_bReverseCurveDir)
                {
                    this.SetModified();
                    this.m_bReverseCurveDir = value;
                }
			}
		}
		/// <summary>
		/// Fills only the limits that are missing and keeps existing ones: tolerance and length
		/// default to 0.0 and angle to 5.0.
		/// </summary>
		public override void Initialize(Unit.ConvertFactor factor)
		{
			base.Initialize(factor);
			if (this.MaximumTolerance == null)
			{
				this.MaximumTolerance = new Variable("0.0");
			}
			if (this.MaximumLength == null)
			{
				this.MaximumLength = new Variable("0.0");
			}
			if (this.MaximumAngle == null)
			{
				this.MaximumAngle = new Variable("5.0");
			}
		}
		/// <summary>
		/// Keeps the edge count but points every slot at edge 0 of the parent body, then disables
		/// the set; for example, three edges become three copies of body.Edges[0]. If the parent is
		/// not a Body, it is read as a SolidBody and its geometry is used. An empty list only
		/// disables the set.
		/// </summary>
		public override void ResetInvalidEntity()
		{
			if (this.TopologyList == null)
			{
				return;
			}
			TopologyList<Edge> lstEdge = this.TopologyList;
			int cnt = lstEdge.Count;
			for (int i = 0; i < cnt; i++)
			{
				Body body = this.ParentBody as Body;
				if (body == null)
				{
					body = (this.ParentBody as SolidBody).Property.Geometry;
				}
				Edge replace = body.Edges[0u];
				lstEdge[i] = replace;
			}
			this.Enabled = false;
		}
		public virtual void AddEdge(Edge edge)
		{
			// An edge is dropped silently unless no Connectable is set or the owner of its body's
			// owner is the Connectable.
			if (this.Connectable == null || this.Connectable == edge.Body.Owner.Owner)
			{
				this.TopologyList.Add(edge);
			}
		}
		public void RemoveEdge(Edge edge)
		{
			this.TopologyList.Remove(edge, false);
		}
		public void RemoveAllEdge()
		{
			this.TopologyList.Clear();
		}
		/// <summary>
		/// First makes the same call with a zero element key and false that PostRemoveFromDocument
		/// makes, then makes one call with true for each linked edge key.
		/// </summary>
		private void RegisterCurveset()
		{
			Document3D doc3D = this.Document as Document3D;
			doc3D.RegisterCurveset(base.Key, UIntPtr.Zero, false);
			foreach (Link<Edge, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> lnkEdge in this.TopologyList.LstLnkTopology)
			{
				doc3D.RegisterCurveset(base.Key, lnkEdge.Object.Key, true);
			}
		}
		public override VectorBase[] GetPoints()
		{
			if (this.TopologyList == null)
			{
				return null;
			}
			int cnt = this.TopologyList.Count;
			List<Edge> lstEdge = new List<Edge>();
			for (int i = 0; i < cnt; i++)
			{
				lstEdge.Add(this.TopologyList[i]);
			}
			// The closed-loop flag is filled by the sampler, but this method does not use it.
			bool bCloseLoop = false;
			List<VectorBase> list = Edge.GetPiecewiseCurve(lstEdge, this.MaximumTolerance.Value, this.MaximumLength.Value, this.MaximumAngle.Value, ref bCloseLoop);
			// Inserting each point at the front reverses the order, so [a, b, c] becomes [c, b,
			// a].
			if (this.IsReverseCurveDirection)
			{
				List<VectorBase> vecList = new List<VectorBase>();
				foreach (VectorBase vec in list)
				{
					vecList.Insert(0, vec);
				}
				list = vecList;
			}
			return list.ToArray();
		}
		public int GetCount()
		{
			if (this.EdgeList == null)
			{
				return 0;
			}
			return this.EdgeList.Count;
		}
		public nuint GetElementKey(int nIndex)
		{
			// An out-of-range index, such as -1 or one equal to the count, yields a zero key
			// instead of throwing.
			if (0 > nIndex || this.GetCount() <= nIndex)
			{
				return UIntPtr.Zero;
			}
			return this.EdgeList[nIndex].Object.Key;
		}
		public Type GetElementType()
		{
			return typeof(Edge);
		}
		public override void PostAddToDocument()
		{
			base.PostAddToDocument();
			int cnt = this.GetCount();
			// GetElementType always returns Edge, so this branch always runs.
			if (typeof(Edge) == this.GetElementType())
			{
				// When the parent Body is invalid, a zero key is registered once per edge in place
				// of the real edge keys.
				if (this.ParentBody is Body && (this.ParentBody as Body).Invalid)
				{
					for (int i = 0; i < cnt; i++)
					{
						(this.Document as Document3D).RegisterCurveset(base.Key, UIntPtr.Zero, true);
					}
					return;
				}
				for (int i = 0; i < cnt; i++)
				{
					(this.Document as Document3D).RegisterCurveset(base.Key, this.GetElementKey(i), true);
				}
			}
		}
		public override void PostRemoveFromDocument()
		{
			base.PostRemoveFromDocument();
			if (typeof(Edge) == this.GetElementType())
			{
				(this.Document as Document3D).RegisterCurveset(base.Key, UIntPtr.Zero, false);
			}
		}
		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			base.LinkRequestUpdate(objNotifier, arg);
			// After the base has handled it, a pure name change needs nothing more here.
			if (arg.Reason == NotifyReason.Name)
			{
				return;
			}
			Body body = null;
			// A body is resolved only when the parent body itself sent the notice, so later
			// branches that need body skip notices from other objects.
			if (objNotifier == this.ParentBody)
			{
				body = (objNotifier as Body);
				if (body == null)
				{
					body = (objNotifier as SolidBody).Property.Geometry;
				}
			}
			if (body != null && body.Document != null && NotifyReason.Validity == arg.Reason)
			{
				// A colour-typed set rebuilds its edges from the body's edges that match the
				// attribute's colour list, going through AddEdge so the Connectable filter still
				// applies, then re-registers and announces the change.
				if (DAFUL.AttributeCurvesetTypeBase.CurvesetType.Color == this.AttribType)
				{
					this.RemoveAllEdge();
					List<Edge> lstEdge = body.GetEdges(((this.Attributes["CurvesetType"] as AttributeCurvesetTypeColor).ColorList));
					foreach (Edge edge in lstEdge)
					{
						this.AddEdge(edge);
					}
					this.RegisterCurveset();
					raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Set));
				}
			}
			else if (body != null && arg.Reason == NotifyReason.Unit)
			{
				raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Set));
			}
			if (this.EdgeList != null && 0 < this.EdgeList.Count)
			{
				LinkEventArgs linkEvent = arg;
				// When an inner argument is present, it decides whether this is a destroy event.
				if (arg != null && arg.InnerEventArgument != null)
				{
					linkEvent = arg.InnerEventArgument;
				}
				DestroyEventArgs argDestroy = linkEvent as DestroyEventArgs;
				if (argDestroy != null)
				{
					// A group destroy ends the handling without touching the edge list.
					if (DestroyType.Group == argDestroy.Type)
					{
						return;
					}
				}
				else if (objNotifier is Edge && NotifyReason.Validity == arg.Reason)
				{
					// The edge key is recorded in history before removal; unlike the KillValidity
					// branch below, this branch also re-registers and raises Set.
					History.RegisterCurveSetEvent.RegisterCurveSetModified(base.Key, new nuint[] { (objNotifier as Edge).Key });
					this.RemoveEdge(objNotifier as Edge);
					this.RegisterCurveset();
					raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Set));
					return;
				}
				else if (objNotifier is Edge && NotifyReason.KillValidity == arg.Reason)
				{
					// Records and removes the edge only, with no re-registration or update event.
					History.RegisterCurveSetEvent.RegisterCurveSetModified(base.Key, new nuint[] { (objNotifier as Edge).Key });
					this.RemoveEdge(objNotifier as Edge);
					return;
				}
				else if (arg.Reason == NotifyReason.GetRelationInfo && objNotifier == this.Connectable)
				{
					// The outer argument is cast directly, not the inner one chosen above.
					GetRelationInfoEventArgs relation = arg as GetRelationInfoEventArgs;
					relation.AddSubEntityList(this);
				}
			}
		}
		public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			// Only the call where both arguments are null records every current element key in
			// history, and the keys are gathered before the base call runs.
			if (objNotifier == null && arg == null)
			{
				int cnt = this.GetCount();
				if (0 < cnt)
				{
					nuint[] uintArr = new nuint[cnt];
					for (int i = 0; i < cnt; i++)
					{
						uintArr[i] = this.GetElementKey(i);
					}
					History.RegisterCurveSetEvent.RegisterCurveSetModified(base.Key, uintArr);
				}
			}
			base.LinkRequestDestroy(objNotifier, arg);
		}
		public override bool FixUp(ObjectBase ob)
		{
			// Re-registration comes before the base FixUp.
			this.RegisterCurveset();
			return base.FixUp(ob);
		}
		/// <summary>
		/// Returns 0 and leaves lst untouched when there is no topology list; otherwise it replaces
		/// lst. For a closed loop the count is one less, so nine sampled points give 8.
		/// </summary>
		public override int GetProfilePoint(ref bool bCloseLoop, ref List<VectorBase> lst)
		{
			if (this.TopologyList == null)
			{
				return 0;
			}
			int cnt = this.TopologyList.Count;
			List<Edge> lstEdge = new List<Edge>();
			for (int i = 0; i < cnt; i++)
			{
				lstEdge.Add(this.TopologyList[i]);
			}
			lst = Edge.GetPiecewiseCurve(lstEdge, this.MaximumTolerance.Value, this.MaximumLength.Value, this.MaximumAngle.Value, ref bCloseLoop);
			if (bCloseLoop)
			{
				return lst.Count - 1;
			}
			return lst.Count;
		}
		public override bool GetPointDirection(ref VectorBase point, ref VectorBase direction, IReferencable reference)
		{
			// Only the first edge is used, and the reference argument is ignored; point and
			// direction are reset to new vectors even when false is returned.
			Edge edge = (EdgeList != null && 0 < EdgeList.Count) ? EdgeList[0].Object : null;
			point = new Vector();
			direction = new Vector();
			if (edge == null)
			{
				return false;
			}
			return edge.GetEdgePointAndDirection(ref point, ref direction);
		}
		void IReferencable.MakeReference(System.Collections.Generic.LinkedList<Reference> lstRef)
		{
			// Routing through the virtual method lets a subclass such as PartSetCurveForEdges add
			// a different reference type.
			this.MakeReferenceImpl(lstRef);
		}
		bool IReferencable.Referencable
		{
			get
			{
				return true;
			}
		}
		bool IReferencable.Visible
		{
			get
			{
				return false;
			}
		}
		protected virtual void MakeReferenceImpl(System.Collections.Generic.LinkedList<Reference> lstRef)
		{
			lstRef.AddLast(new ReferenceSetCurve(this));
		}
	}
}
