// Stand-in for the suite's licence check of its modules (Devices.MayExecuteApp). The check stays
// in force: no licence can be had here, so the stand-in refuses every module.
namespace StandalonePOS
{
    public class Devices
    {
        public static bool MayExecuteApp(int pAppID)
        {
            return false;
        }
    }
}
