using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// 3D document: entities held in named categories, assemblies made from the document, layers,
	/// template XML and the hooks that the DAFUL documents override.
	/// </summary>
	[Serializable]
	public abstract class Document3D : Document
	{
		#region Nested types
		/// <summary>
		/// A CAD body and its placement, for export (nothing here reads them).
		/// </summary>
		public class ExportBodyInfo
		{
			public ExportBodyInfo(CAD.Body body, TMatrix transform)
			{
			}
		}
		#endregion

		#region Data members
		/// <summary>
		/// Category name to the objects it holds, in the order of the categories.
		/// </summary>
		protected Dictionary<string, LinkedList<Child<ObjectBase, LinkContainer.Update>>> m_dicCategory;
		/// <summary>
		/// Assemblies made from this document.
		/// </summary>
		protected List<Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None>> m_lstAssem;
		private LayerManager m_layerManager;
		private double m_dIconSize;
		private bool m_bChangeReference;
		[NonSerialized]
		private bool m_bCategoryReady;
		[NonSerialized]
		private List<Render.Canvas> m_lstCanvas;
		#endregion

		#region Constructor
		/// <param name="docCore">Handle of the host's native document core (not kept).</param>
		protected Document3D(nuint docCore)
		{
			m_dicCategory = new Dictionary<string, LinkedList<Child<ObjectBase, LinkContainer.Update>>>();
			// InitialCategories is virtual and called from this constructor, so an override runs
			// before the derived constructor body and must not rely on the derived class's fields.
			List<string> lstCategory = InitialCategories;
			if (lstCategory != null)
			{
				foreach (string strCategory in lstCategory)
				{
					// Repeated names in the list make a single category.
					if (!m_dicCategory.ContainsKey(strCategory))
					{
						m_dicCategory.Add(strCategory, new LinkedList<Child<ObjectBase, LinkContainer.Update>>());
					}
				}
			}
			m_bCategoryReady = true;
			m_lstAssem = new List<Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None>>();
			m_layerManager = new LayerManager();
			m_dIconSize = 1.0;
		}
		#endregion

		#region Categories
		/// <summary>
		/// Reads a category file: "[Category]" lines start a category, the lines after it name the
		/// full type names of the objects it holds; "#" starts a comment.
		/// </summary>
		public static void LoadCategoryInfoFromFile(string strFile, Dictionary<string, string> dicTypeToCategory, List<string> lstCategory)
		{
			string strCategory = null;
			foreach (string strRawLine in File.ReadAllLines(strFile))
			{
				string strLine = strRawLine;
				// "#" cuts the line wherever it stands, even inside a name.
				int nComment = strLine.IndexOf('#');
				if (nComment >= 0)
				{
					strLine = strLine.Substring(0, nComment);
				}
				strLine = strLine.Trim();
				if (strLine.Length == 0)
				{
					continue;
				}
				if (strLine.StartsWith("[") && strLine.EndsWith("]"))
				{
					// "[ Bodies ]" gives "Bodies"; a header seen again reopens its category, which
					// keeps its first position in the list.
					strCategory = strLine.Substring(1, strLine.Length - 2).Trim();
					if (!lstCategory.Contains(strCategory))
					{
						lstCategory.Add(strCategory);
					}
				}
				else if (strCategory != null)
				{
					// A type listed again ends up in the last category that names it.
					dicTypeToCategory[strLine] = strCategory;
				}
				else
				{
					// Entries read before the bad line stay in the dictionary and list.
					throw new FormatException("Type name before any category in " + strFile + ": " + strLine);
				}
			}
		}

		/// <summary>
		/// Category of the objects of the given type (full name); null when the type has none.
		/// </summary>
		public virtual string FindCategory(string strType)
		{
			return null;
		}

		/// <summary>
		/// Categories a new document starts with.
		/// </summary>
		protected virtual List<string> InitialCategories
		{
			get { return null; }
		}

		public IEnumerable<string> Categories
		{
			get
			{
				EnsureCategory();
				// A copy, so categories can change while the caller iterates.
				return new List<string>(m_dicCategory.Keys);
			}
		}

		/// <summary>
		/// The objects of a category (empty when the category does not exist).
		/// </summary>
		public IEnumerable<ObjectBase> this[string strCategory]
		{
			get
			{
				EnsureCategory();
				// A copy: callers may add or remove objects while they iterate it.
				List<ObjectBase> lst = new List<ObjectBase>();
				LinkedList<Child<ObjectBase, LinkContainer.Update>> lstChild;
				if (strCategory != null && m_dicCategory.TryGetValue(strCategory, out lstChild))
				{
					foreach (Child<ObjectBase, LinkContainer.Update> child in lstChild)
					{
						if (child != null && child.Object != null)
						{
							lst.Add(child.Object);
						}
					}
				}
				return lst;
			}
		}

		/// <summary>
		/// The category of a type, or of its nearest base type that has one.
		/// </summary>
		private string FindCategoryOfType(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				// Generic types are looked up by their definition's name, e.g. List<int> as
				// "System.Collections.Generic.List`1"; a type without its own entry takes its
				// nearest base type's category.
				string strCategory = FindCategory(t.IsGenericType ? t.GetGenericTypeDefinition().FullName : t.FullName);
				if (strCategory != null)
				{
					return strCategory;
				}
			}
			return null;
		}

		/// <summary>
		/// After binary reading, the dictionary and lists are filled only in their own callbacks, whose order
		/// among the graph's callbacks is not fixed: fill them before the first use.
		/// </summary>
		private void EnsureCategory()
		{
			if (m_bCategoryReady)
			{
				return;
			}
			// Set before the callbacks so a use reached from inside them does not run them again.
			m_bCategoryReady = true;
			// The dictionary first: its Values stay empty until it is filled.
			m_dicCategory.OnDeserialization(null);
			foreach (LinkedList<Child<ObjectBase, LinkContainer.Update>> lst in m_dicCategory.Values)
			{
				lst.OnDeserialization(null);
			}
		}
		#endregion

		#region Objects
		/// <summary>
		/// Puts the object in the category of its type; the document becomes its owner.
		/// </summary>
		public virtual void Add(ObjectBase ob)
		{
			EnsureCategory();
			string strCategory = FindCategoryOfType(ob.GetType());
			if (strCategory == null)
			{
				// Thrown before anything is changed.
				throw new ArgumentException("No category for objects of type " + ob.GetType().FullName);
			}
			LinkedList<Child<ObjectBase, LinkContainer.Update>> lst;
			if (!m_dicCategory.TryGetValue(strCategory, out lst))
			{
				lst = new LinkedList<Child<ObjectBase, LinkContainer.Update>>();
				// A category not among the initial ones is made when its first object arrives.
				m_dicCategory.Add(strCategory, lst);
			}
			lst.AddLast(new Child<ObjectBase, LinkContainer.Update>(this, ob));
			// the instances of this document's assemblies mirror the new object
			IReferencable referencable = ob as IReferencable;
			// Only referencable objects are mirrored; the references are added to a copy of the
			// instance's list.
			if (referencable != null && referencable.Referencable)
			{
				foreach (Assembly assembly in GetAssembly())
				{
					Instance instance = assembly.Owner as Instance;
					if (instance != null)
					{
						LinkedList<Reference> lstReference = new LinkedList<Reference>(instance.References);
						referencable.MakeReference(lstReference);
						// Assigned as a new array, because changing the copied list alone would
						// leave the instance unchanged.
						instance.References = new List<Reference>(lstReference).ToArray();
					}
				}
			}
			// The object is in its category before these steps, so handlers of the
			// added-to-document notice and the navigator find it in the document.
			ob.LinkAddedToDocument(this, new AddToDocEventArgs(this));
			SubEntity subEntity = ob as SubEntity;
			if (subEntity != null)
			{
				subEntity.PostAddToDocument();
			}
			Modified = true;
			INavigatorItem nav = ob as INavigatorItem;
			if (nav != null)
			{
				ChildAdd(ob, nav.GetModelNavigatorInformation());
			}
			// Recorded last, once the object is fully in place.
			History.DocumentCategoryAddRemoveEventBase.AddEventCore(this, new History.DocumentCategoryAddEvent(this, ob));
		}

		/// <summary>
		/// Takes the object out of its category and releases it (it is not destroyed); false when the document does not hold it.
		/// </summary>
		public virtual bool Remove(ObjectBase ob)
		{
			EnsureCategory();
			foreach (LinkedList<Child<ObjectBase, LinkContainer.Update>> lst in m_dicCategory.Values)
			{
				for (LinkedListNode<Child<ObjectBase, LinkContainer.Update>> node = lst.First; node != null; node = node.Next)
				{
					// Only the first node holding the object is removed.
					if (node.Value == null || node.Value.Object != ob)
					{
						continue;
					}
					INavigatorItem nav = ob as INavigatorItem;
					// The navigator information is taken while the object is still in its
					// category.
					string strInfo = nav != null ? nav.GetModelNavigateorRenameRemoveInfo() : null;
					SubEntity subEntity = ob as SubEntity;
					if (subEntity != null)
					{
						subEntity.PostRemoveFromDocument();
					}
					lst.Remove(node);
					Modified = true;
					ChildRemove(ob, strInfo);
					// Only the document's hold on the object is released; the object is not
					// destroyed here.
					node.Value.Object = null;
					// the document hears of a child gone (PartDocument recalculates its mass)
					LinkRequestUpdate(ob, new LinkEventArgs(NotifyReason.RemoveNavigator));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Deletes the object unless SkipDelete keeps it; true when it was deleted.
		/// </summary>
		public bool Delete(ObjectBase ob)
		{
			if (ob == null || SkipDelete(ob))
			{
				return false;
			}
			// Destroyed while still in its category, then taken out.
			ob.DestroyObject();
			Remove(ob);
			return true;
		}

		/// <summary>
		/// Finds an object by name or by full name ("/Body/Marker": each level asked with FindLocal).
		/// </summary>
		public override ObjectBase FindLocal(string strName)
		{
			if (string.IsNullOrEmpty(strName))
			{
				return null;
			}
			// A leading "/" is optional: "/Body/Marker" and "Body/Marker" both split to ["Body",
			// "Marker"].
			string strPath = strName.StartsWith("/") ? strName.Substring(1) : strName;
			string[] arPart = strPath.Split('/');
			ObjectBase ob = FindInCategories(arPart[0]);
			for (int i = 1; ob != null && i < arPart.Length; i++)
			{
				IContainer container = ob as IContainer;
				// Stops at the first level that finds nothing and returns null.
				ob = (container != null) ? container.FindLocal(arPart[i]) : ob.FindLocal(arPart[i]);
			}
			return ob;
		}

		private ObjectBase FindInCategories(string strName)
		{
			EnsureCategory();
			foreach (LinkedList<Child<ObjectBase, LinkContainer.Update>> lst in m_dicCategory.Values)
			{
				foreach (Child<ObjectBase, LinkContainer.Update> child in lst)
				{
					INamed named = child == null ? null : child.Object as INamed;
					// With the name in several categories, the first match in the dictionary's
					// order is returned.
					if (named != null && named.Name == strName)
					{
						return child.Object;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Renames an entity of the document; false when the name is taken or the object has no settable name.
		/// </summary>
		public bool RenameEntity(ObjectBase ob, string strNewName)
		{
			SubEntity subEntity = ob as SubEntity;
			// "/" is refused because FindLocal splits full names on it.
			if (subEntity == null || string.IsNullOrEmpty(strNewName) || strNewName.Contains("/"))
			{
				return false;
			}
			string strOldName = subEntity.Name;
			if (strOldName == strNewName)
			{
				return true;
			}
			ObjectBase other = FindInCategories(strNewName);
			// The name must be free in every category, not only in the object's own.
			if (other != null && other != ob)
			{
				return false;
			}
			// The name is set before RenameEntityImpl, which receives the old one.
			subEntity.Name = strNewName;
			RenameEntityImpl(strOldName, ob);
			Modified = true;
			INavigatorItem nav = ob as INavigatorItem;
			if (nav != null)
			{
				ChildRename(ob, nav.GetModelNavigateorRenameRemoveInfo());
			}
			return true;
		}

		/// <summary>
		/// Called after an entity of the document got a new name.
		/// </summary>
		protected virtual void RenameEntityImpl(string strOldName, ObjectBase namedObj)
		{
		}

		/// <summary>
		/// True when the object must not be deleted.
		/// </summary>
		protected virtual bool SkipDelete(ObjectBase ob)
		{
			return false;
		}

		/// <summary>
		/// Enabled state of an object (host enable API).
		/// </summary>
		public bool IsEnabled(ObjectBase ob)
		{
			return IsEnabledImpl(ob);
		}

		/// <summary>
		/// Enables or disables an object (host enable API) and updates the navigator.
		/// </summary>
		public void SetEnable(ObjectBase ob, bool bEnable)
		{
			SetEnableImpl(ob, bEnable);
			// The navigator is updated even when SetEnableImpl keeps nothing.
			UpdateEnable(ob, bEnable);
		}

		/// <summary>Where the enabled state is kept: the analysis documents keep it per simulation configuration.</summary>
		protected virtual bool IsEnabledImpl(ObjectBase ob)
		{
			return true;
		}

		protected virtual void SetEnableImpl(ObjectBase ob, bool bEnable)
		{
		}

		/// <summary>
		/// Shows the changed enabled state of an object in the navigator.
		/// </summary>
		public void UpdateEnable(ObjectBase ob, bool bEnable)
		{
			if (ob == null)
			{
				return;
			}
			Modified = true;
			INavigatorItem nav = ob as INavigatorItem;
			if (nav != null)
			{
				ChildUpdate(ob, nav.GetModelNavigatorInformation());
			}
		}

		public virtual List<KeyValuePair<string, string>> GetAllArgumentList()
		{
			return new List<KeyValuePair<string, string>>();
		}
		#endregion

		#region Life cycle
		/// <summary>
		/// Re-assembles the objects of the opened document, then the derived documents migrate old data.
		/// </summary>
		public override void PostOpenDocument()
		{
			base.PostOpenDocument();
			ReAssembly();
		}

		/// <summary>
		/// Destroys the document's objects and forgets its assemblies.
		/// </summary>
		protected override void ClearDocument()
		{
			base.ClearDocument();
			EnsureCategory();
			// Categories and this[] return copies, so destroying objects cannot disturb these
			// loops; a failing destroy is logged and the rest go on.
			foreach (string strCategory in Categories)
			{
				foreach (ObjectBase ob in this[strCategory])
				{
					try
					{
						ob.DestroyObject();
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex.ToString());
					}
				}
				m_dicCategory[strCategory].Clear();
			}
			ClearAssembly();
			EraseAllDisplayObject();
		}

		protected override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			// Categories are filled here so derived OnDeserialization overrides, which run after
			// the base, can use them.
			EnsureCategory();
			if (m_lstAssem == null)
			{
				m_lstAssem = new List<Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None>>();
			}
		}
		#endregion

		#region Assemblies
		protected abstract Assembly CreateAssemblyImpl();

		/// <summary>
		/// Makes a new assembly of this document.
		/// </summary>
		public Assembly CreateAssembly()
		{
			Assembly assembly = CreateAssemblyImpl();
			if (assembly != null)
			{
				AddAssembly(assembly);
			}
			return assembly;
		}

		/// <summary>
		/// Records an assembly made from this document.
		/// </summary>
		public void AddAssembly(Assembly assembly)
		{
			if (m_lstAssem == null)
			{
				m_lstAssem = new List<Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None>>();
			}
			// Null and already recorded assemblies are ignored.
			if (assembly == null || m_lstAssem.Exists(lnk => lnk.Object == assembly))
			{
				return;
			}
			m_lstAssem.Add(new Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None>(this, assembly));
		}

		public void ClearAssembly()
		{
			if (m_lstAssem != null)
			{
				m_lstAssem.Clear();
			}
		}

		public IEnumerable<Assembly> GetAssembly()
		{
			// Links whose assembly is gone are left out.
			List<Assembly> lst = new List<Assembly>();
			if (m_lstAssem != null)
			{
				foreach (Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None> lnk in m_lstAssem)
				{
					if (lnk.Object != null)
					{
						lst.Add(lnk.Object);
					}
				}
			}
			return lst;
		}

		/// <summary>
		/// Asks ReAssemblyImpl for every object of the document (instances rebuild their references).
		/// </summary>
		public void ReAssembly()
		{
			foreach (string strCategory in Categories)
			{
				foreach (ObjectBase ob in this[strCategory])
				{
					ReAssemblyImpl(ob);
				}
			}
		}

		protected virtual bool ReAssemblyImpl(ObjectBase ob)
		{
			return true;
		}

		public virtual void ReInitInterfaceForAssembly()
		{
		}

		public virtual void GetReference(ObjectBase obSub, ref List<Reference> lstRef, ref List<ObjectBase> lstOther)
		{
		}

		public virtual void GetReferDocument(ref List<Document3D> lstDocument)
		{
		}

		/// <summary>
		/// Set when references were rebound to a changed sub-document file.
		/// </summary>
		[XmlIgnore]
		public bool ChangeReference
		{
			get { return m_bChangeReference; }
			set { m_bChangeReference = value; }
		}

		public virtual ObjectBase FindObjectForSelection(ObjectBase ob, Operation.OperationTypeForSelection enType)
		{
			return ob;
		}
		#endregion

		#region CAD
		/// <summary>
		/// Imports the bodies of a CAD file into the document as one user operation.
		/// </summary>
		public void ImportCAD(CAD.BuilderImport[] arBuilder)
		{
			// one undo step, whether or not an override of OperationBegin calls the base
			HistoryManager.BeginOperation();
			OperationBegin();
			try
			{
				ImportCADBody(arBuilder);
			}
			finally
			{
				// Ended in finally so a failing import still closes both operations; Modified is
				// set only when the import succeeds.
				OperationEnd();
				HistoryManager.EndOperation();
			}
			Modified = true;
		}

		protected abstract void ImportCADBody(CAD.BuilderImport[] arBuilder);

		public virtual void ReplaceCADBody(CAD.BuilderImport[] arBuilder)
		{
			Modified = true;
		}

		public virtual void GetCADBodyNameAttribute(ref List<string> lstName)
		{
		}

		public virtual string CheckMassPropForCADImport()
		{
			return string.Empty;
		}

		public virtual List<ObjectBase> GetImportCADBody()
		{
			return null;
		}

		/// <summary>
		/// The re-imported builders, one replace information per builder, matched to bodies by name attribute.
		/// </summary>
		protected List<CAD.Body.ReplaceCADInfo> GetReplaceableInfo(CAD.BuilderImport[] arBuilder)
		{
			List<CAD.Body.ReplaceCADInfo> lst = new List<CAD.Body.ReplaceCADInfo>();
			if (arBuilder == null)
			{
				return lst;
			}
			foreach (CAD.BuilderImport builder in arBuilder)
			{
				lst.Add(new CAD.Body.ReplaceCADInfo(builder));
			}
			return lst;
		}

		public virtual void GetBodyAndTransformation(ref List<ExportBodyInfo> lstBodyInfo)
		{
		}

		public virtual ObjectBase FindBodyFromCADBody(ObjectBase ob)
		{
			return ob;
		}

		/// <summary>
		/// Registers (or unregisters) a face of a face set with the host; nothing here keeps the registration.
		/// </summary>
		public void RegisterFaceset(UIntPtr setKey, UIntPtr faceKey, bool bRegister)
		{
		}

		/// <summary>
		/// Registers (or unregisters) an edge of a curve set with the host; nothing here keeps the registration.
		/// </summary>
		public void RegisterCurveset(UIntPtr setKey, UIntPtr edgeKey, bool bRegister)
		{
		}
		#endregion

		#region Render
		public LayerManager LayerManager
		{
			get { return m_layerManager; }
		}

		[XmlIgnore]
		public virtual double IconSize
		{
			get { return m_dIconSize; }
			set { m_dIconSize = value; }
		}

		/// <summary>
		/// A canvas to draw on, kept by the document until EraseAllDisplayObject.
		/// </summary>
		public Render.Canvas CreateCanvas()
		{
			if (m_lstCanvas == null)
			{
				m_lstCanvas = new List<Render.Canvas>();
			}
			Render.Canvas canvas = new Render.Canvas();
			m_lstCanvas.Add(canvas);
			return canvas;
		}

		/// <summary>
		/// Clears what was drawn on the document's canvases.
		/// </summary>
		public void EraseAllDisplayObject()
		{
			if (m_lstCanvas == null)
			{
				return;
			}
			// Disposed canvases are dropped first and never cleared.
			m_lstCanvas.RemoveAll(canvas => canvas.IsDisposed);
			foreach (Render.Canvas canvas in m_lstCanvas)
			{
				canvas.Clear();
			}
		}

		protected virtual void HideObjectInReading()
		{
		}

		protected virtual bool SkipShowHide(ObjectBase ob)
		{
			return false;
		}

		protected virtual void WriteMessageForShowHide()
		{
		}
		#endregion

		#region Session
		public virtual SessionOverride DocumentSessionOverride
		{
			get { return null; }
		}
		#endregion

		#region Document XML
		/// <summary>
		/// Writes the document's own data into the given element.
		/// </summary>
		public virtual void GetData(XmlNode writer)
		{
		}

		/// <summary>
		/// Reads the document's own data from the given element.
		/// </summary>
		public virtual void SetData(XmlNode reader)
		{
		}
		#endregion

		#region Template XML
		private const string g_strTemplateRoot = "TemplateBasedXml";
		private const string g_strDataElement = "DocumentData";
		private const string g_strObjectElement = "Object";

		/// <summary>
		/// Writes the template XML of the document to a file.
		/// </summary>
		public void SaveTemplate(string strPath)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(strPath, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement(g_strTemplateRoot);
				SaveTemplateBasedXml(writer);
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		/// <summary>
		/// Reads a template XML file written by SaveTemplate into the document.
		/// </summary>
		public void LoadTemplate(string strPath)
		{
			using (XmlReader reader = XmlReader.Create(strPath))
			{
				reader.MoveToContent();
				// A self-closed root reads nothing and leaves Modified as it was.
				if (reader.IsEmptyElement)
				{
					return;
				}
				// Throws XmlException when the root element is not TemplateBasedXml.
				reader.ReadStartElement(g_strTemplateRoot);
				LoadTemplateBasedXml(reader);
			}
			Modified = true;
		}

		/// <summary>
		/// Writes the document's data block (GetData); derived documents then write their categories.
		/// </summary>
		protected virtual void SaveTemplateBasedXml(XmlWriter writer)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement element = xmlDoc.CreateElement(g_strDataElement);
			xmlDoc.AppendChild(element);
			GetData(element);
			element.WriteTo(writer);
		}

		/// <summary>
		/// Reads the document's data block (SetData) when the reader is on it.
		/// </summary>
		protected virtual void LoadTemplateBasedXml(XmlReader reader)
		{
			reader.MoveToContent();
			if (reader.NodeType == XmlNodeType.Element && reader.Name == g_strDataElement)
			{
				XmlDocument xmlDoc = new XmlDocument();
				// ReadNode consumes the whole element and leaves the reader after it.
				XmlNode node = xmlDoc.ReadNode(reader);
				SetData(node);
				reader.MoveToContent();
			}
		}

		protected virtual bool SkipObjectInWriting(ObjectBase ob)
		{
			return false;
		}

		/// <summary>
		/// Writes &lt;element&gt; with one &lt;Object type name&gt; per template object of the category.
		/// </summary>
		protected void WriteCategoryToXml(string strCategory, string strElement, XmlWriter writer)
		{
			writer.WriteStartElement(strElement);
			foreach (ObjectBase ob in this[strCategory])
			{
				ITemplateObject template = ob as ITemplateObject;
				if (template == null || !template.IsReadAndWrite() || SkipObjectInWriting(ob))
				{
					continue;
				}
				INamed named = ob;
				writer.WriteStartElement(g_strObjectElement);
				// FullName only, without the assembly, so reading relies on the assembly scan in
				// FindType.
				writer.WriteAttributeString("type", ob.GetType().FullName);
				writer.WriteAttributeString("name", named != null ? named.Name : string.Empty);
				template.WriteTemplate(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads &lt;element&gt; written by WriteCategoryToXml: each object is found by name (in the category,
		/// then in the document) or made from its type and added; then it reads its template.
		/// Does nothing when the reader is not on &lt;element&gt;.
		/// </summary>
		protected void ReadCategoryXml(string strCategory, string strElement, XmlReader reader)
		{
			reader.MoveToContent();
			if (reader.NodeType != XmlNodeType.Element || reader.Name != strElement)
			{
				return;
			}
			if (reader.IsEmptyElement)
			{
				// Consumes the self-closed element so the caller's next read starts after it.
				reader.Read();
				reader.MoveToContent();
				return;
			}
			reader.ReadStartElement(strElement);
			reader.MoveToContent();
			while (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.Name != g_strObjectElement)
				{
					reader.Skip();
					reader.MoveToContent();
					continue;
				}
				ObjectBase ob = FindOrCreateForTemplate(strCategory, reader.GetAttribute("type"), reader.GetAttribute("name"));
				ITemplateObject template = ob as ITemplateObject;
				if (template == null)
				{
					// An object that is not a template object has its whole element skipped.
					reader.Skip();
				}
				else
				{
					template.BeforeReadTemplate();
					// The subtree reader stops at this Object element; once it is disposed the
					// outer reader sits on the end tag, or on the element itself when it was
					// empty, and Read moves past it.
					using (XmlReader subReader = reader.ReadSubtree())
					{
						subReader.MoveToContent();
						template.ReadTemplate(subReader);
					}
					reader.Read();
					// Called after the reader has left the object's element.
					template.AfterReadTemplate();
				}
				reader.MoveToContent();
			}
			reader.ReadEndElement();
			reader.MoveToContent();
		}

		private ObjectBase FindOrCreateForTemplate(string strCategory, string strType, string strName)
		{
			// A name is looked for in the category, then in the whole document, so an object of
			// another category and type with the same name is reused.
			if (!string.IsNullOrEmpty(strName))
			{
				foreach (ObjectBase ob in this[strCategory])
				{
					INamed named = ob;
					if (named != null && named.Name == strName)
					{
						return ob;
					}
				}
				ObjectBase found = FindInCategories(strName);
				if (found != null)
				{
					return found;
				}
			}
			Type type = FindType(strType);
			// Throws before anything is created or added.
			if (type == null || type.IsAbstract || !typeof(ObjectBase).IsAssignableFrom(type))
			{
				throw new Exception("Unknown object type in template XML: " + strType);
			}
			// Without a name, GetNewEntityName is asked with the type's short name.
			string strNewName = string.IsNullOrEmpty(strName) ? GetNewEntityName(type.Name) : strName;
			// a named entity is made as the program makes new ones: its (name) constructor sets up its defaults
			ObjectBase obNew = (ObjectBase)(type.GetConstructor(new Type[] { typeof(string) }) != null
				? Activator.CreateInstance(type, strNewName)
				: Activator.CreateInstance(type));
			SubEntity subEntity = obNew as SubEntity;
			if (subEntity != null)
			{
				// Set again for types made without the name constructor.
				subEntity.Name = strNewName;
			}
			// Initialized with the document-unit factor before Add, so the object is added with
			// its defaults already converted.
			obNew.Initialize(InitialConvertFactor);
			Add(obNew);
			return obNew;
		}

		private static Type FindType(string strType)
		{
			if (string.IsNullOrEmpty(strType))
			{
				return null;
			}
			// Type.GetType with a name that is not assembly-qualified finds only types of the
			// calling assembly and mscorlib, hence the scan below.
			Type type = Type.GetType(strType);
			if (type != null)
			{
				return type;
			}
			// The first loaded assembly that knows the name wins.
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(strType);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}
		#endregion
	}
}
