// Stand-in for XNA's gamer services and networking (Microsoft.Xna.Framework.GamerServices, .Net),
// which no package serves. The game runs as a trial (unpaid); sign-in signs in one local profile per
// player index at once, so the guide is never left open.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class SignedInGamer
    {
        public string Gamertag { get; internal set; }
        public PlayerIndex PlayerIndex { get; internal set; }
    }

    public class Gamer
    {
        public static List<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>();
    }

    public static class Guide
    {
        static bool isTrialMode = true;

        public static bool IsTrialMode { get { return isTrialMode; } }

        public static bool IsVisible { get; private set; }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (!Gamer.SignedInGamers.Exists(g => g.PlayerIndex == index))
                    Gamer.SignedInGamers.Add(new SignedInGamer { Gamertag = "Player" + ((int)index + 1), PlayerIndex = index });
            }
        }
    }
}

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter { }
    public class PacketReader { }
}
