/// <summary>
/// Stored as an int in the save: 0 starts the tutorial, and the steps run in this order.
/// </summary>
public enum TutorialStep
{
    TheyBeComing,
    TapSnailiens,
    GatherCoins,
    TapTowerSlot,
    SelectTower,
    BuyTower,
    FinishWave,
    Complete,
    None
}
