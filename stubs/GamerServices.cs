// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, trial mode and
// marketplace), which MonoGame does not have. It holds only the members the game calls. It answers
// unpaid: trial mode is on and nobody is signed in; only a test's own call may change that.
// A sign-in or marketplace request is reported on the console and changes nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; set; }
    }

    public class SignedInGamer
    {
        public PlayerIndex PlayerIndex { get; set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public static class Gamer
    {
        public static List<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>();
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Guide: sign-in requested (" + paneCount + " pane(s)); no sign-in service here.");
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Guide: marketplace requested for " + player + "; no marketplace here.");
        }
    }
}
