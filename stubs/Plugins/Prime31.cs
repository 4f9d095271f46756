// Stand-in for the Prime31 billing plug-in: a billing service that answers unpaid. Only a test's own code sets
// `paid`; then a purchase sends "purchaseSucceeded"(sku) to the listener, as the store plug-in calls back.
using UnityEngine;

namespace Prime31 {
	public static class Billing {
		public static bool paid;

		public static void purchaseProduct(string sku, GameObject listener) {
			if (paid)
				listener.SendMessage("purchaseSucceeded", sku, SendMessageOptions.DontRequireReceiver);
		}
	}
}
