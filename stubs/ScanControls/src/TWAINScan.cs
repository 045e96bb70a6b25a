// Stand-in for the TWAIN scanner driver (Simple.ScanControls.TWAIN): the feeder of ScanBase.
using Simple.Settings;

namespace Simple.ScanControls.TWAIN
{
    public class TWAINScan : ScanBase
    {
        public TWAINScan(object owner, UserSettings settings) : base(owner, settings) { }

        protected override string DriverName => "TWAIN";
    }
}
