/*
 * Handles purchase callbacks for in-app gem packs. PurchaseComplete looks up the product id in
 * idValueDict and adds the mapped amount to PlayerData.Instance.Rubies. It then plays the shop
 * sound and logs the localized price and currency through FB.LogPurchase. Ids missing from the
 * dictionary do nothing, and failures are only logged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Facebook.Unity;

public class IAPManager : MonoBehaviour
{
    /// <summary>
    /// Values are the gem counts credited; for five of the six packs they are larger than the
    /// number in the id.
    /// </summary>
    public static Dictionary<string, long> idValueDict = new Dictionary<string, long>()
    {
        {"com.cydalor.gems300", 300},
        {"com.cydalor.gems1500", 1600},
        {"com.cydalor.gems3000", 3300},
        {"com.cydalor.gems7500", 9000},
        {"com.cydalor.gems15000", 19000},
        {"com.cydalor.gems30000", 40000}
    };

    private GameManager gameManager;
    private SoundManager soundManager;

    public void PurchaseComplete(Product product)
    {
        if (gameManager == null)
            gameManager = FindObjectOfType<GameManager>();
        
        if (soundManager == null)
            soundManager = FindObjectOfType<SoundManager>();

        if (idValueDict.ContainsKey(product.definition.id))
        {
            // The credit depends on a GameManager being found in the scene, though the amount
            // itself is written to PlayerData.
            if (gameManager != null)
            {
                PlayerData.Instance.Rubies += idValueDict[product.definition.id];
            }

            if (soundManager != null)
            {
                soundManager.PlayShopPurchase();
            }
            
            // localizedPrice is a decimal and is cast to float for the logging call.
            float val = (float) product.metadata.localizedPrice;
            string code = product.metadata.isoCurrencyCode;

            Dictionary<string, object> eventParametersDictionary = new Dictionary<string, object>();
            eventParametersDictionary.Add("packID", product.definition.id);

            FB.LogPurchase(
                val,
                code,
                eventParametersDictionary
            );
        }
    }

    public void PurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log(reason.ToString());
    }
}
