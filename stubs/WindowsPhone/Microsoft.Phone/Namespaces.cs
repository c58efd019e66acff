// Stand-in of the Windows Phone platform: namespaces the code only imports (Microsoft.Phone.Reactive, .BackgroundTransfer, .Controls.Primitives, Microsoft.Devices).
namespace Microsoft.Phone.Reactive { internal static class ReactiveNamespace { } }
namespace Microsoft.Phone.BackgroundTransfer { internal static class BackgroundTransferNamespace { } }
namespace Microsoft.Phone.Controls.Primitives { internal static class ControlsPrimitivesNamespace { } }
namespace Microsoft.Devices { internal static class DevicesNamespace { } }
