// Replacement of Infragistics.Win.Layout (outside code, not available here): 017 imports the
// namespace and uses none of its members; a namespace reaches the assembly only with a type in it.
namespace Infragistics.Win.Layout
{
	internal static class LayoutNamespace
	{
	}
}
