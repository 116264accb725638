// Stand-in for the Unity namespaces the game imports but takes nothing from: they exist so that
// the files' using lines resolve.
namespace UnityEngine.UI { class NamespacePlaceholder { } }
namespace UnityEngine.UI.Extensions { class NamespacePlaceholder { } }
namespace UnityEngine.SceneManagement { class NamespacePlaceholder { } }
namespace UnityEngine.EventSystems { class NamespacePlaceholder { } }
namespace UnityEngine.Networking { class NamespacePlaceholder { } }
namespace UnityEngine.Events { class NamespacePlaceholder { } }
namespace UnityEngine.Assertions { class NamespacePlaceholder { } }
namespace UnityEngine.Serialization { class NamespacePlaceholder { } }
namespace UnityEngine.Scripting { class NamespacePlaceholder { } }
namespace UnityEngine.Experimental.Rendering { class NamespacePlaceholder { } }
namespace RenroRo.NRDium3.Scene { class NamespacePlaceholder { } }
