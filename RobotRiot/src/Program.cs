namespace RobotRiot
{
#if !(WINDOWS || XBOX)
    internal static class Program
    {
        /// <summary>
        /// Entry point; disposing the game frees its graphics resources when Run returns.
        /// </summary>
        private static void Main(string[] args)
        {
            using (Game1 game1 = new Game1())
            {
                game1.Run();
            }
        }
    }
#endif
}
