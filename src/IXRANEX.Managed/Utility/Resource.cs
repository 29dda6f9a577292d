/*
 * Maps string ids to display texts through one fixed dictionary built when the class is
 * initialised. GetText is the only way in: it looks an id up and falls back to returning the id
 * itself. A missing entry therefore never causes an error; the raw id simply shows up wherever the
 * text is displayed. Nothing writes to the dictionary after it is built, so every caller reads the
 * same set of texts.
 */
using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.Utility
{
	/// <summary>
	/// Text table of the user-visible strings, looked up by id.
	/// </summary>
	public static class Resource
	{
		/// <summary>
		/// Keys use the default ordinal comparer, so "id_caption_error" does not match
		/// "ID_CAPTION_ERROR". A repeated key makes this initializer throw, and the whole class
		/// then fails on first use. Texts containing {0} need a format argument; shown unformatted,
		/// the placeholder appears literally. "Invalid unnamed object: " ends in a separator, so
		/// whatever follows is appended by the caller. The ID_NAME_ entries are short names such as
		/// "CM" rather than sentences. Adding a text only takes a new pair here, because GetText
		/// has no list of its own.
		/// </summary>
		private static readonly Dictionary<string, string> g_dicText = new Dictionary<string, string>
		{
			{ "ID_CAPTION_ERROR", "Error" },
			{ "ID_CAPTION_WARNING", "Warning" },
			{ "ID_ERR_EntityNameInAssemblyBody", "An entity named {0} already exists in an assembled body that uses this part." },
			{ "ID_ERR_FileNotExist", "The file does not exist: {0}" },
			{ "ID_INFORM_UndeletableMaterial", "Default material. It cannot be deleted." },
			{ "ID_MESH_VersionErrorOfFEModalFile", "The version of the FE modal file is not supported." },
			{ "ID_MSG_AlreadyExistMarkerNameCore", "A marker with this name already exists." },
			{ "ID_MSG_AssemblyIsNull", "The assembly is null." },
			{ "ID_MSG_AssemblyLinkIsNull", "The assembly link is null." },
			{ "ID_MSG_AssemblyLinkListIsNull", "The assembly link list is null." },
			{ "ID_MSG_BuilderArrayIsNull", "The builder array is null." },
			{ "ID_MSG_CountOfBuilderArrayIsZero", "The builder array is empty." },
			{ "ID_MSG_DeleteMeshFreeEntity", "The following obsolete mesh-free entities were deleted: {0}" },
			{ "ID_MSG_ElementNameIsNull", "The element name is null." },
			{ "ID_MSG_GravityStringIsNull", "The gravity string is null." },
			{ "ID_MSG_GravityValuesAreNotNumber", "The values are not numbers." },
			{ "ID_MSG_IncrementTimeIsNull", "The increment time is null." },
			{ "ID_MSG_InstanceOfAssembledBodyIsNull", "The instance of the assembled body is null." },
			{ "ID_MSG_InvalidFacetAspectRatio", "The facet aspect ratio must not be negative." },
			{ "ID_MSG_InvalidMaximumFacetSize", "The maximum facet size must not be negative." },
			{ "ID_MSG_InvalidMaximumGridLine", "The maximum grid line must not be negative." },
			{ "ID_MSG_InvalidSurfaceAngularTolerance", "The surface angular tolerance must not be negative." },
			{ "ID_MSG_InvalidUnnamedObject", "Invalid unnamed object: " },
			{ "ID_MSG_LengthOfGravityInformationIsNotThree", "The gravity needs three values." },
			{ "ID_MSG_MaxDistanceIsNotNumber", "The maximum distance is not a number." },
			{ "ID_MSG_NotVolumnCore", "These bodies have no volume: {0}" },
			{ "ID_MSG_ObjectIsNull", "The object is null." },
			{ "ID_MSG_OwnerDocumentIsNull", "The owner document is null." },
			{ "ID_MSG_OwnerOfAssemblyIsNull", "The owner of the assembly is null." },
			{ "ID_MSG_PartDocumentIsNull", "The part document is null." },
			{ "ID_MSG_SwitchableActiveBodyProblem", "The active body of the switchable body {0} could not be set." },
			{ "ID_MSG_XmlAttributeOfGravityIsNull", "The XML attribute of the gravity is missing." },
			{ "ID_MSG_XmlAttributeOfIncrementTime", "The XML attribute of the increment time is missing." },
			{ "ID_MSG_XmlAttributeOfMaxDistanceIsNull", "The XML attribute of the maximum distance is missing." },
			{ "ID_MSG_XmlNodeOfDensityIsNull", "The XML node of the density is missing." },
			{ "ID_MSG_XmlNodeOfIxxIsNull", "The XML node of Ixx is missing." },
			{ "ID_MSG_XmlNodeOfIxyIsNull", "The XML node of Ixy is missing." },
			{ "ID_MSG_XmlNodeOfIyyIsNull", "The XML node of Iyy is missing." },
			{ "ID_MSG_XmlNodeOfIyzIsNull", "The XML node of Iyz is missing." },
			{ "ID_MSG_XmlNodeOfIzxIsNull", "The XML node of Izx is missing." },
			{ "ID_MSG_XmlNodeOfIzzIsNull", "The XML node of Izz is missing." },
			{ "ID_MSG_XmlNodeOfMassCenterIsNull", "The XML node of the mass center is missing." },
			{ "ID_MSG_XmlNodeOfMassIsNull", "The XML node of the mass is missing." },
			{ "ID_MSG_XmlNodeOfMassPropertyIsNull", "The XML node of the mass property is missing." },
			{ "ID_NAME_ActionMarkerCore", "ActionMarker" },
			{ "ID_NAME_BaseMarkerCore", "BaseMarker" },
			{ "ID_NAME_CenterMarkerCore", "CM" },
			{ "ID_NAME_ImportedSolidBodyCore", "SolidBody" },
			{ "ID_NAME_ReferenceMarkerCore", "ReferenceMarker" },
			{ "ID_NAME_SCPartCore", "Part" },
			{ "ID_NotOpenMeshFileCore", "The mesh file cannot be opened: {0}" },
			{ "ID_NotRemoveMaterial", "The material is used by a body and cannot be removed." },
			{ "ID_NotRemoveSpline", "The spline is used by an entity and cannot be removed." },
			{ "ID_OPERATION_Calc_Bounding", "Calculate Bounding Box" },
			{ "ID_OPERATION_ReCalc_MassProp", "Recalculate Mass Property" },
		};

		/// <summary>
		/// Text of the id; an unknown id is returned as it is.
		/// </summary>
		public static string GetText(string strId)
		{
			string strText;
			// The null check comes first because Dictionary.TryGetValue throws on a null key. A
			// null id therefore skips the lookup and reaches the fallback below.
			if (strId != null && g_dicText.TryGetValue(strId, out strText))
			{
				// A known id yields its text; for example, GetText("ID_CAPTION_ERROR") returns
				// "Error".
				return strText;
			}
			// An unknown id comes back unchanged, for example "ID_X" returns "ID_X", and a null id
			// returns null. Callers must therefore expect the id itself as a possible result.
			return strId;
		}
	}
}
