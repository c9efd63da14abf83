// Stand-in for namespaces of Syncfusion.SfListView.XForms that the app imports without using a type from them.
namespace Syncfusion.SfListView.XForms
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    internal static class NamespaceMarker
    {
    }
}
