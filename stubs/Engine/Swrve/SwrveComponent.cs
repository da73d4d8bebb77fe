// Stand-in for the Swrve SDK's SwrveComponent (global namespace, as the game names it): holds the one SwrveSDK object.
// No Swrve service is here.
public class SwrveComponent
{
    static SwrveComponent instance;

    static SwrveComponent()
    {
        UnityEngine.Engine.Resetting += () => instance = null;
    }

    SwrveComponent()
    {
        SDK = new SwrveSDK();
    }

    public static SwrveComponent Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SwrveComponent();
            }
            return instance;
        }
    }

    public SwrveSDK SDK { get; private set; }

    public void Init()
    {
        SDK.Record("Init");
    }
}
