// Stand-in for R.E.P.O.'s own classes: the run's current level, and SemiFunc's answers from the state its caller sets.
public class Level
{
}

public class RunManager
{
    public static RunManager instance;

    public Level levelCurrent;
    public Level levelShop;
}

public static class SemiFunc
{
    public static bool multiplayer;
    public static bool masterClient;

    public static bool IsLevelShop(Level level) => level == RunManager.instance.levelShop;

    public static bool IsMultiplayer() => multiplayer;

    public static bool IsMasterClient() => masterClient;
}
