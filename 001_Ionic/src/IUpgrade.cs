/// <summary>
/// Contract for an upgrade that reports a long price and a float chance.
/// </summary>
public interface IUpgrade {
    long GetPrice();
    float GetChance();
}
