// Stand-in for the ISIS scanner driver (Simple.ScanControls.ISIS): the feeder of ScanBase.
using Simple.Settings;

namespace Simple.ScanControls.ISIS
{
    public class ISISScan : ScanBase
    {
        public ISISScan(object owner, UserSettings settings) : base(owner, settings) { }

        protected override string DriverName => "ISIS";
    }
}
