// Пространства имен, которые подключают "using" (Intro.cs, Info.cs, Loc102zoom3Actions.cs), но из которых ничего не используется
namespace AssemblyCSharp { }
namespace URSELib { }
namespace Rotorz.Tile.Examples.ExVert02 { }
