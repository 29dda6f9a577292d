using System;
using System.Runtime.Serialization;

namespace IXRANEX.Managed.Serialization
{
	/// <summary>
	/// Binds the types named by a document file before they are created: those of this library and of the
	/// plug-ins built on it, enums, primitives and strings, arrays and generic collections of them.
	/// Any other type is refused.
	/// </summary>
	public class DocumentSerializationBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// throwOnError is true, so an unknown type name throws here instead of giving null. A
			// type that resolves but is refused throws SerializationException below.
			Type type = Type.GetType(typeName + ", " + assemblyName, true);
			if (!IsDocumentType(type))
			{
				throw new SerializationException("A document does not hold the type " + type.FullName + ".");
			}
			return type;
		}

		/// <summary>
		/// Arrays are judged by their element type. A generic type needs every argument allowed,
		/// and passes outright only from System.Collections.Generic. Everything else must come from
		/// this library or an assembly that references it by simple name.
		/// </summary>
		private static bool IsDocumentType(Type type)
		{
			if (type.IsArray)
			{
				return IsDocumentType(type.GetElementType());
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string))
			{
				return true;
			}
			if (type.IsGenericType)
			{
				foreach (Type argument in type.GetGenericArguments())
				{
					if (!IsDocumentType(argument))
					{
						return false;
					}
				}
				if (type.Namespace == "System.Collections.Generic")
				{
					return true;
				}
			}
			System.Reflection.Assembly library = typeof(Document).Assembly;
			return type.Assembly == library
				|| Array.Exists(type.Assembly.GetReferencedAssemblies(), name => name.Name == library.GetName().Name);
		}
	}
}
