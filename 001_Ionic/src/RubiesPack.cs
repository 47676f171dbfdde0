/// <summary>
/// Describes a ruby pack: a regular and a one-time quantity, purchase id and description, plus a
/// sprite index.
/// </summary>
public struct RubiesPack {
    public int quantity;
    public string purchaseId;
    public string description;
    public int one_time_quantity;
    public string one_time_purchaseId;
    public string one_time_purchase_description;
    public int spriteId;
}
