/*
 * Entry point: creates the game, runs it, and disposes it once Run returns.
 */
namespace CellularWarfare {
    static class Program {
        static void Main(string[] args) {
            using (Game1 game = new Game1())
                game.Run();
        }
    }
}
