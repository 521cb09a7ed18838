// Stand-in for the Shopping List mod (another mod the week window hands town orders to): a small
// working replacement that keeps the list it is given.
using System.Collections.Generic;

namespace GK2ShoppingList
{
    public sealed class Plugin
    {
        public static Plugin Instance;
        private readonly List<KeyValuePair<string, string>> _orders = new List<KeyValuePair<string, string>>();

        public bool AddTownOrder(string vendorId, string itemId)
        {
            if (HasTownOrder(vendorId, itemId)) return false;
            _orders.Add(new KeyValuePair<string, string>(vendorId, itemId));
            return true;
        }

        public bool HasTownOrder(string vendorId, string itemId)
        {
            return _orders.Contains(new KeyValuePair<string, string>(vendorId, itemId));
        }
    }
}
