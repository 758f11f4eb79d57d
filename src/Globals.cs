/// <summary>
/// Static lookup tables keyed by pickup type. They give the carried weight of each item: Health 3,
/// Berry 1, Meat 2, Scrap 5, and ammo or None weigh 0. They also give how many units one pickup
/// grants (20, 10 and 4 rounds for pistol, rifle and shotgun ammo, 1 for everything else), the base
/// sell value, and the display name. Any type without its own case falls to the default: 0 weight,
/// 0 sell value, an amount of 1 and an empty name. The flat scrap-to-money rate is 10 per scrap.
/// ModalCharacter multiplies the sell value by two for shop prices and uses the scrap rate when
/// cashing in.
/// </summary>
public class Globals {
    public enum TerrainType
    {
        None,
        Tree,
        Water,
        Rock
    }
    public enum PickupType
    {
        None,
        Health,
        Berry,
        Meat,
        Scrap,

        PistolAmmo,
        RifleAmmo,
        ShotgunAmmo
    }

    public static int GetItemWeight(PickupType pickupType)
    {
        switch(pickupType)
        {
            case PickupType.Health:
                return 3;


            case PickupType.Berry:
                return 1;

            case PickupType.Meat:
                return 2;

            case PickupType.Scrap:
                return 5;

            default:
                return 0;
        }

    }
    public static int GetPickupAmount(PickupType pickupType)
    {
        switch(pickupType)
        {
            case PickupType.PistolAmmo:
                return 20;

            case PickupType.RifleAmmo:
                return 10;
                
            case PickupType.ShotgunAmmo:
                return 4;

            default:
                return 1;
        }
    }
    public static int GetItemSell(PickupType pickupType)
    {
        switch(pickupType)
        {
            case PickupType.Health:
                return 5;

            case PickupType.Berry:
                return 1;

            case PickupType.Meat:
                return 3;

            case PickupType.Scrap:
                return 10;

            default:
                return 0;
        }
    }
    public static string GetItemName(PickupType pickupType)
    {
        switch(pickupType)
        {
            case PickupType.Health:
                return "Health Pack";

            case PickupType.Berry:
                return "Berry";

            case PickupType.Meat:
                return "Meat";

            case PickupType.Scrap:
                return "Scrap";
            
            case PickupType.PistolAmmo:
                return "Pistol Ammo";

            case PickupType.RifleAmmo:
                return "Rifle Ammo";

            case PickupType.ShotgunAmmo:
                return "Shotgun Ammo";

            default:
                return "";
        }
    }

    public static int GetScrapToMoneyConversion()
    {
        return 10;
    }
}
