// Builds the example game and runs its loop until it exits, disposing it afterwards.
using var game = new Example.ExampleGame();
game.Run();
