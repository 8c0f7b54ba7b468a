// Namespaces that the scripts import and that hold nothing of what they use.
namespace Hotfix
{
}

namespace Assets.Scripts.GUIScripts.Common
{
}

namespace Framework.Data
{
}
