// The tests (tests/Game.Tests) reach the game's internal classes (DeckManager, the managers, the screens).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
