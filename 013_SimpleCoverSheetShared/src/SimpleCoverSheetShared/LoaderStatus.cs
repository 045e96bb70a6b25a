/*
 * Process-wide mutable loading flag, starting false, with no synchronization around it.
 */
namespace SimpleCoverSheetShared
{
    public static class LoaderStatus
    {
        public static bool isLoading = false;
    }
}
