using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store listener behind the IAP buttons. Purchasing is initialised with the product ids of
/// the buttons added so far, again whenever a button brings a new id; purchase results go to the
/// buttons of that product.
/// </summary>
public class StoreManager : IStoreListener
{
    static StoreManager instance;
    public static bool initializationComplete;

    IStoreController controller;
    List<IAPController> buttons = new List<IAPController>();
    List<string> productIds = new List<string>();

    public static StoreManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StoreManager();
            }
            return instance;
        }
    }

    public void AddButton(IAPController button)
    {
        // Buttons of a rebuilt shop replace the destroyed ones.
        buttons.RemoveAll(b => b == null);
        buttons.Add(button);

        if (!productIds.Contains(button.pack.purchaseId))
        {
            productIds.Add(button.pack.purchaseId);
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            for (int i = 0; i < productIds.Count; i++)
            {
                builder.AddProduct(productIds[i], ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }
    }

    public void InitiatePurchase(string productId)
    {
        if (controller == null)
        {
            Debug.Log("StoreManager: purchasing is not initialized, cannot buy " + productId);
            return;
        }
        controller.InitiatePurchase(productId);
    }

    public Product GetProduct(string productId)
    {
        if (controller == null)
        {
            return null;
        }
        return controller.products.WithID(productId);
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
    {
        controller = storeController;
        initializationComplete = true;
        buttons.RemoveAll(b => b == null);
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].UpdateText();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("StoreManager: initialization failed: " + error);
    }

    /// <summary>
    /// The first button of the product handles it, so the product is credited once; a purchase that
    /// no button handles stays pending.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        buttons.RemoveAll(b => b == null);
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].pack.purchaseId == e.purchasedProduct.definition.id)
            {
                return buttons[i].ProcessPurchase(e);
            }
        }
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        buttons.RemoveAll(b => b == null);
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].pack.purchaseId == product.definition.id)
            {
                buttons[i].OnPurchaseFailed(product, reason);
            }
        }
    }
}
