using System;
using System.Collections.Generic;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Sub-system document placed in an assembly (category "SubSystem"); its file can be swapped
	/// (SubSystemDocument.ReAssembleForChangeAssembly).</summary>
	[Serializable]
	public class SubSystem : InstanceContainer, IChangableAssembly
	{
		public SubSystem(string strName, Instance instance)
			: base(strName, instance)
		{
		}

		/// <summary>Rebuilds the binding of the sub-system's interfaces after they changed.</summary>
		public void InitInterfaceTable()
		{
			this.BindInterface();
		}

		#region IChangableAssembly

		/// <summary>The placed sub-system document.</summary>
		public Document ChangedDocument
		{
			get { return this.IsDestroyContainer() ? null : this.Instance.Assembly.OriginalDocument; }
		}

		/// <summary>File of the placed sub-system document.</summary>
		public string FilePath
		{
			get
			{
				Document doc = this.ChangedDocument;
				return (doc == null) ? null : doc.FilePath;
			}
		}

		/// <summary>Keeps the first reference of each name and destroys the others.</summary>
		public void RemoveDuplicatedReference()
		{
			List<Reference> lstKeep = new List<Reference>();
			List<Reference> lstDrop = new List<Reference>();
			HashSet<string> setName = new HashSet<string>();
			foreach (Reference reference in this.Instance.References)
			{
				if (reference.Name == null || setName.Add(reference.Name))
				{
					lstKeep.Add(reference);
				}
				else
				{
					lstDrop.Add(reference);
				}
			}
			if (lstDrop.Count == 0)
			{
				return;
			}
			this.Instance.References = lstKeep.ToArray();
			foreach (Reference reference in lstDrop)
			{
				reference.DestroyObject();
			}
		}

		#endregion
	}
}
