// makePanel names the event handle without importing Hotfix.Core, and imports the UI-effects
// namespace Coffee.UIExtensions for nothing in it.
global using MEventHandle = Hotfix.Core.MEventHandle;

namespace Coffee.UIExtensions
{
}
