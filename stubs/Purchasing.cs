// Stand-in for the billing service (namespace UnityEngine.Purchasing): a catalogue of prices for the products
// that are registered, and every purchase refused as unpaid. Only a test's own call to AllowOnePurchase lets one pass.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {

	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }

	public class ProductDefinition { public string id; }
	public class ProductMetadata { public string localizedPriceString; }
	public class Product {
		public ProductDefinition definition;
		public ProductMetadata metadata;
	}
	public class ProductCollection { public Product[] all; }
	public class PurchaseEventArgs { public Product purchasedProduct; }

	public interface IStoreListener {
		void OnInitialized (IStoreController controller);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e);
		void OnPurchaseFailed (Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase (string productId);
	}

	public class StandardPurchasingModule {
		public static StandardPurchasingModule Instance () { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder {
		internal List<string> Ids = new List<string>();
		public static ConfigurationBuilder Instance (StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct (string id, ProductType type) { Ids.Add(id); return this; }
	}

	public static class UnityPurchasing {
		static readonly string[] Prices = { "days5", "$0.99", "days75", "$4.99", "days250", "$9.99", "propack", "$14.99" };
		static bool PayNext;

		// For tests only: the next purchase is paid.
		public static void AllowOnePurchase () { PayNext = true; }

		/// <summary>
		/// Reports success at once, inside this call; Unity IAP initializes asynchronously and can
		/// report failure.
		/// </summary>
		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder) {
			listener.OnInitialized(new Controller { Listener = listener, products = new ProductCollection { all = builder.Ids.Select(Id => new Product {
				definition = new ProductDefinition { id = Id },
				metadata = new ProductMetadata { localizedPriceString = Price(Id) } }).ToArray() } });
		}

		/// <summary>
		/// Fixed prices found by a substring of the lower-cased id, so Google's longer ids match
		/// too; Unity IAP takes them from the store.
		/// </summary>
		static string Price (string id) {
			for (int i = Prices.Length - 2; i >= 0; i -= 2) if (id.ToLower().Contains(Prices[i])) return Prices[i + 1];
			return string.Empty;
		}

		class Controller : IStoreController {
			public IStoreListener Listener;
			public ProductCollection products { get; set; }
			public void InitiatePurchase (string productId) {
				var TheProduct = products.all.FirstOrDefault(Item => Item.definition.id == productId);
				if (TheProduct != null && PayNext) {
					PayNext = false;
					Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = TheProduct });
				} else Listener.OnPurchaseFailed(TheProduct, PurchaseFailureReason.PaymentDeclined);
			}
		}
	}
}
