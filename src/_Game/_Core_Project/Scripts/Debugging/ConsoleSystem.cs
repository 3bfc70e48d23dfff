// The game's console system namespace (UnitPet imports it; the console commands themselves live in namespace Console)
namespace Main.ConsoleSystem
{
}
