// Namespaces that the VAS files import and use nothing from (VasCMD, CVASData,
// RVC100D_data_3606oex, RowZoneUnit, Combobox_V1, RPM700RowZoneUnit). Declaring one again elsewhere is harmless.
namespace VAS3000.OsMacros
{
}

namespace VAS3000.DeviceCMD
{
}

namespace LanleVio.Pws
{
}

namespace LanleVio.vo
{
}

namespace LanleVio.Protocol
{
}

namespace LanleVio.LibCs
{
}

namespace DSP
{
}
