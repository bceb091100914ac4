// Stand-in for the billing store (in-app purchases): unpaid unless a test pays; answers on the next frame.
using System;

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        private static bool isPaid;

        /// <summary>For tests: true makes purchases complete, false resets.</summary>
        public static void SetPaid(bool paid)
        {
            isPaid = paid;
        }

        public static void Buy(string productId, Action onCompleted, Action onFailed)
        {
            Engine.NextFrame(() =>
            {
                if (isPaid)
                {
                    Console.WriteLine("[store] " + productId + ": purchase completed");
                    onCompleted();
                }
                else
                {
                    Console.WriteLine("[store] " + productId + ": not paid");
                    onFailed();
                }
            });
        }
    }
}
