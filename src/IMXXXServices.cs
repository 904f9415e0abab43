namespace Zallanex.Automation.OEM.ServicesInterface
{
    /// <summary>
    /// A service of the plug-in. The host creates it and calls Init, then InitAfterUI.
    /// </summary>
    public interface IMXXXServices
    {
        void Init();
        void InitAfterUI();
    }
}
