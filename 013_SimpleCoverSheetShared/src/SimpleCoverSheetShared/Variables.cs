/*
 * Process-wide template flag; SCSLog.ShowError suppresses error boxes while it is true.
 */
using System;

namespace SimpleCoverSheetShared
{
    public static class Variables
    {
        public static Boolean IsTemplate = false;
        
    }
}
