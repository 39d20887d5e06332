using System.Windows.Forms;

namespace GasDispenserStationTelemetric
{
    /// <summary>
    /// Declares no members, so instances hold no state.
    /// </summary>
    class DataExchangeModBusTCP
    {

    }
}
