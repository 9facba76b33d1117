// Namespaces the scripts name in their using lines; BraviRix itself stays global.
namespace FateGames
{
}

namespace BraviRixLib
{
}
