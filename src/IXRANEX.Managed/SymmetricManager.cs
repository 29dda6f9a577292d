using System;

namespace IXRANEX.Managed
{
	/// <summary>Pairs a left and a right object ("…L"/"…R", bodies or markers) so that edits are mirrored;
	/// named by their common non-symmetric name. NonSymmetric suspends the mirroring.
	/// A partner's destruction only clears its side: the owner removes the manager (BodyPropertyBase DestroyChild).</summary>
	[Serializable]
	public class SymmetricManager : SubEntity, INavigatorItem
	{
		private Link<ObjectBase, LinkContainer.Update, LinkContainer.Update, LinkContainer.None> m_lnkLeft;
		private Link<ObjectBase, LinkContainer.Update, LinkContainer.Update, LinkContainer.None> m_lnkRight;
		private SymmetricType m_symType;
		private bool m_bNonSymmetric;

		/// <summary>Pairs two objects; master is the one the pair was made from (its side becomes SymType).
		/// Their names decide which is Left and which is Right.</summary>
		public SymmetricManager(ObjectBase master, ObjectBase mirror)
			: base(INamedImpl.GetNonSymmetricName(master.Name))
		{
			m_symType = INamedImpl.GetSymmetricTypeFromName(master.Name);
			ObjectBase left = master;
			ObjectBase right = mirror;
			// Any type other than Right keeps the master on the left.
			if (m_symType == SymmetricType.Right)
			{
				left = mirror;
				right = master;
			}
			m_lnkLeft = new Link<ObjectBase, LinkContainer.Update, LinkContainer.Update, LinkContainer.None>(this, left);
			m_lnkRight = new Link<ObjectBase, LinkContainer.Update, LinkContainer.Update, LinkContainer.None>(this, right);
		}

		/// <summary>Side of the object the pair was made from; once a side's object is gone, that side
		/// (the owner picks the partner from it when it hears of the deletion).</summary>
		public SymmetricType SymType
		{
			// Left is tested first, so with both partners gone the result is Left.
			get { return Left == null ? SymmetricType.Left : Right == null ? SymmetricType.Right : m_symType; }
		}

		public ObjectBase Left
		{
			get { return m_lnkLeft.Object; }
		}

		public ObjectBase Right
		{
			get { return m_lnkRight.Object; }
		}

		public bool NonSymmetric
		{
			get { return m_bNonSymmetric; }
			set
			{
				// Only a real change marks the manager modified.
				if (m_bNonSymmetric != value)
				{
					m_bNonSymmetric = value;
					SetModified();
				}
			}
		}
	}
}
