/*
 * Holds any number of CAD geometry bodies for a ground body, each wrapped in a Child link owned by
 * this property, and serializes them as the Geom array. AddGeom and RemoveGeom change that list
 * and then push the owner's navigator information to the Document3D. Update and undo notifications
 * run a mass-property calculation on each geometry body. Unnamed geometry is named "Solid(key)",
 * and FindLocal parses that form back into a key lookup. GeomUpdate forwards relation requests to
 * every geometry body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using IXRANEX.Managed;
using IXRANEX.Managed.Utility;
using Body = IXRANEX.Managed.CAD.Body;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>
	/// This class stores all the necessary Ground body properties such as name, mass, 
	/// moment of inertia etc. Defined as a serializable class the Ground body properties 
	/// can be written to and read from a specified stream (see GroundBody). All the 
	/// reading and writing happens automatically.
	/// <para></para>
	/// This class is the OnDemand evaluation class for a GroundBody.
	/// </summary>
	[Serializable]
	public class GroundBodyProperty : BodyProperty
	{
		private List < Child<Body, IXRANEX.Managed.ObjectBase.Update> > m_lstGeom;

		public GroundBodyProperty()
		{
			this.m_lstGeom = new List<Child<Body, IXRANEX.Managed.ObjectBase.Update>>();
		}

		[XmlArray("Geom"), XmlArrayItem("Element")]
		public Body[] Geom
		{
			// The getter builds a new array on each call, so changing the returned array does not
			// change the stored list.
			get { int i; Body[] lst = new Body[this.m_lstGeom.Count];
			for (i = 0; i < this.m_lstGeom.Count; i++) lst[i] = m_lstGeom[i].Object;
			return lst; }
			set { int i;
			// The setter appends to the existing list rather than replacing it, and it skips
			// bodies whose Builder is null. It raises PropertyUpdated once if the list is
			// non-empty afterwards, counting earlier entries too.
			for (i = 0; i < value.Length; i++)
			{
				if (value[i].Builder != null)
					this.m_lstGeom.Add(new Child<Body, IXRANEX.Managed.ObjectBase.Update>(this, value[i]));
			}
			if (this.m_lstGeom.Count > 0) 
				this.raise_OnUpdate(this, new LinkEventArgs(NotifyReason.PropertyUpdated));
			}
		}

		public void AddGeom(Body body)
		{
			// Adds the body without a Builder or duplicate check. The navigator refresh only runs
			// when the owner's info string is not blank.
			this.m_lstGeom.Add(new Child<Body, IXRANEX.Managed.ObjectBase.Update>(this, body));

			// Expects Owner to be an INavigatorItem and Document to be a Document3D, since both
			// casts are used without null checks.
			string strPartnerList = (this.Owner as INavigatorItem).GetModelNavigatorInformation();

			if (null != strPartnerList && strPartnerList.Trim().Equals(string.Empty) == false)
			{
				(this.Document as Document3D).ChildUpdate(this.Owner, strPartnerList);
			}
		}

		public bool RemoveGeom(Body body)
		{
			// Matches by reference and clears the child's Object before removing it. Returning
			// right after Remove keeps the foreach from continuing over the changed list. Returns
			// true on the first match and false if none is found.
			foreach (Child<Body, IXRANEX.Managed.ObjectBase.Update> child in this.m_lstGeom)
			{
				if (child.Object == body)
				{
					child.Object = null;
					this.m_lstGeom.Remove(child);

					string strPartnerList = (this.Owner as INavigatorItem).GetModelNavigatorInformation();

					if (null != strPartnerList && strPartnerList.Trim().Equals(string.Empty) == false)
					{
						(this.Document as Document3D).ChildUpdate(this.Owner, strPartnerList);
					}

					return true;
				}
			}

			return false;
		}

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			base.LinkRequestUpdate(objNotifier, arg);

			// Base handling runs first, and then only PropertyUpdated or Undo triggers the
			// per-geometry calculation.
			if (arg.Reason == NotifyReason.PropertyUpdated || arg.Reason == NotifyReason.Undo)
			{
				foreach (Child<Body, IXRANEX.Managed.ObjectBase.Update> child in this.m_lstGeom)
				{
					this.CalcMassProperty(child.Object);
				}
			}
		}

		public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			//zero-mass-marker의 SubMarker에 대한 값이 변할 때는 예외처리해줘야 한다.
			if (null != arg && arg.Reason == NotifyReason.Renewal)
			{
				foreach (Marker m in this.Markers)
				{
					if (m.Transformation == objNotifier) return;
				}
			}
			base.LinkRequestDestroy(objNotifier, arg);
		}

		public override ObjectBase FindLocal(string strName)
		{
			try
			{
				// Parses names in the form GetUnnamedObjectName produces: "Solid(42)" has length
				// 9, and Substring(6, 2) gives "42". Non-matching names, or keys outside the uint
				// range, throw and are caught, and the base lookup is used instead.
				uint keyValue = System.Convert.ToUInt32(strName.Substring(6, strName.Length - 7));

				ObjectBase ob = ObjectBase.GetObjectByKey(new UIntPtr(keyValue));

				if (null != ob) return ob;
			}
			catch (System.Exception){ }

			return base.FindLocal(strName);
		}

        public override string GetUnnamedObjectName(object obUnnamed)
		{
            if (this.Owner != null)
            {
                string strBodyName = (this.Owner as INamed).Name;
            }

			Body b = obUnnamed as Body;

			if (null != b)
			{
				// The key is written in decimal, so a body with key 42 is named "Solid(42)".
				return "Solid(" + b.Key.ToUInt64().ToString() + ")";
			}

			return base.GetUnnamedObjectName(obUnnamed);
		}

		/// <summary>
		/// CalculateMassPropertyExeption is rethrown to the caller, while any other exception is
		/// logged with its stack trace and swallowed.
		/// </summary>
		private void CalcMassProperty(Body body)
		{
			double mass = 0.0;
			TMatrix pos = new TMatrix();
			double[] Iv = new double[3];
			double volume = 0.0;
			bool bClockWise = false;
			try
			{
				body.CalculateMassProperty(ref mass, ref volume, ref pos, ref Iv, ref bClockWise);
			}
            catch (Body.CalculateMassPropertyExeption ex)
			{
				throw ex;
			}
			catch (System.Exception ex)
			{
				IXRANEX.Managed.Utility.Log.Trace(ex.Message);
				System.Diagnostics.Trace.WriteLine(ex.StackTrace); // log에 추가...
			}
		}

		#region IIndexerTemplate 구현

		private void SetIndexerAttribute()
		{
			if (this.Attributes.ContainsKey("GroundGeometryIndexer") == false)
			{
				this.Attributes.Add("GroundGeometryIndexer", new AttributeGroundGeometryIndexer());
			}
		}

		#endregion

        public override void GeomUpdate(GetRelationInfoEventArgs arg)
        {
            // Every geometry body raises the same args with Owner as the sender, so they all add
            // to one shared SubEntityList and RelationList.
            foreach (IXRANEX.Managed.CAD.Body body in this.Geom)
            {
                body.raise_OnUpdate(this.Owner, arg);
            }
        }
    }
}
