// Namespaces that the program's files import and use nothing from.
namespace LanleVio.Data
{
}

namespace LanleVio.LibCs
{
}

namespace LanleVio.Protocol
{
}

namespace LanleVio.Pws
{
}

namespace Lib.Dialog
{
}

namespace DSP
{
}

namespace CommunicationLib.Network
{
}
