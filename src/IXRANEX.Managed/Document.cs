using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using IXRANEX.Managed.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Host document: file, units, attribute bag, navigator events, undo history
	/// and the binary save/open pipeline.
	/// </summary>
	[Serializable]
	public abstract class Document : Container, History.IHistorySupport
	{
		/// <summary>
		/// Version written into the files saved by this program ("major.minor").
		/// </summary>
		public const string CurrentVersion = "6.30";

		#region Data members
		private string m_strFilePath;
		/// <summary>
		/// Not part of the graph: Save writes the version as its own string before the graph, and
		/// Open or OnDeserialization set it back.
		/// </summary>
		[NonSerialized]
		private string m_strVersionInfo;
		[NonSerialized]
		private bool m_bModified;
		[NonSerialized]
		private bool m_bDoingClose;
		[NonSerialized]
		private string m_strMessageWhenLoad;
		[NonSerialized]
		private History.HistoryManager m_historyManager;
		[NonSerialized]
		private Unit.ConvertFactor m_initialConvertFactor;
		/// <summary>
		/// Saved with the document, unlike the fields around it.
		/// </summary>
		private Child<AttributeCollection, LinkContainer.Update> m_attributes;
		#endregion

		#region Navigator events
		/// <summary>An object was added to the document (navigator XML of the object).</summary>
		[field: NonSerialized]
		public event EventHandler<DocumentEventArgs> OnChildAdded;
		/// <summary>An object was renamed (rename/remove information of the object).</summary>
		[field: NonSerialized]
		public event EventHandler<DocumentEventArgs> OnChildRenamed;
		/// <summary>An object was removed (rename/remove information of the object).</summary>
		[field: NonSerialized]
		public event EventHandler<DocumentEventArgs> OnChildRemoved;
		/// <summary>An object changed (its navigator XML).</summary>
		[field: NonSerialized]
		public event EventHandler<DocumentEventArgs> OnChildUpdated;
		/// <summary>The whole navigator tree must be refreshed.</summary>
		[field: NonSerialized]
		public event EventHandler<DocumentEventArgs> OnChildUpdatedAll;
		#endregion

		#region Constructor
		protected Document()
		{
			m_strVersionInfo = CurrentVersion;
			m_historyManager = new History.HistoryManager();
			m_attributes = new Child<AttributeCollection, LinkContainer.Update>(this, new AttributeCollection());
		}
		#endregion

		#region Properties
		/// <summary>Full path of the file the document was saved to or opened from (null for a new document).</summary>
		public string FilePath
		{
			get { return m_strFilePath; }
		}

		/// <summary>Version ("major.minor") of the file the document was opened from, or of this program.</summary>
		public string VersionInfo
		{
			get { return m_strVersionInfo; }
		}

		[XmlIgnore]
		public bool Modified
		{
			get { return m_bModified; }
			set { m_bModified = value; }
		}

		/// <summary>True while the document is being closed.</summary>
		public bool DoingClose
		{
			get { return m_bDoingClose; }
		}

		/// <summary>Message for the user produced while the document was opened.</summary>
		[XmlIgnore]
		public string MessageWhenLoad
		{
			get { return m_strMessageWhenLoad; }
			set { m_strMessageWhenLoad = value; }
		}

		public History.HistoryManager HistoryManager
		{
			get { return m_historyManager; }
		}

		public override AttributeCollection Attributes
		{
			get { return m_attributes.Object; }
		}
		#endregion

		#region Units
		/// <summary>Units of the document (SI).</summary>
		public Unit GetCopyOfUnit()
		{
			return new Unit();
		}

		/// <summary>Units of the CAD kernel (SI).</summary>
		public Unit GetCopyOfKernelUnit()
		{
			return new Unit();
		}

		/// <summary>Factor from the SI values of new objects' defaults into the document units.</summary>
		public Unit.ConvertFactor InitialConvertFactor
		{
			get
			{
				// Made on first use: the field is not serialized, so an opened document also
				// starts with null here. Both units are SI, so the factor converts SI to SI.
				if (m_initialConvertFactor == null)
				{
					m_initialConvertFactor = new Unit.ConvertFactor(new Unit(), GetCopyOfUnit());
				}
				return m_initialConvertFactor;
			}
		}
		#endregion

		#region Navigator events
		public void raise_OnChildAdded(object sender, DocumentEventArgs e)
		{
			// Copied to a local so a handler removed between the check and the call cannot leave a
			// null delegate; the other raise methods do the same.
			EventHandler<DocumentEventArgs> handler = OnChildAdded;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public void raise_OnChildRenamed(object sender, DocumentEventArgs e)
		{
			EventHandler<DocumentEventArgs> handler = OnChildRenamed;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public void raise_OnChildRemoved(object sender, DocumentEventArgs e)
		{
			EventHandler<DocumentEventArgs> handler = OnChildRemoved;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public void raise_OnChildUpdated(object sender, DocumentEventArgs e)
		{
			EventHandler<DocumentEventArgs> handler = OnChildUpdated;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public void raise_OnChildUpdatedAll(object sender, DocumentEventArgs e)
		{
			EventHandler<DocumentEventArgs> handler = OnChildUpdatedAll;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public void ChildAdd(ObjectBase ob, string strNavigatorXml)
		{
			raise_OnChildAdded(ob, new DocumentEventArgs(strNavigatorXml));
		}

		public void ChildRename(ObjectBase ob, string strInfo)
		{
			raise_OnChildRenamed(ob, new DocumentEventArgs(strInfo));
		}

		public void ChildRemove(ObjectBase ob, string strInfo)
		{
			raise_OnChildRemoved(ob, new DocumentEventArgs(strInfo));
		}

		public void ChildUpdate(ObjectBase ob, string strNavigatorXml)
		{
			raise_OnChildUpdated(ob, new DocumentEventArgs(strNavigatorXml));
		}
		#endregion

		#region Operation
		/// <summary>Begins a user operation: the history records its changes as one step.</summary>
		public virtual void OperationBegin()
		{
			m_historyManager.BeginOperation();
		}

		/// <summary>Ends the user operation begun by OperationBegin.</summary>
		public virtual void OperationEnd()
		{
			m_historyManager.EndOperation();
		}
		#endregion

		#region Life cycle
		/// <summary>
		/// Completes a new document: the creator calls it once after the constructor.
		/// </summary>
		public void PostMakeDocument(DocCreateInfo info)
		{
			OnPostMakeDocument(info);
			// Cleared after OnPostMakeDocument so the steps that build the new document cannot be
			// undone and it starts unmodified.
			m_historyManager.Clear();
			m_bModified = false;
		}

		protected virtual void OnPostMakeDocument(DocCreateInfo info)
		{
			RegisterAddon();
		}

		/// <summary>Registers the document's history add-ons.</summary>
		protected virtual void RegisterAddon()
		{
			// the configuration add-on runs first: it hands its documents to the navigator add-on
			m_historyManager.RegisterAddon(new History.UpdateSimulationConfigurationAddon());
			m_historyManager.RegisterAddon(new History.UpdateAllItemInNavigatorAddon());
		}

		public virtual void PostOpenDocument()
		{
		}

		public virtual void PostOpenDocumentAfterErrCheckEvent()
		{
		}

		public virtual void PostOpenDocumentAfterHookEvent()
		{
		}

		public virtual void PostCloseDocument()
		{
		}

		/// <summary>Releases the document's contents when it is closed.</summary>
		protected virtual void ClearDocument()
		{
		}

		/// <summary>Closes the document: ClearDocument, then PostCloseDocument.</summary>
		public void Close()
		{
			// Set before ClearDocument so code running while objects are destroyed can see the
			// document is closing; it is never reset.
			m_bDoingClose = true;
			ClearDocument();
			PostCloseDocument();
		}

		[OnDeserializing]
		private void OnDeserializingDocument(StreamingContext context)
		{
			// Constructors do not run during binary reading and the manager is not serialized, so
			// it must exist before OnDeserialization registers add-ons into it.
			m_historyManager = new History.HistoryManager();
		}

		protected override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			if (m_strVersionInfo == null)
			{
				// Open pushes the version of the file being read onto this stack; read outside
				// Open, the document takes the current version.
				m_strVersionInfo = LoadSerializeContext.OpeningFileVersionInfo.Count != 0
					? LoadSerializeContext.OpeningFileVersionInfo.Peek()
					: CurrentVersion;
			}
			// The add-ons go into the fresh manager made in OnDeserializingDocument.
			RegisterAddon();
		}
		#endregion

		#region Save and open
		/// <summary>
		/// Writes the document and its objects to a file as one object graph (after the version string).
		/// </summary>
		public void Save(string strPath)
		{
			string strOldPath = m_strFilePath;
			// Set before writing because the path field is part of the saved graph; restored if
			// the write fails.
			m_strFilePath = Path.GetFullPath(strPath);
			try
			{
				using (FileStream stream = new FileStream(strPath, FileMode.Create, FileAccess.Write))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					// Written as a separate first object so Open can read the version before the
					// document graph.
					formatter.Serialize(stream, CurrentVersion);
					formatter.Serialize(stream, this);
				}
			}
			catch
			{
				m_strFilePath = strOldPath;
				throw;
			}
			// Only reached once the whole file was written.
			m_strVersionInfo = CurrentVersion;
			m_bModified = false;
		}

		/// <summary>
		/// Reads a document saved by Save: keys are given anew and the OnDeserialization hooks run while it is read,
		/// then PostOpenDocument, PostOpenDocumentAfterErrCheckEvent and PostOpenDocumentAfterHookEvent.
		/// bVisible: whether the host shows the document (there is no window here). Returns null on failure.
		/// </summary>
		public static Document Open(string strPath, bool bVisible)
		{
			try
			{
				using (FileStream stream = new FileStream(strPath, FileMode.Open, FileAccess.Read))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					formatter.Binder = new DocumentSerializationBinder();
					string strVersion = (string)formatter.Deserialize(stream);
					// Pushed so OnDeserialization hooks running while the graph is read see this
					// file's version; popped in finally even when reading throws.
					LoadSerializeContext.OpeningFileVersionInfo.Push(strVersion);
					try
					{
						Document doc = (Document)formatter.Deserialize(stream);
						// The path stored in the file is replaced by where the file is now.
						doc.m_strFilePath = Path.GetFullPath(strPath);
						doc.m_strVersionInfo = strVersion;
						doc.m_bModified = false;
						doc.PostOpenDocument();
						doc.PostOpenDocumentAfterErrCheckEvent();
						doc.PostOpenDocumentAfterHookEvent();
						// History is cleared last so changes made by the post-open hooks cannot be
						// undone.
						doc.m_historyManager.Clear();
						return doc;
					}
					finally
					{
						LoadSerializeContext.OpeningFileVersionInfo.Pop();
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a graph that is not a Document, gives null.
				Trace.WriteLine(ex.ToString());
				return null;
			}
		}
		#endregion
	}
}
