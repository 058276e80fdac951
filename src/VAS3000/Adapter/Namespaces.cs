// Namespaces that VasCMD imports; nothing of theirs is used.
namespace VAS3000.OsMacros
{
}

namespace VAS3000.DeviceCMD
{
}
