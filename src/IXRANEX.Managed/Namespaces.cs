// Namespaces that the files only name in using directives; a namespace needs one type to exist.
namespace IXRANEX.Managed.Tool { internal static class NamespaceTool { } }
namespace IXRANEX.Managed.ComponentWrapper { internal static class NamespaceComponentWrapper { } }
namespace IXRANEX.Managed.Reporting { internal static class NamespaceReporting { } }
namespace IXRANEX.Managed.Jobs { internal static class NamespaceJobs { } }
namespace IXRANEX.Managed.DAFUL.Operation { internal static class NamespaceOperation { } }
namespace IXRANEX.Managed.Diagram { internal static class NamespaceDiagram { } }
namespace IXRANEX.Managed.SafeWinForm { internal static class NamespaceSafeWinForm { } }
namespace IXRANEX.Managed.Join { internal static class NamespaceJoin { } }
namespace IXRANEX.Managed.Pair { internal static class NamespacePair { } }
namespace IXRANEX.Managed.Properties { internal static class NamespaceProperties { } }
namespace IXRANEX.Managed.UndoManager { internal static class NamespaceUndoManager { } }
namespace IXRANEX.Managed.SchemaBinding { internal static class NamespaceSchemaBinding { } }
namespace IXRANEX.Managed.Loader { internal static class NamespaceLoader { } }
