namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Every ship type; stored as an int in unlock saves. Invalid (0) means no known type.
    /// </summary>
    public enum ShipEnum
    {
        Invalid = 0,
        Fighter,
        Bomber,
        Shielder,
        Battleship,
        Carrier,
        Chabal,
        Shocker,
        HeavyBomber,
        Corvette,
        Spy,
        SentryDouble,
        Lancer,
        SentryTop,
        SentryBottom,
        Frigate,
        Cruiser,
        Blocker,
        Chainsaw,
        HeavyFighter,
        HeavySentry,
        HeavyBattleship,
        HeavyShielder,
        Spiraler,
        Turret,
        Cargo,
        CargoDouble,
        CarrierFighter,
        Destroyer,
        MiniMother,
        Mothership
    }
}
