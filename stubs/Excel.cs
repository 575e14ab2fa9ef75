// Stand-in for Microsoft.Office.Interop.Excel, which no package registry here serves: the
// program only names the namespace in a using alias, so an empty namespace lets it compile.
namespace Microsoft.Office.Interop.Excel
{
}
