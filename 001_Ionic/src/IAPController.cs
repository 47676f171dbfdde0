/*
 * Drives one store tile for a rubies pack. A button calls PurchaseProduct, which passes the pack's
 * purchase id to StoreManager. The purchase callbacks ProcessPurchase and OnPurchaseFailed forward
 * the product to the serialized UnityEvents, so scene wiring can react. UpdateText fills in the
 * quantity and localized price once the store has initialized.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Linq;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class IAPController : MonoBehaviour
{
    [Serializable]
    public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

    [Serializable]
    public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

    public OnPurchaseCompletedEvent onPurchaseComplete;
    public OnPurchaseFailedEvent onPurchaseFailed;

    public bool consumePurchase = true;

    public RubiesPack pack;
    public TextMeshProUGUI quantity;
    public Text price;
    public Image icon;
    public Font arialFont;

    public void PurchaseProduct()
    {
        StoreManager.Instance.InitiatePurchase(pack.purchaseId);
    }

    /// <summary>
    /// Raises onPurchaseComplete and plays the shop sound before choosing the result. Returning
    /// Pending when consumePurchase is false leaves the transaction open with Unity IAP instead of
    /// completing it.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {

        onPurchaseComplete.Invoke(e.purchasedProduct);
        
        DoozyUI.UIManager.Soundy.PlaySound("ShopPurchase");
        
        if (!consumePurchase)
            return PurchaseProcessingResult.Pending;

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        onPurchaseFailed.Invoke(product, reason);
    }

    public void UpdateText()
    {
        // Until the store has initialized, the texts are left unchanged. A pack id the store does
        // not know also returns without touching them.
        if (StoreManager.initializationComplete)
        {
            Product product = StoreManager.Instance.GetProduct(pack.purchaseId);

            if (product == null)
                return;

            // check if price is ok to be used with arial font. ARIAL is system font on Android and iOS. 
            // taken from https://answers.unity.com/questions/1166045/how-to-check-if-a-character-is-in-a-specific-font.html
            
            quantity.text = pack.quantity.ToString();
            
            if(price != null)
            {
                // One glyph missing from the current font is enough to swap the price Text to
                // arialFont, for example a currency sign the font cannot draw.
                bool fontHasAllCharacters = true;
                string priceStr = product.metadata.localizedPriceString;
                for (int i = 0; i < priceStr.Length; i++)
                {
                    char currentChar = priceStr[i];

                    if (!price.font.HasCharacter(currentChar))
                    {
                        fontHasAllCharacters = false;
                    }
                }

                if (!fontHasAllCharacters)
                {
                    price.font = arialFont;
                }
                
                price.text = product.metadata.localizedPriceString;
            }
        }
    }
}
