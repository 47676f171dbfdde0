/// <summary>
/// Groups a coin pack's quantity, price, description text and image index.
/// </summary>
public struct CoinsPack {
    public int quantity;
    public int price;
    public string description;
    public int coinsImageId;
}
