// Stand-in for the app store's billing service, which can't be had here: it holds the store's
// products and prices, as the store's console would, and answers every purchase unpaid. Only a
// test's own call to AnswerNextPaid makes it answer one purchase paid.
using System;
using System.Collections.Generic;

namespace Billing
{
    public static class AppStore
    {
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        static bool nextPaid;

        public static void AddProduct(string productId, string price) => prices[productId] = price;

        public static string GetPrice(string productId) => prices[productId];

        public static void AnswerNextPaid() => nextPaid = true;

        /// <summary>Asks the store for a product; the answer says whether it was paid.</summary>
        public static void Purchase(string productId, Action<bool> answer)
        {
            var paid = nextPaid && prices.ContainsKey(productId);
            nextPaid = false;
            answer(paid);
        }
    }
}
