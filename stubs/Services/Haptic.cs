// Stand-in for Jalrotra.Haptic, the phone's haptic engine: each impact is printed.
using System;

namespace Jalrotra.Haptic
{
    public enum ImpactFeedback
    {
        LIGHT,
        MEDIUM,
        HEAVY
    }

    public static class HapticManager
    {
        public static void Impact(ImpactFeedback feedback)
        {
            Console.WriteLine("[haptic] " + feedback + " impact");
        }
    }
}
