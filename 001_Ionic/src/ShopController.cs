/*
 * Builds the shop from JSON, taking the "shop" title data entry when the request succeeds and the
 * bundled local text when it fails. BuildShopData parses the JSON into rubies packs and coins
 * packs. BuildShopUI then replaces the buttons for both sections. Rubies packs buy through in-app
 * purchase and add rubies. Coins packs cost rubies, and their coin amount scales with the
 * simulator's enemy reward. OnRubiesChanged runs whenever rubies change, and re-enables or
 * disables each coins pack by affordability and rewires its click handler.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using DoozyUI;
using UnityEngine.Analytics;
using TMPro;
using PlayFab.ClientModels;
using UnityEngine.Purchasing;

public class ShopController : MonoBehaviour
{
    public List<RubiesPack> currentRubiesPacks;
    public List<CoinsPack> currentCoinsPacks;
    public List<Sprite> packSprites;
    public GameObject rubiesSection;
    public GameObject rubiesContent;
    public GameObject iapPackPrefab;

    public GameObject coinsSection;
    public GameObject coinsContent;
    public GameObject coinPackPrefab;
    /// <summary>
    /// Replaced with a new list on every BuildShopUI call, and holds one entry per coins pack
    /// button built.
    /// </summary>
    public List<CoinPackController> coinControllers;

    public TextAsset localShop;

    public void Awake()
    {
        // The shop data arrives through callbacks, so the buttons may be built after Awake
        // returns.
        GetDataAndBuild();
        Singleton<GlobalManager>.Instance.OnRubiesChanged.AddListener(OnRubiesChanged);
    }

    public void GetDataAndBuild()
    {
        Singleton<PlayfabManager>.Instance.GetTitleData((GetTitleDataResult s) =>
        {
            BuildData(s.Data["shop"]);
        }, (PlayFab.PlayFabError er) =>
        {
            // Any error from the title data request falls back to the bundled shop text.
            BuildData(localShop.text);
        });
    }

    public void BuildData(string json)
    {
        BuildShopData(json, out currentCoinsPacks, out currentRubiesPacks);
        BuildShopUI();
    }

    private void BuildShopUI()
    {
        for (int t = rubiesContent.transform.childCount - 1; t >= 0; t--)
        {
            // DestroyImmediate removes old buttons right away, so rebuilt buttons are not mixed
            // with stale ones in the same frame; going backwards skips none of them.
            GameObject.DestroyImmediate(rubiesContent.transform.GetChild(t).gameObject);
        }
        for (int i = 0; i < currentRubiesPacks.Count; i++)
        {
            GameObject iapButton = GameObject.Instantiate(iapPackPrefab, rubiesContent.transform);
            iapButton.GetComponent<IAPController>().pack = currentRubiesPacks[i];
            // A sprite id outside the list falls back to the first sprite. For example, with 5
            // sprites, id 7 uses index 0.
            iapButton.GetComponent<IAPController>().icon.sprite = packSprites[currentRubiesPacks[i].spriteId < packSprites.Count ? currentRubiesPacks[i].spriteId : 0];
            iapButton.GetComponent<IAPController>().onPurchaseComplete.AddListener((Product p) =>
            {
                // The pack is read from the component when the purchase completes, and its
                // quantity is added as rubies.
                Singleton<GlobalManager>.Instance.AddRubies(iapButton.GetComponent<IAPController>().pack.quantity);

            });
            iapButton.GetComponent<UIButton>().OnClick.AddListener(() =>
            {
                iapButton.GetComponent<IAPController>().PurchaseProduct();
            });
            iapButton.GetComponent<IAPController>().UpdateText();
            // Each newly built rubies button is registered with the store manager.
            StoreManager.Instance.AddButton(iapButton.GetComponent<IAPController>());
        }

        coinControllers = new List<CoinPackController>();
        for (int t = coinsContent.transform.childCount - 1; t >= 0; t--)
        {
            GameObject.DestroyImmediate(coinsContent.transform.GetChild(t).gameObject);
        }
        for (int i = 0; i < currentCoinsPacks.Count; i++)
        {

            GameObject coinButton = GameObject.Instantiate(coinPackPrefab, coinsContent.transform);
            coinButton.GetComponent<CoinPackController>().pack = currentCoinsPacks[i];
            coinControllers.Add(coinButton.GetComponent<CoinPackController>());
        }


    }
    public void UpdateCoinPacksUI(GameplaySimulator simulator)
    {
        if (coinControllers == null)
        {
            return;
        }
        for (int i = 0; i < coinControllers.Count; i++)
        {
            // The coin amount equals the simulator's enemy reward times the pack quantity. For
            // example, a reward of 40 and a quantity of 25 give 1000 coins.
            coinControllers[i].quantityText.SetNumber(simulator.GetEnemyReward() * coinControllers[i].pack.quantity);
            coinControllers[i].priceText.text = coinControllers[i].pack.price.ToString();
            coinControllers[i].price = coinControllers[i].pack.price;
            for (int a = 0; a < coinControllers[i].coinsObjects.Count; a++)
            {
                // Shows only the coin image whose index matches the pack's coinsImageId and hides
                // the others.
                coinControllers[i].coinsObjects[a].SetActive(a == coinControllers[i].pack.coinsImageId);
            }
        }
        // Recomputes affordability and click handlers right after the texts have been refreshed.
        OnRubiesChanged();
    }

    public void OnRubiesChanged()
    {
        // Removing the handler before adding it keeps it attached without this call stacking
        // another copy.
        Singleton<GlobalManager>.Instance.OnRubiesChanged.RemoveListener(OnRubiesChanged);
        Singleton<GlobalManager>.Instance.OnRubiesChanged.AddListener(OnRubiesChanged);
        if (coinControllers == null)
        {
            return;
        }
        // Buying needs an active simulator to receive the coins, so without one the buttons are
        // left unchanged.
        if (Singleton<GlobalManager>.Instance.activeSimulator == null)
        {
            return;
        }
        for (int i = 0; i < coinControllers.Count; i++)
        {
            coinControllers[i].GetComponent<UIButton>().OnClick.RemoveAllListeners();
            // A pack is affordable when its price is at most the current rubies. At a price of 10,
            // 12 rubies make the button white and clickable, while 8 rubies make it red and
            // disabled.
            if (coinControllers[i].pack.price <= Singleton<GlobalManager>.Instance.GetRubies())
            {
                coinControllers[i].priceText.color = Color.white;
                coinControllers[i].GetComponent<UIButton>().Interactable = true;
                // The quantity and price are captured when the handler is wired up. A click pays
                // these values even if the enemy reward changes before the next rebuild.
                BigInteger quantity = Singleton<GlobalManager>.Instance.activeSimulator.GetEnemyReward() * coinControllers[i].pack.quantity;
                int packPrice = coinControllers[i].pack.price;
                Vector2 startPos = coinControllers[i].transform.position;
                coinControllers[i].GetComponent<UIButton>().OnClick.AddListener(() =>
                {
                    Singleton<GlobalManager>.Instance.activeSimulator.AddCoins(quantity);
                    UIManager.Soundy.PlaySound("ShopPurchase");
                    // The pack price is spent as a negative rubies amount.
                    Singleton<GlobalManager>.Instance.AddRubies(-packPrice);
                    AnalyticsEvent.Custom("coinsBought", new Dictionary<string, object> {
                    { "packPrice",packPrice},
                    });
                    Singleton<GlobalManager>.Instance.gameplayUI.coinSpawner.Spawn(transform, startPos, Singleton<GlobalManager>.Instance.gameplayUI.coinsImage.transform);
                });
            }
            else
            {
                coinControllers[i].priceText.color = Color.red;
                coinControllers[i].GetComponent<UIButton>().Interactable = false;
            }
        }
    }

    private void BuildShopData(string json, out List<CoinsPack> cPacks, out List<RubiesPack> rPacks)
    {
        // Both lists are created up front, so the out parameters always hold a list even when a
        // section is missing from the JSON.
        cPacks = new List<CoinsPack>();
        rPacks = new List<RubiesPack>();
        JSONObject shopJson = new JSONObject(json);
        if (shopJson != null)
        {
            var jsonRubies = shopJson.GetField("rubies");
            // A missing or non-list "rubies" field leaves that list empty.
            if (jsonRubies != null && jsonRubies.list != null) foreach (var entry in jsonRubies.list)
                {
                    var rubiesPack = new RubiesPack();
                    entry.GetField(out rubiesPack.quantity, "quantity", 0);
                    entry.GetField(out rubiesPack.purchaseId, "purchase-id", "");
                    entry.GetField(out rubiesPack.description, "description", "");
                    entry.GetField(out rubiesPack.spriteId, "spriteId", 0);
                    // An entry without a one-time quantity gets -1.
                    entry.GetField(out rubiesPack.one_time_quantity, "one-time-quantity", -1);
                    entry.GetField(out rubiesPack.one_time_purchaseId, "one-time-purchase-id", "");
                    entry.GetField(out rubiesPack.one_time_purchase_description, "one-time-description", "");
                    rPacks.Add(rubiesPack);
                }
            var jsonCoins = shopJson.GetField("coins");
            // Each coins entry takes defaults for missing fields: 0 for quantity, price and image
            // id, and an empty description.
            if (jsonCoins != null && jsonCoins.list != null) foreach (var entry in jsonCoins.list)
                {
                    var coinsPack = new CoinsPack();
                    entry.GetField(out coinsPack.quantity, "quantity", 0);
                    entry.GetField(out coinsPack.description, "description", "");
                    entry.GetField(out coinsPack.coinsImageId, "coinsImageId", 0);
                    entry.GetField(out coinsPack.price, "price", 0);
                    cPacks.Add(coinsPack);
                }
        }
    }
}
