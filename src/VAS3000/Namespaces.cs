// Namespaces that only the VAS files import and use nothing from (VasCMD, CVASData,
// RVC100D_data_3606oex, RowZoneUnit, Combobox_V1, RPM700RowZoneUnit); the others they import
// are in src/Namespaces.cs or hold a type.
namespace VAS3000.OsMacros
{
}

namespace VAS3000.DeviceCMD
{
}
