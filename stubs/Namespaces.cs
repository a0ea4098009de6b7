// Stand-in: empty declarations of two namespaces that the game's scripts import and use nothing from.
// Compiled into src/Game.csproj, since an empty namespace is not visible from another assembly.
namespace QuameTec { }
namespace YsoCorp.GameUtils { }
