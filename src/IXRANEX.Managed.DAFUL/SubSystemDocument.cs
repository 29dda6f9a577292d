/*
 * Holds the physical entities of one simulation model and manages their life cycle. Its main jobs
 * are saving and loading the template-based XML layout, importing CAD bodies and rebuilding the
 * references of nested assemblies. Category lookup comes from static tables that
 * InitializeCategoryInfo loads once and FindCategory then reads. Loading reads entity categories
 * first, then configurations, then swaps any assembly files queued in the parallel lists
 * ChangeOldFilePaths and ChangeNewFilePaths (index i of one pairs with index i of the other).
 * ImportCADBody fills a body list that CheckMassPropForCADImport and GetImportCADBody read
 * afterwards.
 */
#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using IXRANEX.Managed.Operation;
using IXRANEX.Managed.Utility;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>
	/// The SubSystemDocument implements a document that can contain most physical entities supported in GIGA.
	/// </summary>
	[Serializable]
	public class SubSystemDocument :
		DocumentAnalysis,
		IInterfaceSupport
	{
		/// <summary>
		/// Holder for the interface manager. Its Object stays null until InitializeInterface
		/// assigns a new InterfaceManager, and the Interfaces property passes that null on.
		/// </summary>
		private Child<InterfaceManager, LinkContainer.None> m_itfMgr = null;
		/// <summary>
		/// All entities are categorized according the values of this Dictionary, which is initialized by the function, InitializeCategoryInfo.
		/// </summary>
		private static Dictionary<string, string> dicTypeCategory = null;
		/// <summary>
		/// Static, so every document shares it. A non-null value also tells InitializeCategoryInfo
		/// that the category file was already loaded.
		/// </summary>
		private static List<string> lstCategory = null;

		/// <summary>
		/// Bodies created by the last ImportCADBody call. The field is not serialized, so it is
		/// null in a document restored by deserialization or one that never imported, and
		/// CheckMassPropForCADImport tests for that.
		/// </summary>
		[NonSerialized]
		private List<ObjectBase> m_lstCADImportBodyForCheckMass = null;

		/// <summary>
		/// The SubSystemDocument
		/// </summary>
		public SubSystemDocument(nuint docCore)
			: base(docCore)
		{
			// Only the holder is created here; the manager inside it is created later by
			// InitializeInterface.
			m_itfMgr = new Child<InterfaceManager, LinkContainer.None>(this);

			// Both lists start empty rather than null, so CheckAssembly can test Count directly.
			ChangeNewFilePaths = new List<string>();
			ChangeOldFilePaths = new List<string>();
		}

		/// <summary>
		/// Runs once before any instance exists, so InitializeSimParam always finds the
		/// configuration name set.
		/// </summary>
		static SubSystemDocument()
		{
			g_strSimulationConfiguration = Properties.Resources.SIG_SCGeneral;
		}

		/// <summary>
		/// A simulation configuration parameter object is created and set as the current simulation configuration.
		/// </summary>
		protected override void OnPostMakeDocumentImpl(DocCreateAnalysisInfo info)
		{
			base.OnPostMakeDocumentImpl(info);

			// Every newly made document except a HiddenDocument starts with one Ground entity.
			if (this is not HiddenDocument)
				Add(new Ground(Ground.GroundName));
		}

		/// <summary>
		/// The path lists are not serialized and would be null after deserialization, so they are
		/// rebuilt before the base restores the rest. Any exception is only traced, so a failed
		/// restore does not reach the caller.
		/// </summary>
		protected override void OnDeserialization(object sender)
		{
			try
			{
				ChangeNewFilePaths = new List<string>();
				ChangeOldFilePaths = new List<string>();
				base.OnDeserialization(sender);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}
		/// <summary>
		/// Add configuration.
		/// </summary>
		protected override void InitializeSimParam()
		{
			// Builds one configuration from the static configuration name, registers it, and makes
			// it the active one.
			IXRANEX.Managed.Simulation.Configuration config = new IXRANEX.Managed.Simulation.Configuration();
			config.InitializeConfig(SimulationConfigurationName);
			AddConfiguration(config);
			ActiveSimulationConfiguration = config;
		}

		/// <summary>
		/// The SubSystem is created.
		/// </summary>
		protected override Assembly CreateAssemblyImpl()
		{
			// Factory hook the base class calls to get the assembly object for this document kind.
			return new SubSystemAssembly(this);
		}

		/// <summary>
		/// This event handler is called before a ObjectBase's name is changed.
		/// </summary>
		protected override void RenameEntityImpl(string strOldName, ObjectBase namedObj)
		{
			// The base rename runs first. For a SolidBody with a property, the center marker and
			// then every other marker raise an update carrying their own name, so listeners of
			// those markers hear of the body rename. Exceptions are only traced.
			base.RenameEntityImpl(strOldName, namedObj);
			try
			{
				if (namedObj is SolidBody)
				{
					var body = namedObj as SolidBody;
					if (body.Property != null)
					{
						List<Marker> markers = new List<Marker>();
						markers.Add(body.Property.CenterMarker);

						foreach (Marker marker in body.Property.Markers)
							markers.Add(marker);

						foreach (Marker m in markers)
							m.raise_OnUpdate(m, new NameChangedEventArgs(m.Name));
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}
		/// <summary>
		/// This function returns category name for entity with symbol name.
		/// </summary>
		public override string FindCategory(string strType)
		{
			// Returns null for a type that is not in the table. It needs InitializeCategoryInfo to
			// have run first, because before that the dictionary is null.
			if (!dicTypeCategory.ContainsKey(strType))
				return null;


			return dicTypeCategory[strType];
		}

		/// <summary>
		/// This function initialize the category information with the file specified by strCategoryName. 
		/// This function is coupled with the function FindCategory. FindCategory returns the category for an entity with symbol name.
		/// </summary>
		public static void InitializeCategoryInfo(string strCategoryName)
		{
			// Only the first call loads anything; later calls return at once, even if they pass a
			// different file name.
			if (lstCategory != null)
				return;

			lstCategory = new List<string>();
			dicTypeCategory = new Dictionary<string, string>();
			
			// Fills both the type-to-category map and the ordered category list from the named
			// file.
			IXRANEX.Managed.Document3D.LoadCategoryInfoFromFile(strCategoryName, dicTypeCategory, lstCategory);
		}

		/// <summary>
		/// This function returns a list of categories for this document.
		/// </summary>
		protected override List<string> InitialCategories
		{
			// Every instance returns the same static list; it is null until InitializeCategoryInfo
			// has run.
			get { return lstCategory; }
		}

		#region Simulation control
		/// <summary>
		/// Set by the static constructor and read through SimulationConfigurationName.
		/// </summary>
		static string g_strSimulationConfiguration = null;
		/// <summary>
		/// Name of simulation configuration information of SubSystem.
		/// </summary>
		private static string SimulationConfigurationName
		{
			get { return g_strSimulationConfiguration; }
		}
		#region IInterfaceSupport Members

		/// <summary>
		/// Both explicit interface members forward to virtual members, so a derived document can
		/// change them by overriding those members.
		/// </summary>
		InterfaceManager IInterfaceSupport.Interfaces
		{
			get { return Interfaces; }
		}

		void IInterfaceSupport.Initialize()
		{
			InitializeInterface();
		}

		protected virtual InterfaceManager Interfaces
		{
			// Null when the holder is missing, or when InitializeInterface has not run yet.
			get { return m_itfMgr == null ? null : m_itfMgr.Object; }
		}

		/// <summary>
		/// A derived document returns true to stop ReAssemblyImpl from calling BindInterface on
		/// each container.
		/// </summary>
		protected virtual bool SkipBindInterfaceWhenOpen
		{
			get { return false; }
		}

		protected virtual void InitializeInterface()
		{
			// Replaces whatever manager the holder had with a new, empty one; ClearDocument later
			// destroys it.
			m_itfMgr.Object = new InterfaceManager();
		}
		#endregion
		#endregion

		#region I/O

		/// <summary>
		/// The plain save path writes the full layout, including entities and configurations.
		/// </summary>
		protected override void SaveTemplateBasedXml(XmlWriter writer)
		{
			SaveTemplateBasedXml(writer, false);
		}

		/// <summary>
		/// Write order: the base content, then a Version element with "2.0", then one section per
		/// category. Each WriteCategoryToXml call pairs a category with an element name; for
		/// example, category "Body" goes under "RigidBody" and "Region" under "ContactGeometry".
		/// With bAssembly true only design variables are written. Errors are shown in a message box
		/// and not rethrown.
		/// </summary>
		protected void SaveTemplateBasedXml(XmlWriter writer, bool bAssembly)
		{
			try
			{
				base.SaveTemplateBasedXml(writer);
				// The Version element lets ReadVersion tell these files apart from older ones,
				// which it reports as "1.0".
				WriteVersion(writer, "2.0");

				WriteCategoryToXml("DesignVariable", "DesignVariable", writer);
				if (bAssembly == false)
				{
					WriteCategoryToXml("DesignPoint", "DesignPoint", writer);

					WriteCategoryToXml("Body", "RigidBody", writer);
					WriteCategoryToXml("NodalBody", "FEBody", writer);
					WriteCategoryToXml("Coupler", "Coupler", writer);
					WriteCategoryToXml("Force", "Force", writer);
					WriteCategoryToXml("Contact", "Contact", writer);
					WriteCategoryToXml("Region", "ContactGeometry", writer);
					WriteCategoryToXml("Spline", "Spline", writer);
					WriteCategoryToXml("String", "String", writer);
					// Configurations are written after all entities. This lets the loader resolve
					// disabled-entity names with Find once the entities exist.
					WriteDisableEntity(writer);
				}
				// Moves every visible interface to the hidden layer, as HideObjectInReading also
				// does on load.
				HideObjectInReading();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void LoadTemplateBasedXml(XmlReader reader)
		{
			LoadTemplateBasedXml(reader, false);
		}

		/// <summary>
		/// Reads the categories in a fixed order that mirrors the save order. Each category is read
		/// inside its own try, so a failure in one category shows a message and the next one is
		/// still read. A failure outside those blocks, such as in the base read or the version
		/// read, aborts the rest and is shown by the outer catch.
		/// </summary>
		protected void LoadTemplateBasedXml(XmlReader reader, bool bAssembly)
		{
			try
			{
				base.LoadTemplateBasedXml(reader);

				// This must come straight after the base read, because ReadVersion checks whether
				// the very next element is Version.
				ReadVersion(reader);

				try { ReadCategoryXml("DesignVariable", "DesignVariable", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("DesignPoint", "DesignPoint", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("DesignFrame", "DesignFrame", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				// Matches the save side, which writes category "Body" under the "RigidBody"
				// element.
				try { ReadCategoryXml("Body", "RigidBody", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("NodalBody", "FEBody", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Joint", "Joint", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Coupler", "Coupler", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Force", "Force", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Contact", "Contact", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				// The save side writes category "Region" under this element, so the data lands in
				// category "ContactGeometry" here. PostOpenDocument later moves that list back
				// under "Region".
				try { ReadCategoryXml("ContactGeometry", "ContactGeometry", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Function", "Function", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Spline", "Spline", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Array", "Array", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("UserSubroutine", "UserSubroutine", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("VariableEq", "VariableEq", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Differential1", "Differential1", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Differential2", "Differential2", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("Material", "Material", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("FEConstraint", "FEConstraint", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
				try { ReadCategoryXml("String", "String", reader); }
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }

				// Configurations are read only for a full document, matching the write side, which
				// skips them for assemblies.
				if (bAssembly == false)
					ReadDisableEntity(reader);

				try
				{
					HideObjectInReading();
					// Swaps nodal-body assemblies only when new file paths were queued; with empty
					// lists CheckAssembly returns false and nothing changes.
					ReAssembleForChangeAssembly(ChangeAssemblyType.NodalBody);
				}
				catch (Exception ex) { MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error); }

				ObjectBase objGround = Find("/Ground");
				if (objGround != null)
				{
					// Formats the ground key as upper-case hex with a 0x prefix; for example, key
					// 255 becomes "0xFF".
					string key = "0x" + ((ulong)objGround.Key).ToString("X");

					// Tells all listeners that the ground and its children were updated, using the
					// hex key as the event text.
					raise_OnChildUpdatedAll(objGround.Key, new DocumentEventArgs(key));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// When a document is being opened, all visible entities are hidden. And then Operator implements showing them.
		/// </summary>
		protected override void HideObjectInReading()
		{
			// Does nothing when no manager exists. Interfaces that do not implement IVisible keep
			// their layer.
			if (Interfaces == null)
				return;

			if (Interfaces.Interfaces != null)
			{
				foreach (IInterface h in Interfaces.Interfaces)
				{
					IVisible visible = h as IVisible;
					if (visible != null)
					{
						visible.Layer = this.LayerManager.HiddenLayer;
					}
				}
			}
		}
		/// <summary>
		/// A SwitchableBody is written even in cases where the base rule would skip it; every other
		/// object follows the base rule.
		/// </summary>
		protected override bool SkipObjectInWriting(ObjectBase obj)
		{
			if (obj is SwitchableBody)
				return false;

			return base.SkipObjectInWriting(obj);
		}
		/// <summary>
		/// Version information of Template-based xml file is updated.
		/// </summary>
		private void WriteVersion(XmlWriter writer, string strVersion)
		{
			// Produces <Version>value</Version> at the writer's current position.
			writer.WriteElementString("Version", strVersion);
		}

		/// <summary>
		/// Read Version information that is from the specified reader.
		/// </summary>
		private void ReadVersion(XmlReader reader)
		{
			// When the element is absent the reader is not advanced, and the file is treated as
			// version "1.0".
			if (reader.IsStartElement(@"Version") == false)
			{
				m_strVersionForTemplateXml = "1.0";
				return;
			}
			m_strVersionForTemplateXml = reader.ReadElementString(@"Version");
		}
		/// <summary>
		/// Not serialized; it stays null until ReadVersion runs and is exposed read-only through
		/// TemplateXmlVersion.
		/// </summary>
		[NonSerialized]
		private string m_strVersionForTemplateXml = null;

		/// <summary>
		/// Specify the version data of the xml file.
		/// </summary>
		public string TemplateXmlVersion
		{
			get { return m_strVersionForTemplateXml; }
		}

		/// <summary>
		/// The entities are written into the specified writer.
		/// </summary>
		private void WriteDisableEntity(XmlWriter writer)
		{
			// Layout: a Configurations element with active and count attributes, holding one
			// Configuration element per configuration. Each of those has name and count attributes
			// and one DisabledEntity element per disabled entity, containing the entity's full
			// name.
			writer.WriteStartElement(@"Configurations");
			writer.WriteAttributeString(@"active", this.ActiveSimulationConfiguration.ConfigName);
			writer.WriteAttributeString(@"count", this.Configurations.Length.ToString());

			foreach (IXRANEX.Managed.Simulation.Configuration config in this.Configurations)
			{
				writer.WriteStartElement(@"Configuration");
				writer.WriteAttributeString(@"name", config.ConfigName);
				// The count skips null entries, just as the writing loop below does, so the count
				// equals the number of DisabledEntity elements. For example, entries [A, null, B]
				// give count 2.
				int iCount = 0;
				foreach (ObjectBase obj in config.DisableEntities)
				{
					if (obj == null)
						continue;

					iCount++;
				}
				writer.WriteAttributeString("count", iCount.ToString());

				foreach (ObjectBase obj in config.DisableEntities)
				{
					if (obj == null)
						continue;

					INamed nameObj = obj;
					// The full name is written so that Find can resolve the entity when the file
					// is read back.
					writer.WriteElementString(@"DisabledEntity", nameObj.FullName);
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
		/// <summary>
		/// The entities is read from the specified reader.
		/// </summary>
		private void ReadDisableEntity(XmlReader reader)
		{
			reader.MoveToContent();

			// The active configuration and the configuration array are kept so the catch block can
			// put them back if reading fails after the old configurations were cleared.
			IXRANEX.Managed.Simulation.Configuration savedActiveConfig = this.ActiveSimulationConfiguration;
			IXRANEX.Managed.Simulation.Configuration[] savedConfigs = this.Configurations;

			// Read.
			try
			{
				// "<Configurations>" tag is required.
				if (reader.Name != "Configurations")
					reader.ReadStartElement("Configurations");

				// Attribute "active".
				reader.MoveToAttribute("active");
				// ReadAttributeValue moves onto the attribute text, so Value then holds the
				// attribute's value.
				reader.ReadAttributeValue();
				string strActiveConfigName = reader.Value;
				// Attribute "count".
				reader.MoveToAttribute("count");
				reader.ReadAttributeValue();
				// A missing or non-numeric count throws here, and the catch leaves the existing
				// configurations in place.
				int configCount = System.Convert.ToInt32(reader.Value);

				reader.MoveToElement();
				// Moves to the first Configuration child so the loop starts on it.
				reader.ReadToDescendant("Configuration");

				List<IXRANEX.Managed.Simulation.Configuration> newConfigList = new List<IXRANEX.Managed.Simulation.Configuration>();
				for (int iConfig = 0; iConfig < configCount; ++iConfig)
				{
					// "Name" Attribute.
					reader.MoveToAttribute("name");
					reader.ReadAttributeValue();
					string strConfigName = reader.Value;
					// Each configuration read from the file is cloned from the existing
					// configuration at the same index and given the saved name. The document
					// therefore needs at least as many configurations as the file lists; otherwise
					// the index fails and the catch block runs.
					IXRANEX.Managed.Simulation.Configuration newConfig = savedConfigs[iConfig].Clone(strConfigName);

					// "Count" Attribute.
					reader.MoveToAttribute(@"count");
					reader.ReadAttributeValue();
					int count = System.Convert.ToInt32(reader.Value);

					reader.MoveToElement();
					// Each listed entity is looked up by full name and disabled both in the new
					// configuration and in the document through UpdateEnable.
					reader.ReadToDescendant(@"DisabledEntity");
					for (int i = 0; i < count; i++)
					{
						string strEntityName = reader.ReadElementString();
						ObjectBase obj = Find(strEntityName);

						newConfig.SetEnable(obj, false);
						UpdateEnable(obj, false);

						// Stops early when the file has fewer DisabledEntity elements than its
						// count says.
						if (reader.ReadToNextSibling(@"DisabledEntity") == false)
							break;
					}

					newConfigList.Add(newConfig);
					// Stops early when the file has fewer Configuration elements than the outer
					// count says.
					if (reader.ReadToNextSibling(@"Configuration") == false)
						break;

				}
				// Existing configurations are removed only after every configuration has been
				// parsed, so a parsing error leaves them untouched.
				ClearConfiguration();

				foreach (IXRANEX.Managed.Simulation.Configuration config in newConfigList)
				{
					AddConfiguration(config);
				}

				// The active configuration is chosen by name. If no configuration has that name,
				// this loop changes nothing.
				foreach (IXRANEX.Managed.Simulation.Configuration config in this.Configurations)
				{
					if (config.ConfigName == strActiveConfigName)
					{
						this.ActiveSimulationConfiguration = config;
						break;
					}
				}
			}
			catch (Exception)
			{
				// An empty configuration list means the failure came after ClearConfiguration and
				// before any AddConfiguration, so the saved array and the saved active
				// configuration are put back.
				if (Configurations.Length == 0)
				{
					this.Configurations = savedConfigs;
					this.ActiveSimulationConfiguration = savedActiveConfig;
				}

				// Skips leftover whitespace so the reader rests on the next content node.
				if (reader.NodeType == XmlNodeType.Whitespace)
					reader.MoveToContent();
			}
		}

		/// <summary>
		/// This is called for CAD import only.
		/// </summary>
		public override string CheckMassPropForCADImport()
		{
			// Returns an empty string when there is no import list, when no body has zero volume,
			// or when an exception occurs. Otherwise it returns a formatted message naming the
			// zero-volume bodies. Entries that are not SolidBody, or that lack a property, are
			// dropped from the list as a side effect.
			try
			{
				// The list may be null depending on the input file; skip in that case.
				// imports files are Model_Based:OK, Template_Based:OK
				if (m_lstCADImportBodyForCheckMass != null)
				{
					// 質量計算のエラーの場合はBodyを制御不可にするため、
					// エラー名前リスト。
					List<string> lstName = new();

					// SolidBodyでない場合は対象から外すため、
					// 対象外リスト。
					List<ObjectBase> lstExcludeObj = new();

					foreach (ObjectBase obj in m_lstCADImportBodyForCheckMass)
					{
						SolidBody solid = obj as SolidBody;
						// Entries without a usable property are only collected here; they are
						// removed after the loop, because changing the list inside its own foreach
						// would throw.
						if (solid == null || (solid != null && solid.Property == null))
						{
							lstExcludeObj.Add(obj);
							continue;
						}

						// 0の場合
						if (0 == solid.Property.Volume)
						{
							lstName.Add(solid.Name);

							// ここでも無効にするよう変更
							solid.Enabled = false;
							this.UpdateEnable(solid, false);
						}
					}

					foreach (ObjectBase obj in lstExcludeObj)
						m_lstCADImportBodyForCheckMass.Remove(obj);


					if (lstName.Count != 0)
					{
						string strNames = string.Empty;
						foreach (string strName in lstName)
							strNames += strName + ", ";

						// Names are joined with ", " and the trailing two characters are cut; for
						// example, A and B build "A, B, ", which becomes "A, B".
						string strMessage = string.Format(Resource.GetText("ID_MSG_NotVolumnCore"), strNames.Substring(0, strNames.Length - 2));
						return strMessage;
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}

			return string.Empty;
		}
		/// <summary>
		/// Throws for a null or empty builder array. Otherwise it creates one SolidBody per builder
		/// and keeps the new bodies in the import list.
		/// </summary>
		protected override void ImportCADBody(Managed.CAD.BuilderImport[] arBuild)
		{
			if (arBuild == null)
				throw new Exception(Resource.GetText("ID_MSG_BuilderArrayIsNull"));

			else if (0 >= arBuild.Length)
				throw new Exception(Resource.GetText("ID_MSG_CountOfBuilderArrayIsZero"));

			// Works out the digit count for generated body names, with a minimum of 3. For
			// example, 5 builders give log10 ≈ 0.70, which becomes 0 + 1 = 1 and is raised to 3;
			// 1500 builders give ≈ 3.18, which becomes 3 + 1 = 4.
			int nNumFigure = 0;
			// Log( Count ) = nNumFigure
			double dLogCount = Math.Log10(arBuild.Length);
			nNumFigure = (int)dLogCount;
			// Log( Count ) = nNumFigure + 1
			if (0 != dLogCount % 10.0)
				nNumFigure += 1;
			else if (0 == dLogCount % 10.0 && 0== dLogCount)
				nNumFigure = 1;

			if (3 > nNumFigure)
				nNumFigure = 3;

			// A fresh list replaces any earlier one, so the mass check and GetImportCADBody see
			// only this import's bodies.
			this.m_lstCADImportBodyForCheckMass = new List<ObjectBase>();

			Unit docUnit = GetCopyOfUnit();
			Unit kernelUnit = GetCopyOfKernelUnit();
			Unit.ConvertFactor factor = new Unit.ConvertFactor(kernelUnit, docUnit);

			factor.Dispose();

			docUnit.Dispose();
			kernelUnit.Dispose();

			// Base name used when a CAD body carries no usable name of its own.
			string strName = Resource.GetText("ID_NAME_ImportedSolidBodyCore");
			// The index advances only when a generated name is actually used, so unnamed bodies
			// are numbered one after another.
			int ikey = 1;

			// The global skip flag stays set during bulk creation, and the finally block clears it
			// even if a body fails partway through.
			IXRANEX.Managed.Expression.g_bSkipUpdate = true;
			try
			{
				foreach (Managed.CAD.BuilderImport builderImport in arBuild)
				{
					Managed.CAD.Body cad = new Managed.CAD.Body(builderImport);

					string strImportedName = INamedImpl.GetImportedCADBodyName(this, builderImport.NameAttribute, false);
                    // Falls back to a new entity name made from the base name, the digit count and
                    // the running index.
                    if ( string.IsNullOrEmpty(strImportedName)) strImportedName = GetNewEntityName(strName, true, nNumFigure, ikey++); // for duplicate name check

					SolidBody pSolidBody = new SolidBody(strImportedName, cad);
					// The body is initialized with the document's initial conversion factor and
					// starts as a Density mass-property type. The later loop switches it to Solid.
					pSolidBody.Initialize(this.InitialConvertFactor);
					SolidBodyProperty prop = pSolidBody.Property;
					prop.SolidPropertyType = SolidBodyProperty.MassPropertyType.Density;

					Add(pSolidBody);
					m_lstCADImportBodyForCheckMass.Add(pSolidBody);
				}
			}
			finally
			{
				IXRANEX.Managed.Expression.g_bSkipUpdate = false;
			}

			// Any active CAD kernel session is updated before materials are applied to the new
			// bodies.
			if (Managed.CAD.Kernel.DoingSession())
				Managed.CAD.Kernel.UpdateSession();

			{
				// The same default material goes to every imported body. An entry that is not a
				// SolidBody, or a missing default material, throws after all bodies have already
				// been added to the document.
				Material.IMaterial pIso = GetDefaultMaterial();

				foreach (ObjectBase obj in m_lstCADImportBodyForCheckMass)
				{
					SolidBody pSolidBody = obj as SolidBody;
					if (pSolidBody == null)
						throw new Exception(@"The imported body can not be converted to SolidBody.");
					
					if (pIso == null) 
						throw new Exception(@"The ISO Maerial is null.");

					// Set body's color by marterial.
					pSolidBody.Property.SolidPropertyType = SolidBodyProperty.MassPropertyType.Solid;
					pSolidBody.Property.Geometry.Material = pIso;
					pSolidBody.Property.Geometry.PrepareFacesWithColor();
				}
			}
		}
		/// <summary>
		/// The replaceable information is gotten from CAD importer arBuilder and setting a BodyGeometry cad new body.
		/// </summary>
		public override void ReplaceCADBody(Managed.CAD.BuilderImport[] arBuilder)
		{
			// Replacement data is computed once and applied to each SolidBody geometry and to
			// every geometry of a Ground in the Body category. The base replacement runs last.
			List<Managed.CAD.Body.ReplaceCADInfo> lstReplaceableInfo = GetReplaceableInfo(arBuilder);

			foreach (ObjectBase obj in this["Body"])
			{
				if (obj is SolidBody)
					(obj as SolidBody).Property.Geometry.ReplaceCAD(lstReplaceableInfo);

				else if (obj is Ground)
				{
					foreach (Managed.CAD.Body geom in (obj as Ground).Property.Geom)
					{
						geom.ReplaceCAD(lstReplaceableInfo);
					}
				}
			}

			base.ReplaceCADBody(arBuilder);
		}
		/// <summary>
		/// The name attributes established as CAD BodyGeometry are returned through the lstName variable.
		/// </summary>
		public override void GetCADBodyNameAttribute(ref List<string> lstName)
		{
			// Names are collected from SolidBody geometries and from every Ground geometry. Each
			// name is prefixed with the owning entity's full name and the name separator.
			foreach (ObjectBase obj in this["Body"])
			{
				if (obj is SolidBody)
				{
					(obj as SolidBody).Property.Geometry.GetCADGeomNameAttribute(INamedImpl.GetFullName(obj) + INamedImpl.NameSeperator, ref lstName);
				}

				else if (obj is Ground)
				{
					foreach (Managed.CAD.Body geom in (obj as Ground).Property.Geom)
					{
						geom.GetCADGeomNameAttribute(INamedImpl.GetFullName(obj) + INamedImpl.NameSeperator, ref lstName);
					}
				}
			}
		}

		/// <summary>
		/// When creating a newly created SolidBody, the newly created SolidBody is returned as a list.
		/// </summary>
		public override List<ObjectBase> GetImportCADBody()
		{
			// Returns the field itself, so it is null when no import ran in this session.
			return m_lstCADImportBodyForCheckMass;
		}

		/// <summary>
		/// This function get references from sub-system and rebuild sub system for Nodal body
		/// </summary>		
		protected override bool ReAssemblyImpl(ObjectBase ob)
		{
			// Rebuilds a container's references against a fresh instantiation of its assembly,
			// reusing old references by name where it can. Returns false when the base refuses,
			// when the object is not an InstanceContainer, or when an exception occurs.
			try
			{
				if (base.ReAssemblyImpl(ob) == false)
					return false;

				// Duplicate references are removed before names are matched below.
				if (ob is IChangableAssembly)
					( ob as IChangableAssembly ).RemoveDuplicatedReference();

				InstanceContainer pInsCon = ob as InstanceContainer;
				if (pInsCon == null)
					return false;

				if (SkipBindInterfaceWhenOpen == false)
					pInsCon.BindInterface();

				// mass properties may not calculated for error.
				if (ob is AssembledBody ab)
				{
					// The flag is cleared even when the recalculation throws; the outer catch then
					// returns false.
					if (ab.PropertyOfAssembledBody.FailedRecalcMassOnDeserialization)
					{
						try
						{
                            ab.PropertyOfAssembledBody.RecalcMassProperty();
						}
						finally
						{
                            ab.PropertyOfAssembledBody.FailedRecalcMassOnDeserialization = false;
						}
					}
				}
				
				// Starts as every old reference and ends as the set to destroy: old references
				// that were replaced, plus new ones made unneeded because an old one was kept.
				List<Reference> lstOldRef = new List<Reference>();
				lstOldRef.AddRange(pInsCon.Instance.References);

				{
					LinkedList<Reference> lstNewRef = pInsCon.Instance.Assembly.Instantiate();
					int i = 0;
					bool bNewAssm = true;
					Reference pNewRef = null;
					bool bChangedImportFileReference = false;

					// When two new references share a name, the first one wins.
					Dictionary<string, Reference> dicName = new Dictionary<string, Reference>();
					foreach (Reference refObj in lstNewRef)
					{
						if (!dicName.ContainsKey(refObj.Name))
							dicName.Add(refObj.Name, refObj);
					}
                    
					Dictionary<string, Reference> dicNameOld = new Dictionary<string, Reference>();
					foreach (Reference refObj in lstOldRef)
					{
						// Old references without a name are never reused, so they stay in the
						// destroy list.
						if (refObj.Name == null || dicNameOld.ContainsKey(refObj.Name))
							continue;

						dicNameOld.Add(refObj.Name, refObj);
					}

					// Every new name fills exactly one slot on every branch below, so the array
					// ends fully filled.
					Reference[] arr = new Reference[dicName.Count];
					foreach (string strName in dicName.Keys)
					{
						bNewAssm = true;
						try
						{
							if (dicNameOld.ContainsKey(strName))
							{
								//if the referenced body is NodalBody changed, and old reference is a NodalBody (for registering Reference Binding)
								if ((!typeof(IGapSupport).IsInstanceOfType(dicNameOld[strName]) && typeof(IGapSupport).IsInstanceOfType(dicName[strName]))
									|| (!typeof(IGapTarget).IsInstanceOfType(dicNameOld[strName]) && typeof(IGapTarget).IsInstanceOfType(dicName[strName])))
								{
									pNewRef = dicName[strName];
								}
								else
								{
									pNewRef = dicNameOld[strName];
									lstOldRef.Remove(dicNameOld[strName]);
									lstOldRef.Add(dicName[strName]);
								}
								bNewAssm = false;
							}
							else
							{
								// A name that has no old match is checked against the assembly's
								// original document. An ISO material carrying the
								// AttributeNotDeleteFromNavigator attribute uses its new reference
								// without counting as a changed import.
								Document3D pDoc = pInsCon.Instance.Assembly.OriginalDocument;

								Material.ISO pIso = pDoc.Find(strName) as Material.ISO;
								if (pIso != null)
								{
									if (pIso.Attributes.ContainsKey(@"AttributeNotDeleteFromNavigator"))
									{
										pNewRef = dicName[strName];
										bNewAssm = false;
									}
								}
								//When the Reference created from parameters have diffrent name between original document and current document
								//because the Reference record name of original document in DNA
								else if ( strName.Contains("/parameter#") )
								{
									// Parameter references take the new object but skip the
									// bChangedImportFileReference flag.
									arr[i++] = dicName[strName];
									continue;
								}
							}
						}
						catch (Exception)
						{
							bNewAssm = true;
						}

						if (bNewAssm == true)
						{
							// A new reference with no counterpart marks the import as changed,
							// which sets ChangeReference after the loop.
							arr[i++] = dicName[strName];
							bChangedImportFileReference = true;

							string strNewFilePath = dicName[strName].Prototype.Document.FilePath;
						}
						else
						{
							arr[i++] = pNewRef;
						}
					}
					if (bChangedImportFileReference == true)
						ChangeReference = true;

					// References whose objects sit on the default hidden layer are moved to this
					// document's hidden layer; ReverseVisible is switched on only around that
					// check.
					string strModelCore = LayerManager.GetDefaultHiddenLayerName();
					//restore visibility of references
					for (int n = 0; n < arr.Length; n++)
					{
						IVisible refVisible = arr[n];
						IVisible refObjVisible = arr[n].Object as IVisible;

						//visibility can not get until reference is reversed
						if (refVisible != null && refObjVisible != null)
						{
							arr[n].ReverseVisible = true;
							if (refObjVisible.Layer != null && refObjVisible.Layer.Name == strModelCore)
								refVisible.Layer = this.LayerManager.HiddenLayer;
							arr[n].ReverseVisible = false;
						}
					}

					// The new array is installed before the leftover references are destroyed.
					pInsCon.Instance.References = arr;
					foreach (Reference refObj in lstOldRef)
						refObj.DestroyObject();

					// When anything was destroyed, the original document's Modified flag is reset.
					if (lstOldRef.Count != 0)
						pInsCon.Instance.Assembly.OriginalDocument.Modified = false;
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
				return false;
			}
		}
		/// <summary>
		/// The interface tale is initializing.
		/// </summary>
		public override void ReInitInterfaceForAssembly()
		{
			// For each linked assembly, scans its document's subsystems and reinitializes the
			// interface table of those instantiated from this document. Every entry in that
			// category is cast straight to SubSystem.
			foreach (Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None> assm in m_lstAssem)
			{
				Document3D doc = (Document3D)assm.Object.Document;
				IEnumerable<ObjectBase> iter = doc["SubSystem"];
				foreach (ObjectBase obj in iter)
				{
					SubSystem pSub = (SubSystem)obj;
					if (pSub.Instance.Assembly.OriginalDocument == this)
					{
						pSub.InitInterfaceTable();
					}
				}
			}
		}

		/// <summary>
		/// Get Reference, if a given object is SubSystem, AssembledBody or NodalBody
		/// </summary>
		public override void GetReference(ObjectBase obSub, ref List<Reference> lstRef, ref List<ObjectBase> lstOther)
		{
			// Appends to the caller's lists. An AssembledBody also adds its center marker to
			// lstOther. The nodal-body type is resolved by assembly-qualified name at run time.
			if (obSub is SubSystem)
			{
				SubSystem pSub = (SubSystem)obSub;
				lstRef.AddRange(pSub.Instance.References);
			}
			else if (obSub is AssembledBody)
			{
				AssembledBody pASub = (AssembledBody)obSub;
				lstRef.AddRange(pASub.Instance.References);
				lstOther.Add(pASub.PropertyOfAssembledBody.CenterMarker);
			}
			else if (Type.GetType("IXRANEX.Managed.DAFUL.FE.NodalBody,VMFE").IsInstanceOfType(obSub))
			{
				InstanceContainer pNodal = (InstanceContainer)obSub;
				lstRef.AddRange(pNodal.Instance.References);
			}
		}

		/// <summary>
		/// Get document, if a given object is SubSystem, AssembledBody or NodalBody
		/// </summary>
		public override void GetReferDocument(ref List<Document3D> lstDocument)
		{
			try
			{
				// Appends the original document of every instanced subsystem, assembled body and
				// nodal body; duplicates are not removed. On an exception the list keeps what was
				// added before it.
				IEnumerable<ObjectBase> iter = this["SubSystem"];
				foreach (ObjectBase obj in iter)
				{
					SubSystem pSub = obj as SubSystem;
					if (pSub.Instance != null && pSub.Instance.Assembly != null)
						lstDocument.Add(pSub.Instance.Assembly.OriginalDocument);
				}

				iter = this["Body"];
				foreach (ObjectBase obj in iter)
				{
					AssembledBody pBody = obj as AssembledBody;
					if (pBody != null && pBody.Instance != null && pBody.Instance.Assembly != null)
						lstDocument.Add(pBody.Instance.Assembly.OriginalDocument);
				}

				iter = this["NodalBody"];
				foreach (ObjectBase obj in iter)
				{
					InstanceContainer pInstanceContainer = obj as InstanceContainer;
					if (pInstanceContainer != null && pInstanceContainer.Instance != null && pInstanceContainer.Instance.Assembly != null)
						lstDocument.Add(pInstanceContainer.Instance.Assembly.OriginalDocument);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Return the string, SIG_SCGeneral.
		/// </summary>
		public override string GetSimulationConfigurationType()
		{
			// Returns the same resource string that the static constructor stores as the
			// configuration name.
			return Properties.Resources.SIG_SCGeneral;
		}

		#endregion
		/// <summary>
		/// The override is set through the write-only property below. It is not serialized, so it
		/// is null after a load until someone sets it.
		/// </summary>
		public override SessionOverride DocumentSessionOverride
		{
			get { return m_override; }
		}

		[NonSerialized]
		private SessionOverride m_override = null;
		public SessionOverride SetDocumentSessionOverride
		{
			set { m_override = value; }
		}


		/// <summary>
		/// This document is cleared.
		/// </summary>
		protected override void ClearDocument()
		{
			// Extra configurations are asked to destroy themselves before the base clears the
			// document. The interface manager is destroyed afterwards.
			foreach (IXRANEX.Managed.Simulation.Configuration config in Configurations)
			{
				if (config != null && config.ExtraConfigs != null)
					config.ExtraConfigs.LinkRequestDestroy(null, null);
			}

			base.ClearDocument();

			if (m_itfMgr.Object != null)
				m_itfMgr.Object.DestroyObject();
		}

		/// <summary>
		/// This function returns the whole translation information of the physical element because sub-system is layered.
		/// </summary>
		public TMatrix GetTransformationOfGlobal(ObjectBase ob)
		{
			// Tries each top-level subsystem in turn, starting from a fresh matrix times that
			// subsystem's transformation, and searches its nested subsystems depth-first. It
			// returns the product on the first hit. For example, subsystem S1 with T1 holding
			// nested S2 with T2 that holds the object gives T1*T2. If nothing matches, it returns
			// a fresh matrix.
			TMatrix matT = new TMatrix();

			IEnumerable<ObjectBase> iter = this["SubSystem"];
			foreach (ObjectBase obj in iter)
			{
				SubSystem sub = obj as SubSystem;

				// check.
				if (ob is Reference && !sub.Instance.ContainsReference(ob as Reference))
					continue;
				matT *= sub.Instance.Transformation.TransformationMatrix;

				if (GetTransformationOfGlobalImpl(sub, ob, ref matT) == true)
					return matT;

				matT = new TMatrix();
			}

			return matT;
		}

		/// <summary>
		/// This function returns the whole translation information of the physical element because sub-system is layered.
		/// </summary>
		private bool GetTransformationOfGlobalImpl(SubSystem sub, ObjectBase ob, ref TMatrix matT)
		{
			// Searches nested subsystems of the original document before checking this level, so
			// the deepest owner supplies the full product.
			Document3D doc = sub.Instance.Assembly.OriginalDocument;

			if (doc != null)
			{
				IEnumerable<ObjectBase> iter = doc["SubSystem"];
				foreach (ObjectBase obj in iter)
				{
					SubSystem pSub = obj as SubSystem;

					// matTTemp holds the product from before the child's factor and is put back
					// when that branch finds nothing.
					TMatrix matTTemp = matT;
					matT *= pSub.Instance.Transformation.TransformationMatrix;

					if (GetTransformationOfGlobalImpl(pSub, ob, ref matT) == true)
						return true;

					matT = matTTemp;
				}
			}

			// A Reference is matched through its prototype, since the instance is searched for the
			// underlying object.
			if (ob is Reference)
				ob = (ob as Reference).Prototype;

			ObjectBase pRef = sub.Instance.FindReferenceWithObject(ob);
			if (pRef != null)
				return true;
			return false;
		}

		#region Save and Open for nodal body.
		[Obsolete]
		public string ChangeNewFilePath { get; set; }

		[Obsolete]
		public string ChangeOldFilePath { get; set; }

		/// <summary>
		/// Parallel to ChangeOldFilePaths: entry i here is the new file that replaces entry i
		/// there.
		/// </summary>
		public List<string> ChangeNewFilePaths 
		{ 
			get => m_lstChangeNewFilePaths;
			set => m_lstChangeNewFilePaths = value; 
		}

		public List<string> ChangeOldFilePaths 
		{ 
			get => m_lstChangeOldFilePaths;
			set => m_lstChangeOldFilePaths = value; 
		}
		[NonSerialized]
		private List<string> m_lstChangeNewFilePaths = null;
		
		[NonSerialized]
		private List<string> m_lstChangeOldFilePaths = null;

		/// <summary>
		/// For each queued path pair, opens the new file, collects the old instances built from the
		/// old file, and checks that every old entity name exists in the new document. Returns
		/// false when nothing is queued, a file cannot be opened, a name is missing, or an
		/// exception occurs. The finally block empties both path lists in every case, so a queued
		/// change is attempted only once.
		/// </summary>
		private bool CheckAssembly(ChangeAssemblyType assmType, ref List<Document3D> lstNewDocMesh, ref List<Instance> lstOldInstance)
		{
			if (ChangeNewFilePaths.Count != 0)
			{
				try
				{
					lstNewDocMesh = new List<Document3D>();
					lstOldInstance = new List<Instance>();

					string strName = string.Empty;
					if (assmType == ChangeAssemblyType.SubSystem)
						strName = "SubSystem";
					else if (assmType == ChangeAssemblyType.NodalBody)
						strName = "NodalBody";

					int ilen = ChangeNewFilePaths.Count;

					for (int i = 0; i < ilen; i++)
					{
						Document3D pNewDoc = (Document3D)Document.Open(ChangeNewFilePaths[i], false);
						if (pNewDoc == null)
							return false;

						Document3D pOldDocCore = null;
						IEnumerable<ObjectBase> iterOld = this[strName];
						foreach (ObjectBase obj in iterOld)
						{
							IChangableAssembly changable = obj as IChangableAssembly;
							// Every matching instance is collected, but pOldDocCore ends up as the
							// changed document of the last match.
							if (changable.FilePath == ChangeOldFilePaths[i])
							{
								pOldDocCore = changable.ChangedDocument as Document3D;
								InstanceContainer insCon = obj as InstanceContainer;
								lstOldInstance.Add(insCon.Instance);
							}
						}

						//file reference and Entity satisfied by substituting the binding key for each.
						Dictionary<string, ObjectBase> dicCore = new Dictionary<string, ObjectBase>();
						IEnumerable<string> iterDocCate = pOldDocCore.Categories;
						foreach (string strCategory in iterDocCate)
						{
							IEnumerable<ObjectBase> iterDoc = pOldDocCore[strCategory];
							foreach (ObjectBase objoldcore in iterDoc)
							{
								INamed nameObj = objoldcore;
								if (nameObj != null)
									dicCore.Add(nameObj.Name, objoldcore);

								IHasSubChangableEntity subChanageEntity = objoldcore as IHasSubChangableEntity;
								if (subChanageEntity != null)
									subChanageEntity.GetSubChangableEntity(dicCore);
							}
						}

						Dictionary<ObjectBase, ChangeRefData> dicOldBinding = new Dictionary<ObjectBase, ChangeRefData>();
						IEnumerable<string> iterCate = pNewDoc.Categories;
						foreach (string strCategory in iterCate)
						{
							IEnumerable<ObjectBase> iter = pNewDoc[strCategory];
							foreach (ObjectBase obj in iter)
							{
								INamed nameObj = obj;
								if (nameObj != null)
								{
									string strDocCore = nameObj.Name;
									// Each matched name is removed from dicCore, so afterwards
									// dicCore holds only old entities with no counterpart in the
									// new file.
									if (dicCore.ContainsKey(strDocCore))
									{
										ChangeRefData oldBinding = new ChangeRefData();
										oldBinding.OldLink = dicCore[strDocCore].UntypedEventCore;
										oldBinding.NewLink = obj.UntypedEventCore;

										dicOldBinding.Add(dicCore[strDocCore], oldBinding);
										dicCore.Remove(strDocCore);
									}
								}

								IHasSubChangableEntity subChanageEntity = obj as IHasSubChangableEntity;
								if (subChanageEntity != null)
								{
									Dictionary<string, ObjectBase> dicSubEnt = new Dictionary<string, ObjectBase>();
									subChanageEntity.GetSubChangableEntity(dicSubEnt);
									foreach (string key in dicSubEnt.Keys)
									{
										if (dicCore.ContainsKey(key))
										{
											ChangeRefData oldBinding = new ChangeRefData();
											oldBinding.OldLink = dicCore[key].UntypedEventCore;
											oldBinding.NewLink = dicSubEnt[key].UntypedEventCore;

											dicOldBinding.Add(dicCore[key], oldBinding);
											dicCore.Remove(key);
										}
									}
								}
							}
						}

						// For example, if the old file has A, B and C and the new one has A and C,
						// the message names "B" and the change is refused.
						if (dicCore.Count != 0)
						{
							string strTemp = string.Empty;
							foreach (string key in dicCore.Keys)
								strTemp += key + ", ";

							strTemp = strTemp.Substring(0, strTemp.Length - 2);

							MessageBox.Show(string.Format(Resource.GetText("ID_NotOpenMeshFileCore"), strTemp),
								Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
							return false;
						}
						else
							while (lstNewDocMesh.Count < lstOldInstance.Count)
								lstNewDocMesh.Add(pNewDoc);
					}
					return true;
				}
				catch (Exception ex)
				{
					Managed.Utility.Log.Trace(ex.Message);
					Trace.WriteLine(ex.StackTrace);
				}
				finally
				{
					this.ChangeNewFilePaths.Clear();
					this.ChangeOldFilePaths.Clear();
				}
			}
			return false;
		}

		/// <summary>
		/// Swaps each collected instance onto an assembly built from its new file and carries over
		/// dependents by reference name. Does nothing when CheckAssembly fails or finds no pairs.
		/// </summary>
		private void ReAssembleForChangeAssembly(ChangeAssemblyType assmType)
		{
			List<Document3D> lstNewDocMesh = null;
			List<Instance> lstOldInstance = null;
			if (!CheckAssembly(assmType, ref lstNewDocMesh, ref lstOldInstance))
			{
				return;
			}

			if (lstNewDocMesh.Count == 0 || lstOldInstance.Count == 0)
				return;

			int ilen = lstNewDocMesh.Count;
			for (int i = 0; i < ilen; i++)
			{
				Assembly pAssm = lstNewDocMesh[i].CreateAssembly();
				// The old original document's assembly is cleared first, because the next line
				// makes the instance point at the new assembly.
				lstOldInstance[i].Assembly.OriginalDocument.ClearAssembly();

				lstOldInstance[i].Assembly = pAssm;

				//file reference and Entity, Marker satisfied by substituting the binding key for each.
				LinkedList<Reference> lstNewRef = pAssm.Instantiate();
				Reference[] arr = new Reference[lstNewRef.Count];
				int j = 0;
				Dictionary<string, ObjectBase> dicName = new Dictionary<string, ObjectBase>();
				foreach (Reference refObj in lstNewRef)
				{
					arr[j++] = refObj;
					// Add throws if the new assembly yields two references with the same name; the
					// load path's catch reports it.
					dicName.Add(refObj.Name, refObj);
				}

				// Pairs each old reference with the same-named new one through ChangeRefData,
				// holding the old and new links.
				Dictionary<ObjectBase, ChangeRefData> dicOldBinding = new Dictionary<ObjectBase, ChangeRefData>();
				foreach (Reference refObj in lstOldInstance[i].References)
				{
					if (dicName.ContainsKey(refObj.Name))
					{
						ChangeRefData oldBinding = new ChangeRefData();
						oldBinding.OldLink = refObj.UntypedEventCore;
						oldBinding.NewLink = dicName[refObj.Name].UntypedEventCore;

						dicOldBinding.Add(refObj, oldBinding);
					}
				}

				// Both notifications carry the old and new links so dependents can rebind.
				// Listener exceptions are swallowed so every pair still gets both notifications.
				foreach (ObjectBase entObj in dicOldBinding.Keys)
				{
					try
					{
						entObj.raise_OnUpdate(dicOldBinding[entObj], new LinkEventArgs(NotifyReason.DeleteEntity));
					}
					catch (Exception) 
					{
					}
					try
					{
						entObj.raise_OnDestroy(dicOldBinding[entObj], new LinkEventArgs(NotifyReason.DeleteEntity));
					}
					catch (Exception) 
					{
					}
				}

				foreach (Reference refObj in lstOldInstance[i].References)
				{
					refObj.DestroyObject();
				}

				lstOldInstance[i].References = arr;

				// The instance's owner must be an InstanceContainer; the new references then
				// announce an attribute change and the container announces a delete-entity update.
				InstanceContainer insCon = lstOldInstance[i].Owner as InstanceContainer;
				foreach (Reference refObj in insCon.Instance.References)
				{
					refObj.raise_OnUpdate(refObj, new LinkEventArgs(NotifyReason.EntityAttributeChanged));
				}
				insCon.LinkRequestUpdate(insCon, new LinkEventArgs(NotifyReason.DeleteEntity));

				Document3D doc = insCon.Document as Document3D;

				// Refreshes the navigator for every entity in the container's document; only items
				// that return a non-null key raise a child-updated event.
				IEnumerable<string> iterCate = doc.Categories;
				foreach (string strCategory in iterCate)
				{
					IEnumerable<ObjectBase> iter = doc[strCategory];
					foreach (ObjectBase obj in iter)
					{
						INavigatorItem navObj = obj as INavigatorItem;
						if (navObj != null)
						{
							string strKey = navObj.GetModelNavigatorInformation();
							if (strKey != null)
								doc.raise_OnChildUpdated(obj, new DocumentEventArgs(strKey));
						}
					}
				}
			}
		}

		/// <summary>
		/// re assemble sub-system or nodal body
		/// </summary>
		public void ReAssembleForChangeAssembly( ChangeAssemblyType assmType, List<string> lstOldAssemblyPath, List<string> lstNewAssemblyPath )
		{
			// Copies the caller's lists, because CheckAssembly empties the path lists when it
			// finishes.
			ChangeOldFilePaths = new List<string>(lstOldAssemblyPath);
			ChangeNewFilePaths = new List<string>(lstNewAssemblyPath);
			ReAssembleForChangeAssembly( assmType );			
		}
		#endregion
		/// <summary>
		/// This function returns whether the given entity is deleted or not.
		/// </summary>
		protected override bool SkipDelete(ObjectBase obj)
		{
			// Blocks deletion when the base does, when the object is the ground's center marker,
			// or when it is any other CenterMarker.
			if (base.SkipDelete(obj))
				return true;

            // this is ground's center marker
            // so it has permission to delting, but the center marker is hidden.
            // so it need to skip delete call.
            if (obj.Document != null)
            {
                // The ground is looked up by its local name in the object's own document, not
                // necessarily this one.
                ObjectBase objGround = obj.Document.FindLocal("Ground");
                if (objGround != null)
                {
                    Ground ground = objGround as Ground;
                    ObjectBase objGroundCenterMarker = ground.Property.CenterMarker;
                    if (objGroundCenterMarker == obj)
                        return true;
                }
            }

			if (obj is CenterMarker)
				return true;

			return false;
		}
		/// <summary>
		/// Reference from SubSystemDocument
		/// </summary>
		public override ObjectBase FindObjectForSelection(ObjectBase obj, OperationTypeForSelection enType)
		{
			// A CAD body selects its owner's owner when both exist. A Reference selects its
			// instance owner when the operation type allows it. Every other object selects itself.
			if (obj is Managed.CAD.Body)
			{
				Managed.CAD.Body cad = obj as Managed.CAD.Body;
				if (cad.Owner != null && cad.Owner.Owner != null)
					return cad.Owner.Owner;

				return obj;
			}

			else if (obj is Reference)
			{
				Reference refObj = obj as Reference;
				bool bIsMakeFrame = false;
				if (enType == OperationTypeForSelection.Find)
				{
					// For Find, any reference whose instance owner is an InstanceContainer selects
					// that owner.
					bIsMakeFrame = refObj.OwnerInstance.Owner is InstanceContainer;
				}
				else if (enType == OperationTypeForSelection.MakeMesh || enType == OperationTypeForSelection.MakeDesignPoint)
				{
					try
					{
						// For MakeMesh and MakeDesignPoint, the owner is selected for mesh
						// references in nodal bodies, for any reference in a subsystem, and for
						// CAD references in assembled bodies. The nodal-body and mesh types are
						// resolved by name at run time.
						if (Type.GetType("IXRANEX.Managed.DAFUL.FE.NodalBody,VMFE").IsInstanceOfType(refObj.OwnerInstance.Owner) && Type.GetType("IXRANEX.Managed.DAFUL.FE.Mesh,VMFE").IsInstanceOfType(refObj.Prototype))
							bIsMakeFrame = true;

						else if (refObj.OwnerInstance.Owner is SubSystem)
							bIsMakeFrame = true;

						else if (refObj.OwnerInstance.Owner is AssembledBody && refObj.Prototype is Managed.CAD.Body)
							bIsMakeFrame = true;

					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex.ToString());
					}
				}

				if (bIsMakeFrame == true)
					return refObj.OwnerInstance.Owner;

				return obj;
			}

			return obj;
		}

		/// <summary>
		/// A translation body in sub is specified in case it is the body that one CAD body the translation body inside sub and/or
		/// it consists of plural CadBody in the case that it is a body that one CAD body the translation body does not have inside sub.
		/// </summary>
		public override ObjectBase FindBodyFromCADBody(ObjectBase obj)
		{
			// Returns null if any step throws.
			try
			{
				if (obj is Managed.CAD.Body)
				{
					Managed.CAD.Body cad = obj as Managed.CAD.Body;
					if (cad.Owner != null && cad.Owner.Owner != null)
						return cad.Owner.Owner;

					else
						return obj;
				}


				// Looks through the owning subsystem for a connectable reference whose SolidBody
				// geometry is this reference's prototype, or whose assembled body's original
				// document contains that prototype. The first match is returned; otherwise the
				// instance owner is.
				if (obj is Managed.CAD.ReferenceBody)
				{
					Reference refObject = obj as Reference;
					ObjectBase obOwner = refObject.OwnerInstance.Owner;
					if (obOwner is SubSystem)
					{
						SubSystem sub = obOwner as SubSystem;
						foreach (Reference r in sub.Instance.References)
						{
							ReferenceConnectable refConn = r as ReferenceConnectable;
							if (refConn == null)
								continue;

							ObjectBase ob = refConn.Prototype;
							if (ob is SolidBody)
							{
								if (refObject.Prototype != (ob as SolidBody).Property.Geometry)
									continue;
							}
							else if (ob is AssembledBody)
							{
								if (refObject.Prototype.Container != (ob as AssembledBody).Instance.Assembly.OriginalDocument)
									continue;
							}
							else continue;

							return refConn;
						}
					}
					return obOwner;
				}
				if (obj is Reference)
				{
					// Relation, design-frame and design-point references are returned unchanged.
					if (obj is IEntityRelation)
						return obj;
					if (obj is ReferenceDesignFrame)
						return obj;
					if (obj is ReferenceDesignPoint)
						return obj;

					Reference refObj = obj as Reference;
					if (refObj.OwnerInstance != null)
					{
						// Other references map to their instance owner when it is a subsystem, an
						// assembled body or a nodal body, and otherwise stay unchanged.
						if (refObj.OwnerInstance.Owner is SubSystem || refObj.OwnerInstance.Owner is AssembledBody
								|| Type.GetType("IXRANEX.Managed.DAFUL.FE.NodalBody,VMFE").IsInstanceOfType(refObj.OwnerInstance.Owner))
						{
							return refObj.OwnerInstance.Owner;
						}
					}
				}

				return obj;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
				return null;
			}
		}
		/// <summary>
		/// Skip process of showing or hiding the object on the screen
		/// </summary>
		protected override bool SkipShowHide(ObjectBase obj)
		{
			// Only Gravity goes through show and hide processing; every other object is skipped.
			if (obj is Managed.Gravity)
				return false;

			return true;
		}
		/// <summary>
		/// Skip process of showing or hiding the object on the screen
		/// WriteMessageForShowHide( if don't skip process, write message in Log window in Navigator
		/// </summary>
		protected override void WriteMessageForShowHide()
		{
			// Skip this.
		}

		#region >>>> Override method for Document._PostDocOpenEven >>>>

		/// <summary>
		/// After the base open, fixes up category layout, default materials, body attributes, the
		/// analysis mode and deferred attribute deserialization, in that order.
		/// </summary>
		public override void PostOpenDocument()
		{
			base.PostOpenDocument();

			//to set attribute "RigidOnly" to SolidBody in legacy beam group
			if (m_dicCategory.ContainsKey(@"ContactGeometry"))
			{
				// The category map is copied, cleared and rebuilt. A non-empty ContactGeometry
				// list is re-added under "Region", but only if a "NodalBody" key exists; an empty
				// one is simply dropped, and any existing "Region" entry is kept.
				Dictionary<string, LinkedList<Child<ObjectBase, LinkContainer.Update>>> copyOfCategory
						= new Dictionary<string, LinkedList<Child<ObjectBase, LinkContainer.Update>>>();
				foreach (string strKey in m_dicCategory.Keys)
				{
					copyOfCategory.Add(strKey, m_dicCategory[strKey]);
				}
				m_dicCategory.Clear();
				LinkedList<Child<ObjectBase, LinkContainer.Update>> geomList = copyOfCategory[@"ContactGeometry"];
				if (geomList.Count > 0)
				{
					copyOfCategory.Remove(@"ContactGeometry");
					copyOfCategory.Remove(@"Region");
					foreach (string strKey in copyOfCategory.Keys)
					{
						m_dicCategory.Add(strKey, copyOfCategory[strKey]);
						if (strKey == @"NodalBody")
							m_dicCategory.Add(@"Region", geomList);
					}
				}
				else
				{
					copyOfCategory.Remove(@"ContactGeometry");
					foreach (string strKey in copyOfCategory.Keys)
					{
						m_dicCategory.Add(strKey, copyOfCategory[strKey]);
					}
				}
			}

			{
				{
					// Fetching the default material may mark the document modified, so the earlier
					// flag is restored afterwards.
					if (IsExistDefaultMaterial() == false)
					{
						bool bModified = this.Modified;

						Material.IMaterial pDefMat = GetDefaultMaterial();

						this.Modified = bModified;

						foreach (ObjectBase objR in this["Body"])
						{
							if (objR is SolidBody)
							{
								SolidBody pSolidBody = objR as SolidBody;
								// Only Solid-type bodies with no material get the default
								// material. Every SolidBody's builder gets the uneditable
								// attribute, but only on this path, when no default material
								// existed before.
								if (pSolidBody.Property.SolidPropertyType == SolidBodyProperty.MassPropertyType.Solid
										&& pSolidBody.Property.Geometry.Material == null)
								{
									pSolidBody.Property.Geometry.Material = pDefMat;
								}
								pSolidBody.Property.Geometry.Builder.AddUneditableAttribute();
							}
						}
					}

					foreach (ObjectBase obj in this["Body"])
					{
						IAttributeContainer pAttConBody = obj as IAttributeContainer;
						if (pAttConBody != null)
						{
							// EigenvalueAnalysisParameter is deserialized and then removed.
							// MeshFreeBody is deserialized and kept.
							if (pAttConBody.Attributes.ContainsKey(@"EigenvalueAnalysisParameter"))
							{
								AttributeBase pAttribute = pAttConBody.Attributes[@"EigenvalueAnalysisParameter"];
								pAttribute.OnDeserializationAttribute();
							}
							if (pAttConBody.Attributes.ContainsKey(@"MeshFreeBody"))
							{
								AttributeBase pAttribute = pAttConBody.Attributes[@"MeshFreeBody"];
								pAttribute.OnDeserializationAttribute();
							}

							if (pAttConBody.Attributes.ContainsKey(@"EigenvalueAnalysisParameter"))
								pAttConBody.Attributes.Remove(@"EigenvalueAnalysisParameter");

							if (pAttConBody.Attributes.ContainsKey(@"DFGOption"))
							{
								AttributeDFGOption pDFG = pAttConBody.Attributes[@"DFGOption"] as AttributeDFGOption;
								pDFG.Replace(pAttConBody);
							}

							if (pAttConBody.Attributes.ContainsKey(@"GeometryRepresentation"))
							{
								if (obj is SolidBody)
								{
									// A SolidBody's geometry representation is copied into a facet
									// refinement. The display XML comes from the copy as read and
									// the mesh XML from the same copy reset to defaults, and the
									// geometry is then rebuilt. The attribute itself is not
									// removed.
									AttributeGeometryRepresentation pGR = pAttConBody.Attributes[@"GeometryRepresentation"] as AttributeGeometryRepresentation;

									AttributeFacetRefinementBase pFacetRefi = null;
									AttributeFacetRefinementBase.Copy(pGR, ref pFacetRefi);

									string strDisplayXml = AttributeFacetRefinementBase.GetXml(pFacetRefi);

									pFacetRefi.SetDefaultValue(null);
									string strMeshXml = AttributeFacetRefinementBase.GetXml(pFacetRefi);

									(obj as SolidBody).Property.Geometry.SetGeometryRepresentation(strDisplayXml, strMeshXml, false);
									(obj as SolidBody).Property.Geometry.UpdateBody(true);

								}
							}

							if (obj is SolidBody && (obj as SolidBody).Property.Geometry.Attributes.ContainsKey(@"Volume"))
							{
								(obj as SolidBody).Property.Geometry.Attributes.Remove(@"Volume");
							}
						}
					}

					// A document in "Linear(MeshFree)" mode is switched to "Subsystem", and every
					// SolidBody becomes a nodal body.
					if (Attributes.ContainsKey(@"ActiveMode")
							&& ((Attributes[@"ActiveMode"] as AttributeValue<string>).Value.Equals(@"Linear(MeshFree)")))
					{
						((Attributes[@"ActiveMode"] as AttributeValue<string>)).Value = @"Subsystem";

						foreach (ObjectBase obj in this[@"Body"])
						{
							if (obj is SolidBody)
								(obj as SolidBody).AnalysisType = BodyAnalysisType.Nodal;
						}
					}

					foreach (ObjectBase obj in this["Group"])
					{
						// Solid members of beam groups gain a RigidOnly attribute if they lack
						// one; the group type is resolved by name at run time.
						if (Type.GetType("IXRANEX.Managed.DAFUL.Beam.BeamGroup, VMDBeamGroup").IsInstanceOfType(obj))
						{
							foreach (ObjectBase objBeamGroup in (obj as Group).Objects)
							{
								if (objBeamGroup is SolidBody)
								{
									SolidBody pSolidBody = objBeamGroup as SolidBody;
									if (!pSolidBody.Attributes.ContainsKey(@"RigidOnly"))
									{
										pSolidBody.Attributes.Add(@"RigidOnly", new AttributeRigidOnly());
									}
								}
							}
						}
					}

					// Deferred attribute deserialization runs for mesh-free elements and for
					// automatic contacts.
					foreach (ObjectBase obj in this["MeshFreeElement"])
					{
						if (obj is EntityBase)
						{
							(obj as EntityBase).OnDeserializationForAttribute();
						}
					}

					foreach (ObjectBase obj in this["Contact"])
					{
						if (Type.GetType("IXRANEX.Managed.DAFUL.Contact.AutoContact, VMDCt").IsInstanceOfType(obj))
						{
							if (obj is EntityBase)
							{
								(obj as EntityBase).OnDeserializationForAttribute();
							}
						}
					}
				}
			}
		}
		public override void PostOpenDocumentAfterErrCheckEvent()
		{
			base.PostOpenDocumentAfterErrCheckEvent();

			IEnumerable<ObjectBase> iterBody = this["Body"];
			foreach (ObjectBase objProp in iterBody)
			{
				if (objProp is SolidBody)
				{
					SolidBody pSolidBody = objProp as SolidBody;
					if (pSolidBody.AnalysisType == BodyAnalysisType.Modal)
					{
						// For each modal SolidBody, the data file path is resolved against the
						// document's folder. A missing or unresolvable file only raises a warning
						// per body; nothing is changed.
						string strAbsolutePath = Managed.Utility.Path.GetAbsolutePath(pSolidBody.DFMFPath, System.IO.Path.GetDirectoryName(FilePath));
						if (string.IsNullOrEmpty(strAbsolutePath) || !System.IO.File.Exists(strAbsolutePath))
						{
							string strMessage = string.Format(Resource.GetText("ID_ERR_FileNotExist"), strAbsolutePath);
							MessageBox.Show(strMessage, Resource.GetText("ID_CAPTION_WARNING"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
			}
		}

		#endregion
	}
}
