// OCREditor.cs imports this namespace; none of its members is used by this part (Folders, which it held,
// is Simple.FileFunctions.Folders).
namespace Simple.Functions.Management
{
}
