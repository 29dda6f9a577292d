using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Entity with an owned property bag (created and initialised with the entity); updates of the
	/// property reach OnUpdatePropertyImpl.
	/// </summary>
	[Serializable]
	public class Entity<TProperty> : SubEntity, IVisible where TProperty : Property, new()
	{
		private Child<TProperty, LinkContainer.Update> m_Property;

		public Entity()
		{
			// Unlike the named constructor, this one does not initialise the property; only a
			// later Initialize(factor) does.
			m_Property = new Child<TProperty, LinkContainer.Update>(this, new TProperty());
		}

		public Entity(string strName)
			: base(strName)
		{
			m_Property = new Child<TProperty, LinkContainer.Update>(this, new TProperty());
			// Initialised with a null factor; a later Initialize(factor) runs it again with the
			// real factor.
			m_Property.Object.Initialize(null);
		}

		[XmlIgnore]
		public TProperty Property
		{
			get { return m_Property.Object; }
		}

		public override void Initialize(Unit.ConvertFactor factor)
		{
			base.Initialize(factor);
			if (this.Property != null)
			{
				this.Property.Initialize(factor);
			}
		}

		/// <summary>
		/// Looks in the property first (markers and other named parts live there).
		/// </summary>
		public override ObjectBase FindLocal(string strName)
		{
			ObjectBase ob = (this.Property != null) ? this.Property.FindLocal(strName) : null;
			// A name found in the property hides a same-named object of the entity itself.
			return ob ?? base.FindLocal(strName);
		}

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			// Updates from the property stop here and never reach the base; all other notifiers
			// take the base path.
			if (objNotifier != null && objNotifier == this.Property)
			{
				this.OnUpdatePropertyImpl(this.Property, arg);
				return;
			}
			base.LinkRequestUpdate(objNotifier, arg);
		}

		/// <summary>
		/// Reaction to an update of the property (the property is already modified).
		/// </summary>
		protected virtual void OnUpdatePropertyImpl(Property prop, LinkEventArgs arg)
		{
		}

		#region IVisible

		[XmlIgnore]
		public virtual Layer Layer
		{
			get { return IVisibleImpl.GetLayer(this); }
			set { IVisibleImpl.SetLayer(this, value); }
		}

		bool IVisible.FaceVisible
		{
			get { return false; }
		}

		#endregion
	}
}
